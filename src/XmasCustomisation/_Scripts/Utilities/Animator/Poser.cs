/*
 * Poses the Animator when enabled by playing the chosen clip at a normalized time on layer 0.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Poser : MonoBehaviour {

    public AnimationClip Animation;
    [Range(0, 1)]
    public float Time;

    void OnEnable() {

		if (Animation != null)
		{
        	// Play looks up a state by this name, so the controller needs a state named like the
        	// clip.
        	GetComponent<Animator>().Play( Animation.name, 0, Time );
		}
    }
}
