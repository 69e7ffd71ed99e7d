/*
 * Asset that maps pose kinds and field positions to animation clips. GetPose returns the single
 * match or story clip directly, and for card or position poses picks a clip from the matching
 * array through GetRandom.
 */
using UnityEngine;
using MelriLor;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "PoseMap", menuName = "College Football/Resources/Pose Map")]
public class PoseMap : ScriptableObject
{
    /// <summary>
    /// Card clips also serve as the fallback set for position poses that have no array of their
    /// own.
    /// </summary>
    public AnimationClip[] CardPoses;
    public AnimationClip[] QBPoses;
    public AnimationClip[] RBPoses;
    public AnimationClip[] TEPoses;
    public AnimationClip[] WRPoses;
    public AnimationClip[] CPoses;
    public AnimationClip[] MLBPoses;
    public AnimationClip[] OLBPoses;
    public AnimationClip[] CBPoses;
    public AnimationClip[] SPoses;
    public AnimationClip[] DTPoses;
    public AnimationClip MatchPose;
    public AnimationClip StoryPose;

    /// <summary>
    /// Position defaults to END; like any position without its own array, it falls back to a card
    /// pose. A pose kind that the outer switch does not handle returns null, so callers must allow
    /// for a missing clip.
    /// </summary>
    public AnimationClip GetPose(AthleteModel.ModelPoseMap pose, AthletePosition position = AthletePosition.END)
    {
        switch (pose)
        {
            case AthleteModel.ModelPoseMap.Match:
                return MatchPose;
            case AthleteModel.ModelPoseMap.Story:
                return StoryPose;
            case AthleteModel.ModelPoseMap.Card:
                return CardPoses.GetRandom();
            case AthleteModel.ModelPoseMap.Position:
                switch (position)
                {
                    case AthletePosition.QB:
                        return QBPoses.GetRandom();
                    case AthletePosition.RB:
                        return RBPoses.GetRandom();
                    case AthletePosition.TE:
                        return TEPoses.GetRandom();
                    case AthletePosition.WR:
                        return WRPoses.GetRandom();
                    case AthletePosition.C:
                        return CPoses.GetRandom();
                    case AthletePosition.MLB:
                        return MLBPoses.GetRandom();
                    case AthletePosition.OLB:
                        return OLBPoses.GetRandom();
                    case AthletePosition.CB:
                        return CBPoses.GetRandom();
                    case AthletePosition.S:
                        return SPoses.GetRandom();
                    case AthletePosition.DT:
                        return DTPoses.GetRandom();
                    default:
                        return CardPoses.GetRandom();
                }            
        }
        return null;
    }
}
