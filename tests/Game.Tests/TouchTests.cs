using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class TouchTests
{
    private static TouchableRaycaster Canvas()
    {
        TestScene.Load();
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.AddComponent<UnityEngine.Canvas>();
        return canvas.AddComponent<TouchableRaycaster>();
    }

    private static List<RaycastResult> RaycastAt(TouchableRaycaster raycaster, Vector2 position)
    {
        var results = new List<RaycastResult>();
        raycaster.Raycast(new PointerEventData(null) { position = position }, results);
        return results;
    }

    [Fact]
    public void RaycasterFindsTheTopmostTouchableUnderThePointer()
    {
        var raycaster = Canvas();
        var back = TestScene.UiObject("Back", raycaster.transform, 400f, 400f).AddComponent<Touchable>();
        var front = TestScene.UiObject("Front", raycaster.transform, 100f, 100f).AddComponent<Touchable>();

        var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        var hits = RaycastAt(raycaster, centre);
        Assert.Equal(new[] { front.gameObject, back.gameObject }, hits.ConvertAll(h => h.gameObject));

        hits = RaycastAt(raycaster, centre + new Vector2(150f, 0f));
        Assert.Equal(new[] { back.gameObject }, hits.ConvertAll(h => h.gameObject));

        front.gameObject.SetActive(false);
        Assert.DoesNotContain(front, TouchableRegistry.Instance.Touchables);
    }

    [Fact]
    public void ForceTouchReportsAPressAboveTheThresholdAndItsRelease()
    {
        var raycaster = Canvas();
        var touchable = TestScene.UiObject("Force", raycaster.transform).AddComponent<ForceTouchable>();
        int downs = 0, ups = 0;
        var trigger = touchable.GetComponent<ForceTouchTrigger>();
        trigger.OnMouseDown.AddListener(() => downs++);
        trigger.OnMouseUp.AddListener(() => ups++);
        var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Input.touchPressureSupported = true;
        try
        {
            Input.SetTouches(new Touch { position = centre, pressure = 0.3f, maximumPossiblePressure = 1f });
            Assert.Empty(RaycastAt(raycaster, centre));
            Assert.Equal(0, downs);

            Input.SetTouches(new Touch { position = centre, pressure = 0.8f, maximumPossiblePressure = 1f });
            RaycastAt(raycaster, centre);
            RaycastAt(raycaster, centre);
            Assert.Equal(1, downs);

            Input.SetTouches();
            TestScene.Frames(2);
            Assert.Equal(1, ups);
        }
        finally
        {
            Input.SetTouches();
            Input.touchPressureSupported = false;
        }
    }

    [Fact]
    public void SwipeReportsItsDirectionOnRelease()
    {
        App.OnTitle();
        App.FinishTutorial();
        new GameObject("Swipe").AddComponent<SwipeDetector>();
        SwipeDetector.SwipeDirection? seen = null;
        SwipeDetector.Swipe listener = d => seen = d;
        SwipeDetector.OnSwipeDetected += listener;
        try
        {
            Input.SetTouches(new Touch { position = new Vector2(100, 500), deltaPosition = new Vector2(1, 0) });
            TestScene.Frames(1);
            Input.SetTouches(new Touch { position = new Vector2(300, 510), deltaPosition = new Vector2(200, 10) });
            TestScene.Frames(1);
            Assert.Null(seen);
            Input.SetTouches();
            TestScene.Frames(1);
            // The detector names a swipe by where the content goes: a finger moving right is Left
            Assert.Equal(SwipeDetector.SwipeDirection.Left, seen);

            // A slow drag, a little each frame, counts from where the finger went down
            seen = null;
            for (int x = 100; x <= 300; x += 40)
            {
                Input.SetTouches(new Touch { position = new Vector2(x, 500), deltaPosition = new Vector2(40, 0) });
                TestScene.Frames(1);
            }
            Input.SetTouches();
            TestScene.Frames(1);
            Assert.Equal(SwipeDetector.SwipeDirection.Left, seen);

            seen = null;
            Input.SetTouches(new Touch { position = new Vector2(100, 500), deltaPosition = new Vector2(0, 1) });
            TestScene.Frames(1);
            Input.SetTouches(new Touch { position = new Vector2(120, 530), deltaPosition = new Vector2(20, 30) });
            TestScene.Frames(1);
            Input.SetTouches();
            TestScene.Frames(1);
            Assert.Null(seen);
        }
        finally
        {
            SwipeDetector.OnSwipeDetected -= listener;
            Input.SetTouches();
        }
    }
}
