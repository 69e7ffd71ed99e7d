/*
 * Draws an alliance logo as a coloured flag plus an icon texture, both looked up in the alliance
 * manager's colour map. The indices can come from the user's alliance, a match opponent or a
 * leaderboard score. The user and opponent paths hide the logo when there is no alliance or an
 * index is negative.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceLogoPopulator : MonoBehaviour
{
   	public Image Flag;
   	public RawImage Icon;
	public bool AutoUser;
	public bool AutoOpponent;

	private void Start()
	{
		// AutoUser wins when both flags are set; the opponent path runs only when the current
		// match has an opponent.
		if (AutoUser || AutoOpponent)
		{
			if (AutoUser)
			{
				PopulateForUser();
			}
			else if (AppManager.CurrentMatchMeta.Opponent != null)
			{
				PopulateForOpponent(AppManager.CurrentMatchMeta.Opponent);
			}
		}	
	}

   	public void PopulateForUser()
   	{
        AllianceData playerAlliance = AppManager.AllianceManager.Alliance;

        if(playerAlliance == null)
		{
  			gameObject.SetActive(false);
			return;
        }

   		int color = playerAlliance.Color;
   		int icon = playerAlliance.Icon;
   		Populate(color, icon);
	}

	public void Populate(int color, int logo)
	{
		// Reactivates the object, since the user or opponent paths may have deactivated it on an
		// earlier call.
		gameObject.SetActive(true);
		AllianceColorMap colorMap = AppManager.AllianceManager.ColorMap;
		Flag.SetColor(colorMap.GetFlagColor(color));

		if(Icon != null)
			Icon.texture = colorMap.GetIconTexture(logo);
	}


	public void PopulateForOpponent(CFOpponent whichOpponent)
	{
		int color = whichOpponent.AllianceColor;
		int icon = whichOpponent.AllianceIcon;

		// A negative colour or icon index hides the logo instead of looking it up.
		if(color < 0 || icon < 0)
		{
			gameObject.SetActive(false);
			return;
		}

		Populate(color, icon);
	}

	public void PopulateForLeaderboardScore(CFLeaderboardScore whichScore)
	{
		// Leaderboard values are passed straight through with no negative check.
		Populate(whichScore.AllianceColor, whichScore.AllianceLogo);
	}

	public void PopulateForAllianceLeaderboardScore(CFAllianceLeaderboardScore whichScore)
	{
		Populate(whichScore.AllianceColor, whichScore.AllianceLogo);
	}
}
