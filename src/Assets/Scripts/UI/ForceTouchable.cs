/*
 * Fires its ForceTouchTrigger when any current touch presses hard enough; this is checked whenever
 * a raycaster tests this graphic. Touched allows one down event per press. The up event comes from
 * a later raycast that finds no hard touch, or from Update once all fingers lift.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[ AddComponentMenu( "College Football/UI/Force Touchable" ), RequireComponent( typeof( ForceTouchTrigger ) ) ]
public class ForceTouchable : Touchable
{
	private bool Touched { get; set; }

	public override bool Raycast( Vector2 sp, Camera eventCamera )
	{
		if( this.gameObject.activeInHierarchy && this.isActiveAndEnabled && Input.touchPressureSupported && Input.touchCount > 0 )
		{
			Touch[] touches = Input.touches;
            foreach( Touch touch in touches )
			{
				// Pressure as a fraction of its maximum: 3 of a possible 6 gives 0.5, which meets
				// the default threshold.
				float p = touch.pressure / touch.maximumPossiblePressure;
				if( p >= SingletonInstance<ForceTouchableManager>.Instance.Threshold )
				{
					if( !Touched )
					{
						ForceTouchTrigger tt = GetComponent<ForceTouchTrigger>();
						tt.OnPointerDown();
						Touched = true;
					}
					// Even a hard press is never reported as a hit, so the press reaches listeners
					// only through the trigger.
					return false;
				}
            }
        }

		if( Touched )
		{
			FinishTouches();
		}

		return false;
    }

	private void Update()
	{
		if( Touched && Input.touches.Length <= 0 )
		{
			FinishTouches();
		}
	}

	private void FinishTouches()
	{
		ForceTouchTrigger tt = GetComponent<ForceTouchTrigger>();
		tt.OnPointerUp();
		Touched = false;
	}
}
