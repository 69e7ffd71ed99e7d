/*
 * Fills the play details popup for the selected play, or for the first play in the user's playbook
 * when none is selected. When the popup opens over an alliance player's profile that is not the
 * user's own, it shows the owner's name and a used-by flag in place of the ownership flag and the
 * knowledge node. The team ratings title is built from its localised text and the play's category,
 * and is rebuilt whenever that text is localised again.
 */
using UnityEngine;
using UI;

public class UiPlayDetailsPopupManager : MonoBehaviour
{
	public UiPlayCard	CardPopulator;
    public GameObject PlayNotOwnedFlag;

    public LocaliseText TeamRatingsTitle;

    bool m_isAllianceMembers;

    public GameObject KnowledgeNode;

    public GameObject UsedByFlag;

    public UnityEngine.UI.Text OwnersName;

	void OnEnable()
	{
		PlayInstance play = AppManager.AppState.SelectedPlay;
        if (play == null)
		{
			play = AppManager.User.PlayBook.GetPlay(0);
		}

		CardPopulator.Play = play;
        // Called directly because, on first activation, OnEnable runs before Start has added the
        // localise listener.
        OnRatingsTitleLocalised();

        m_isAllianceMembers = false;

        // Both checks are needed, because the user's own profile opened through the alliance popup
        // still counts as the user's play.
        if ( AppManager.TransitionManager.PopupStackContains( "AlliancePlayerProfilePopup" ) && 
            AppManager.AllianceManager.SelectedMember.ID != AppManager.User.ID )
        {
            m_isAllianceMembers = true;
                    
            OwnersName.text = AppManager.AllianceManager.SelectedMember.Name;
        }
                    
        if ( !m_isAllianceMembers )
        {
            // The play counts as not owned when the user's collection has no entry with the
            // definition's id.
            bool isPlayNotOwned = AppManager.User.PlayCollection.GetPlayById(play.Definition.Id, false) == null;
            PlayNotOwnedFlag.SetVisible( isPlayNotOwned );
        }
        else
        {
            PlayNotOwnedFlag.SetVisible( false );            
        }

        KnowledgeNode.SetVisible( !m_isAllianceMembers );

        UsedByFlag.SetVisible( m_isAllianceMembers );

    }

    private void Start()
    {
        TeamRatingsTitle.OnLocalise.AddListener(OnRatingsTitleLocalised);
    }

    void OnRatingsTitleLocalised()
    {
        // LocalisedText is used as a format string, and its {0} receives the long style name of
        // the play's category.
        TeamRatingsTitle.OverrideText = string.Format( TeamRatingsTitle.LocalisedText, CFUtilities.GetLongStyleString(CardPopulator.Play.Definition.Category, true) );
    }
}
