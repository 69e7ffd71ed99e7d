/// <summary>
/// An athlete that a recruit (gacha pull) gave the user, as the recruit results show it.
/// </summary>
public class AthleteRecruitData : RecruitData
{
    public AthleteInstance Athlete;
    public bool IsDupe;

    public AthleteRecruitData(AthleteInstance athlete, bool isDupe)
    {
        Athlete = athlete;
        IsDupe = isDupe;
    }
}
