/*
 * Lets the user pick which plays make up their eight-play playbook. Start copies the current
 * playbook plays into the equipped list, then PopulatePlays fills the display list from the user's
 * play collection, sorts it and sizes the scroll layout, which calls PopulateChild for each card
 * it shows. SwapPlay toggles a card's play in or out of the equipped list and refreshes the count
 * text and warnings. ClosePopup writes the equipped list back to the playbook only when it holds
 * exactly eight plays. ChangeSortType steps through five orderings and wraps back to
 * equipped-first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/*
 * This class controls all the logic and views under the Playbook Popups
 */

public class UiPlaySelectionManager : ScrollRectContentPopulator {
	public ScrollRectContentLayout PlayListParent;
	public GameObject EmptyListObject;
	public LocaliseText WarningText;
	public Text EquipCountText;
	public LocaliseText SortText;
	public UiBackAfterAnimation BackAnimation;
	
	private List<PlayInstance> m_listPlays;
	private List<PlayInstance> m_equippedPlays;
	private int m_currentSortingType;
	/// <summary>
	/// Localisation keys for the sort label, indexed by m_currentSortingType; Sort only ever
	/// reaches indexes 0 to 4, because any other value falls to its default case and is reset to 0
	/// before the lookup.
	/// </summary>
	private string[] m_sortingNames = new string[]{
		"Manage_Sort_Play_Selected", "Manage_Sort_Play_Ratings", "Manage_Sort_Play_Probability", 
		"Manage_Sort_Play_Yards", "Manage_Sort_Athlete_Name", "Manage_Sort_Athlete_Lvl", "Manage_Sort_Athlete_New", 
		"Manage_Sort_Play_SP", "Manage_Sort_Play_LP", "Manage_Sort_Play_IR", "Manage_Sort_Play_OR",
		"Manage_Sort_Play_UseQB", "Manage_Sort_Play_UseRB", "Manage_Sort_Play_UseWR", "Manage_Sort_Play_UseTE", "Manage_Sort_Play_UseC"
	};

	/// <summary>
	/// Both lists must exist before PopulatePlays runs. The equipped list is seeded from playbook
	/// slots 0 to 7, so the popup opens with eight plays equipped.
	/// </summary>
	private void Start() {
		m_listPlays = new List<PlayInstance> ();
		m_equippedPlays = new List<PlayInstance> ();

		PlayBook book = AppManager.User.PlayBook;

		// build list of PlayInstances, being sure to include the current
		// PlayBook plays for the user
		for (int i=0; i<8; i++) {
			PlayInstance instance = book.GetPlay(i);
			m_equippedPlays.Add (instance);
		}
		
		PopulatePlays ();
    }
	
	public void LaunchDetailsPopup(UiPlayCard selectedCard) {
		AppManager.AppState.SelectedPlay = selectedCard.Play;
		AppManager.TransitionManager.ShowPopup ("FullPlayPopup");
	}

	/// <summary>
	/// The rating is recalculated on both paths, so it also reflects an invalid selection the user
	/// is still editing.
	/// </summary>
	public void ClosePopup() {
		// Must have exactly 8 plays to close popup
		if (m_equippedPlays.Count != 8) {
			AppManager.AppState.CurrentErrorContext = ErrorContext.CreateMessageError("Playbook_ErrorMessage");
			AppManager.TransitionManager.ShowPopup("GenericErrorPopup");
			AppManager.User.UpdateTeamAndPlaysRating ();
			return;
		}
		
		// replace the users playbook
		AppManager.User.PlayBook.ReplacePlays (m_equippedPlays);
		AppManager.User.PlayCollection.UpdateSeenPlays ();
		AppManager.AppState.NotifyDataChanged ();
		BackAnimation.OnBackButtonPressed ();
		AppManager.User.UpdateTeamAndPlaysRating ();
    }
	
	/// <summary>
	/// The mode goes 0, 1, 2, 3, 4 and then to 5, which Sort's default case turns back into 0.
	/// </summary>
	public void ChangeSortType() {
		m_currentSortingType++;
		Sort ();
		PlayListParent.Repopulate ();
	} 

	private void Sort() {
		switch (m_currentSortingType) {
		case 1: // Rating
			m_listPlays.Sort (SortPlayByRatings);
			break;
		case 2: // Probability
			m_listPlays.Sort (SortPlayByProbability);
			break;
		case 3: // Yards
			m_listPlays.Sort (SortPlayByYards);
			break;
		case 4: // Name
			m_listPlays.Sort (SortPlayByName);
			break;
		default: // by Selected, then Name
			m_currentSortingType = 0;
			m_listPlays.Sort (SortPlayBySelected);
			break;
		}
		SortText.Key = m_sortingNames [m_currentSortingType];
	}

	/// <summary>
	/// Called by the scroll layout for each visible card; stale or out-of-range indexes are
	/// ignored.
	/// </summary>
	public override void PopulateChild(GameObject child, int index) {
		// early exits
		if(m_listPlays == null) {return;}
		if(index < 0 || index >= m_listPlays.Count) {return;}

		// extract the play at that index
		PlayInstance play = m_listPlays [index];

		// extract the card
		UiPlayCard card = child.GetComponentInChildren<UiPlayCard> ();

		// Showing a card marks its play as seen. The equip state comes from membership in the
		// equipped list, so a reused card shows the right state for its new play.
		if(play != null && card != null) {
			// mark it as seen
			play.Seen = true;
			card.EquipButton.Equipped = m_equippedPlays.Contains (play);
			card.Play = play;
		}
	}
	
	private void PopulatePlays() {
		m_listPlays.Clear ();
		
		// build list for all plays the user has, including their playbook plays as a copy
		BuildPlayListExcludingPlayBook(ref m_listPlays);

		// sort that list
		Sort ();

		int nPlays = m_listPlays.Count;
		// NOTE - Because, curr, users start with a max amount of plays and can't earn more,
		// we can assume that once it's populated, the amount of plays never changes
		if (PlayListParent.ElementCount != nPlays) {
			PlayListParent.ElementCount = nPlays;
		} else {
			PlayListParent.Repopulate ();
		}
		
		// empty list if nobody
		UIExtensions.SetVisible (EmptyListObject, nPlays == 0);
		RefreshWarnings ();
	}

	/// <summary>
	/// For example, seven equipped shows a red count with the select-eight warning, nine shows the
	/// max-plays warning, and exactly eight shows the count in plain text and hides the warning.
	/// </summary>
	private void RefreshWarnings() {
		LanguageDatabase language = AppManager.DatabaseManager.LanguageDatabase;
		string playNmbText;
		int desiredNumber = 8;
		int currentEquipped = m_equippedPlays.Count;
		
		//Build Playbook Bar
		if (currentEquipped != desiredNumber) {
			//Red Text
			playNmbText = language.TranslateWithParameters ("Playbook_PlaysNumber", string.Format ("<color=red>{0}</color>", m_equippedPlays.Count));
		} else {
			//No red Text
			playNmbText = language.TranslateWithParameters ("Playbook_PlaysNumber", m_equippedPlays.Count);
		}
		
		UIExtensions.SetText (EquipCountText, playNmbText.ToUpper());

		//Select the Number of Plays
		if (currentEquipped < desiredNumber) {
			UIExtensions.SetKey (WarningText, "Playbook_Select8Plays");
			UIExtensions.Show (WarningText); 
		} else if (currentEquipped > desiredNumber) {
			UIExtensions.SetKey (WarningText, "Playbook_MaxPlaysAllowed");
			UIExtensions.Show (WarningText); 
		} else {
			UIExtensions.Hide (WarningText);
		}
	}

	/// <summary>
	/// Adding has no upper limit, so more than eight plays can be equipped while editing; the limit
	/// is enforced only in ClosePopup. The list is not re-sorted, so cards keep their positions
	/// after a swap.
	/// </summary>
	public void SwapPlay(UiPlayCard selectedCard) {
		PlayInstance instance = selectedCard.Play;
		
		if (m_equippedPlays.Contains (instance)) {
			m_equippedPlays.Remove (instance);
			selectedCard.EquipButton.Equipped = false;
		} else {
			m_equippedPlays.Add (instance);
			selectedCard.EquipButton.Equipped = true;
		}
		
		AppManager.User.UpdateTeamAndPlaysRating ();
		RefreshWarnings ();
    }
	
	#region List Building
	
	private void BuildPlayListExcludingPlayBook(ref List<PlayInstance> plays)
	{
		PlayCollection collection = AppManager.User.PlayCollection;
		
		if (collection == null) {
			return;
		}
		
		for (int i=0; i<collection.Count; i++) {
			PlayInstance instance = collection.GetPlay(i);
			
			plays.Add (instance);
		}
	}
	#endregion

	#region Sorting
	/// <summary>
	/// Equipped plays come before unequipped ones; within each group, plays are ordered by yards.
	/// </summary>
	private int SortPlayBySelected(PlayInstance a, PlayInstance b) {
		bool useA = m_equippedPlays.Contains (a);
		bool useB = m_equippedPlays.Contains (b);

		// use plays go first
		// sorted by yards
		if (useA == useB) {
			return SortPlayByYards (a, b);
		} else if (useB) {
			return 1;
		} else {
			return -1;
		}
	}
	
	/// <summary>
	/// New plays come first, then ties fall back to yards.
	/// </summary>
	private int SortPlayByNew(PlayInstance a, PlayInstance b) {
		if (a.IsNew == b.IsNew) {
			return SortPlayByYards (a, b);
		} else if (b.IsNew) {
			return 1;
		} else {
			return -1;
		}
	}
	
	private int SortPlayByName(PlayInstance a, PlayInstance b) {
		return a.Definition.Name.CompareTo (b.Definition.Name);
	}

	private int SortPlayByYards(PlayInstance a, PlayInstance b) {
		// Higher average yards come first. For example, a at 5.0 and b at 7.5 gives a diff of 2.5
		// and returns 1, which puts b ahead of a. Equal yards fall back to level and then name.
		float diff = b.AverageYards - a.AverageYards;
		if(diff == 0.0f) {
			// sort by level then name
			return SortPlayByLevel(a, b);
		}
		
		return diff < 0 ? -1: 1;
	}
	
	private int SortPlayByLevel(PlayInstance a, PlayInstance b) {
		// Higher level comes first. The raw difference is returned, so its size can be more than
		// 1.
		int diff = b.Level - a.Level;
		if (diff == 0) {
			// sort by name
			return SortPlayByName(a, b);
		}
		return diff;
	}
	
	private int SortPlayByProbability(PlayInstance a, PlayInstance b) {
		// Higher success percent comes first, then higher critical success percent, then level.
		int diff = ( b.Definition.SuccessPercent - a.Definition.SuccessPercent);
		if (diff == 0) {

			diff = (b.Definition.CriticalSuccessPercent - a.Definition.CriticalSuccessPercent);
			if(diff == 0) {
				return SortPlayByLevel(a, b);
			} else {
				return diff;
			}
		} else {
			return diff;
		}
	}
	
	/// <summary>
	/// Each play's rating is the sum of the stats, in the play's own category style, of its three
	/// offensive athletes on the user's team; the higher total comes first, and ties fall back to
	/// level.
	/// </summary>
	private int SortPlayByRatings(PlayInstance a, PlayInstance b) {
		int aRating = 0;
		int bRating = 0;
		
		AthleteStyle aStyle = a.Definition.Category;
		AthleteStyle bStyle = b.Definition.Category;
		
		AthleteTeam team = AppManager.User.Team;
		aRating += team.GetAthlete (a.Definition.OffensiveAthlete1).GetStat (aStyle);
		aRating += team.GetAthlete (a.Definition.OffensiveAthlete2).GetStat (aStyle);
		aRating += team.GetAthlete (a.Definition.OffensiveAthlete3).GetStat (aStyle);
		bRating += team.GetAthlete (b.Definition.OffensiveAthlete1).GetStat (bStyle);
		bRating += team.GetAthlete (b.Definition.OffensiveAthlete2).GetStat (bStyle);
		bRating += team.GetAthlete (b.Definition.OffensiveAthlete3).GetStat (bStyle);
		
		int diff = (bRating - aRating);
		if(diff == 0) {
			return SortPlayByLevel(a, b);
		} else {
			return diff;
		}
	}

	/// <summary>
	/// Plays in the requested category come first. Two plays in the same category are ordered by
	/// level, and plays in two other categories are ordered by comparing their category values.
	/// </summary>
	private int SortPlayByCategory(PlayInstance a, PlayInstance b, AthleteStyle category) {
		AthleteStyle aCategory = a.Definition.Category;
		AthleteStyle bCategory = b.Definition.Category;
		
		if (aCategory == bCategory) {
			return SortPlayByLevel (a, b);
		} else if (aCategory == category) {
			return -1;
		} else if (bCategory == category) {
			return 1;
		} else {
			return aCategory.CompareTo(bCategory);
		}
	}
	
	private int SortPlayBySP(PlayInstance a, PlayInstance b) {
		return SortPlayByCategory (a, b, AthleteStyle.ShortPass);
	}
	
	private int SortPlayByLP(PlayInstance a, PlayInstance b) {
		return SortPlayByCategory (a, b, AthleteStyle.LongPass);
	}

	private int SortPlayByIR(PlayInstance a, PlayInstance b) {
		return SortPlayByCategory (a, b, AthleteStyle.InsideRun);
	}

	private int SortPlayByOR(PlayInstance a, PlayInstance b) {
		return SortPlayByCategory (a, b, AthleteStyle.OutsideRun);
	}
	#endregion
}
