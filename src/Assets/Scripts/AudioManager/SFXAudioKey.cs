/// <summary>
/// The sound effects that SFXAudioClips maps to clips. The six swipe sounds follow each other,
/// since SFXPool picks one by its offset from UI_Swipe1.
/// </summary>
public enum SFXAudioKey
{
    UI_Swipe1,
    UI_Swipe2,
    UI_Swipe3,
    UI_Swipe4,
    UI_Swipe5,
    UI_Swipe6,
    UI_Nav_Menu_Tab_1,
    UI_Nav_Menu_Tab_2,
    UI_Nav_Menu_Tab_3,
    UI_BandPractise1,
    UI_BandPractise2,
    UI_BandPractise3,
    UI_Generic_CoinsSlide,
    UI_Gift_Celebration,
    UI_Gift_Swipe_Back,
    UI_Athlete_Level_Up,
    UI_DreamAchieved_Celebration,
    UI_Prestege_Legend_Dream_CelebrationLoop,
    UI_StarUp_SkillLevelUp,
    UI_StarUp_SkillLevelUp2,
    UI_StarUp_XPCounterLoop
}
