/*
 * Caches the child MatchPlayCard components on start, then snaps this object to the "PbOffscreen"
 * anchor and deactivates it.
 */
using UnityEngine;

public class MatchPlaybook : MonoBehaviour {

    [HideInInspector]
    public MatchPlayCard[] PlayCards;
	
	private void Start() {
        // Cache all our child playCards
        PlayCards = gameObject.GetComponentsInChildren< MatchPlayCard >();
        CodeAnimationStandardCurves.SnapToAnchor(gameObject, "PbOffscreen");
        gameObject.SetActive(false);
	}
}
