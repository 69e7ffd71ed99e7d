using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A recruit's folder: the athlete or play that an offer sells, with whether it is new to the user or
/// how far the user's own copy has come (an athlete's duplicates towards its next evolution, a play's
/// knowledge). Talent that the user has already maxed out cannot be bought.
/// </summary>
public class UiRecruitFolderPopulator : MonoBehaviour
{
    /// <summary>What the folder offers.</summary>
    public enum RecruitFolderOfferType
    {
        NotSet,
        NewAthlete,
        AthleteDuplicate,
        NewPlay,
        PlayLevelUp
    }

    #region Inspector fields
    public GameObject AthleteFolder;
    public GameObject PlayFolder;
    public Text NameText;
    public Text DetailText;
    public Text ProgressText;
    public GameObject NewBadge;
    #endregion

    private int m_talentId = -1;

    public RecruitFolderOfferType OfferType { get; private set; }

    #region Public methods
    public void PopulateAthlete(int athleteId, bool showProgress)
    {
        AthleteDefinition definition = AppManager.DatabaseManager.AthleteDatabase.GetDefinition(athleteId);
        if (definition == null)
        {
            HideAll();
            return;
        }

        m_talentId = athleteId;
        AthleteInstance owned = AppManager.User.AthleteCollection.GetAthleteById(athleteId);
        OfferType = owned == null ? RecruitFolderOfferType.NewAthlete : RecruitFolderOfferType.AthleteDuplicate;

        AthleteFolder.SetVisible(true);
        PlayFolder.SetVisible(false);
        NameText.SetText(definition.FullName);
        DetailText.SetText(AthleteInstance.GetPositionText(definition.Position));
        NewBadge.SetVisible(owned == null);

        if (showProgress && owned != null)
        {
            int required = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser().NumDupesRequiredForEvo((int)definition.Rarity);
            ProgressText.SetText(owned.NumDupes + "/" + required);
            ProgressText.SetVisible(true);
        }
        else
        {
            ProgressText.SetVisible(false);
        }
    }

    public void PopulatePlay(int playId, bool showProgress)
    {
        PlayDefinition definition = AppManager.DatabaseManager.PlayDatabase.GetDefinition(playId);
        if (definition == null)
        {
            HideAll();
            return;
        }

        m_talentId = playId;
        PlayInstance owned = AppManager.User.PlayCollection.GetPlayById(playId, false);
        OfferType = owned == null ? RecruitFolderOfferType.NewPlay : RecruitFolderOfferType.PlayLevelUp;

        AthleteFolder.SetVisible(false);
        PlayFolder.SetVisible(true);
        NameText.SetText(definition.Name);
        DetailText.SetText(definition.Category.ToString());
        NewBadge.SetVisible(owned == null);

        if (showProgress && owned != null)
        {
            ProgressText.SetText(owned.Knowledge + "/" + owned.MaxKnowledge);
            ProgressText.SetVisible(true);
        }
        else
        {
            ProgressText.SetVisible(false);
        }
    }

    public void HideAll()
    {
        m_talentId = -1;
        OfferType = RecruitFolderOfferType.NotSet;
        AthleteFolder.SetVisible(false);
        PlayFolder.SetVisible(false);
        NewBadge.SetVisible(false);
        ProgressText.SetVisible(false);
    }

    /// <summary>
    /// Whether the user can still gain from the talent: new talent can always be bought; an athlete
    /// needs duplicates left to collect for its evolutions, a play levels left to reach.
    /// </summary>
    public bool CanBePurchased()
    {
        switch (OfferType)
        {
            case RecruitFolderOfferType.NewAthlete:
            case RecruitFolderOfferType.NewPlay:
                return true;

            case RecruitFolderOfferType.AthleteDuplicate:
                {
                    AthleteInstance owned = AppManager.User.AthleteCollection.GetAthleteById(m_talentId);
                    if (owned == null)
                    {
                        return true;
                    }

                    int required = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser().NumDupesRequiredForEvo((int)owned.Definition.Rarity);
                    return required - owned.NumDupes > 0;
                }

            case RecruitFolderOfferType.PlayLevelUp:
                {
                    PlayInstance owned = AppManager.User.PlayCollection.GetPlayById(m_talentId, false);
                    return owned == null || owned.Level < PlayInstance.PlayMaxLevel;
                }

            default:
                return false;
        }
    }
    #endregion
}
