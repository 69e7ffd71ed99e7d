using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SwipeDetector : MonoBehaviour
{
    public delegate void Swipe(SwipeDirection direction);
    // delegate to register functions for swipe events
    public static event Swipe OnSwipeDetected;

    public enum SwipeDirection
    {
        Up, Down, Right, Left, Invalid
    }

    private bool swiping = false;
    private Vector2 startPosition;
    // minimum distance for x axis needed to fire an swipe event
    public float MinXDistance = 90.0f;
    // minimum distance for y axis needed to fire an swipe event
    public float MinYDistance = 60.0f;
    // should an event fire multiple times when the finger is pressed already or wait for another finger touch?
    private bool oneEventPerSwipe = true;
    // if true, event will only fire once the finger will not be touching the screen anymore, otherwise immediately when event threshold reached
    private bool fireEventOnReleaseOnly = true;
    // keep track of direction
    private SwipeDirection lastSwipeDirection = SwipeDirection.Invalid;
    
    private void Update()
    {
        DoTouchLogic();
    }

    private void DoMouseLogic()
    {
        if (Input.GetMouseButton(0))
        {
            if (!swiping) // Set initial values
            {
                swiping = true;
                startPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            }
            else if (lastSwipeDirection == SwipeDirection.Invalid) // No Event was triggered so far
            {
                Vector2 position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                DoSwipeDetectionLogic(position);
            }
        }
        else // Fire event on finger released
        {
            if (fireEventOnReleaseOnly && lastSwipeDirection != SwipeDirection.Invalid)
            {
                if (OnSwipeDetected != null && CanSwipe())
                {
                    OnSwipeDetected(lastSwipeDirection);
                }
            }

            swiping = false;
            lastSwipeDirection = SwipeDirection.Invalid;
        }
    }

    private void DoTouchLogic()
    {
        if (Input.touchCount == 0)
        {
            if (fireEventOnReleaseOnly && lastSwipeDirection != SwipeDirection.Invalid)
            {
                if (OnSwipeDetected != null && CanSwipe())
                    OnSwipeDetected(lastSwipeDirection);

                lastSwipeDirection = SwipeDirection.Invalid;
            }
            else if (oneEventPerSwipe)
            {
                lastSwipeDirection = SwipeDirection.Invalid;
            }

            swiping = false;
            return;
        }

        if (Input.GetTouch(0).deltaPosition.sqrMagnitude != 0 )
        {
            if (!swiping) // Set initial values
            {
                swiping = true;
                startPosition = Input.GetTouch(0).position;
                return;
            }
            else if (lastSwipeDirection == SwipeDirection.Invalid) // No Event was triggered so far
            {
                DoSwipeDetectionLogic(Input.GetTouch(0).position);
            }
        }

        if (!oneEventPerSwipe)
            lastSwipeDirection = SwipeDirection.Invalid;
    }

    private void DoSwipeDetectionLogic(Vector2 position)
    {
        // Check Swipe
        if (OnSwipeDetected != null)
        {
            Vector2 distance = position - startPosition;
            if (Mathf.Abs(distance.x) > Mathf.Abs(distance.y)) // Check if horizontal swipe was longer
            {
                float delta = position.x - startPosition.x;
                if (Mathf.Abs(delta) >= MinXDistance)
                {
                    if (distance.x > 0)
                    {
                        lastSwipeDirection = SwipeDirection.Left;
                    }
                    else
                    {
                        lastSwipeDirection = SwipeDirection.Right;
                    }
                }
            }
            else // vertical swipe
            {
                float delta = position.y - startPosition.y;
                if (Mathf.Abs(delta) >= MinYDistance)
                {
                    if (distance.y < 0)
                    {
                        lastSwipeDirection = SwipeDirection.Up;
                    }
                    else
                    {
                        lastSwipeDirection = SwipeDirection.Down;
                    }
                }
            }
        }

        if (lastSwipeDirection != SwipeDirection.Invalid && !fireEventOnReleaseOnly && CanSwipe())
            OnSwipeDetected(lastSwipeDirection);
    }

    bool CanSwipe()
    {
        if (AppManager.User.NufStep != -1)
            return false;

        if (AppManager.TransitionManager.IsPopupVisible)
            return false;

        return true;
    }

    
}
