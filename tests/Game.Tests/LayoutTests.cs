using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LayoutTests
{
    [Fact]
    public void StaticLinearLayoutStacksChildrenAndFitsToThem()
    {
        TestScene.Load();
        var root = TestScene.UiObject("List", null, 300f, 0f);
        var layout = root.AddComponent<StaticLinearLayout>();
        layout.Direction = StaticLinearLayout.GridLayoutDirection.TopToBottom;
        layout.Padding = new StaticLinearLayout.GridLayoutPadding { Top = 10, Bottom = 5, Left = 7 };

        var first = TestScene.UiObject("First", root.transform, 300f, 40f);
        var ignored = TestScene.UiObject("Ignored", root.transform, 300f, 500f);
        ignored.AddComponent<LayoutElement>().ignoreLayout = true;
        var half = TestScene.UiObject("Half", root.transform);
        var proportional = half.AddComponent<ProportionalDimensions>();
        proportional.Parent = (RectTransform)first.transform;
        proportional.Proportion = new Vector2(1f, 0.5f);

        layout.Layout();

        Assert.Equal(new Vector2(7f, -10f), ((RectTransform)first.transform).anchoredPosition);
        Assert.Equal(new Vector2(7f, -65f), ((RectTransform)half.transform).anchoredPosition);
        Assert.Equal(20f, ((RectTransform)half.transform).rect.height);
        Assert.Equal(90f, ((RectTransform)root.transform).rect.height);
    }

    [Fact]
    public void DisabledLayoutDoesNothingUnlessForced()
    {
        TestScene.Load();
        var root = TestScene.UiObject("List", null, 300f, 0f);
        var layout = root.AddComponent<StaticLinearLayout>();
        layout.Direction = StaticLinearLayout.GridLayoutDirection.LeftToRight;
        var child = TestScene.UiObject("Child", root.transform, 50f, 50f);
        ((RectTransform)child.transform).anchoredPosition = new Vector2(99f, 99f);
        layout.enabled = false;

        layout.Layout();
        Assert.Equal(new Vector2(99f, 99f), ((RectTransform)child.transform).anchoredPosition);

        layout.Layout(true);
        Assert.Equal(new Vector2(0f, 0f), ((RectTransform)child.transform).anchoredPosition);
        Assert.Equal(50f, ((RectTransform)root.transform).rect.width);
    }
}
