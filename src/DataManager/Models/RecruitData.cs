/*
 * Recruit result records: an empty base type and a play subtype that keeps a play instance with
 * its earlier level and knowledge, the changes, and temporary values.
 */
using UnityEngine;

public class RecruitData
{
	
}

public class PlayRecruitData : RecruitData
{
    public PlayInstance Play;
    public int LevelChange;
    public int KnowledgeChange;
    public int PreviousLevel;
    public int PreviousKnowledge;
    public bool IsDupe;
    public int TempLevel;
    public int TempKnowledge;
    public int TempMaxKnowledge;

    /// <summary>
    /// Stores every argument as given, with level, knowledge and maxKnowledge going into the Temp
    /// fields; nothing checks that the previous values plus the changes match them.
    /// </summary>
    public PlayRecruitData(PlayInstance play, int levelChange, int knowledgeChange, int previousLevel, int previousKnowledge, bool isDupe, int level, int knowledge, int maxKnowledge)
    {
        Play = play;
        LevelChange = levelChange;
        KnowledgeChange = knowledgeChange;
        PreviousLevel = previousLevel;
        PreviousKnowledge = previousKnowledge;
        IsDupe = isDupe;
        TempLevel = level;
        TempKnowledge = knowledge;
        TempMaxKnowledge = maxKnowledge;
    }
}
