/*
 * Singleton holding the fraction of maximum touch pressure that ForceTouchable treats as a force
 * press.
 */
using UnityEngine;

public class ForceTouchableManager : SingletonInstance<ForceTouchableManager> {

    [Range(0.0f, 1.0f)]
	public float Threshold = 0.5f;

}
