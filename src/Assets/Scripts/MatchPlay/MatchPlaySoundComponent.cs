/*
 * Gives a component a single method that plays a match sound with fixed arguments.
 */
using UnityEngine;

public class MatchPlaySoundComponent : MonoBehaviour
{
	public void PlaySoundTrigger( MatchSoundManager.MatchSound whichSound )
	{
		MatchSoundManager.PlaySound( whichSound, false, 1f, 1f, false );
	}
}
