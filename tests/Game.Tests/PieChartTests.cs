using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PieChartTests
{
    private static UiPieChart Pie()
    {
        TestScene.Load();
        var go = new GameObject("Pie", typeof(RectTransform));
        go.SetActive(false);
        var pie = go.AddComponent<UiPieChart>();
        go.AddComponent<Animation>();
        pie.CirclesWorstToBest = new Image[4];
        pie.GlowsWorstToBest = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            pie.CirclesWorstToBest[i] = TestScene.UiObject("Circle" + i, go.transform).AddComponent<Image>();
            pie.GlowsWorstToBest[i] = TestScene.UiObject("Glow" + i, go.transform).AddComponent<Image>();
        }
        go.SetActive(true);
        TestScene.Frames(1);
        return pie;
    }

    [Fact]
    public void SlicesFillCumulativelyFromTheBestAndEmptyOnesHide()
    {
        var pie = Pie();
        pie.SetProportions(0f, 0.25f, 0.25f, 0.5f);

        Assert.Equal(0.5f, pie.CirclesWorstToBest[3].fillAmount, 3);
        Assert.Equal(0.75f, pie.CirclesWorstToBest[2].fillAmount, 3);
        Assert.Equal(1f, pie.CirclesWorstToBest[1].fillAmount, 3);
        Assert.False(pie.CirclesWorstToBest[0].gameObject.activeSelf);
        Assert.Equal(0.75f, pie.GlowsWorstToBest[2].fillAmount, 3);

        // A wrong number of slices is refused and leaves the chart as it was
        pie.SetProportions(1f, 0f);
        Assert.Equal(0.5f, pie.CirclesWorstToBest[3].fillAmount, 3);
    }

    [Fact]
    public void NewProportionsAnimateToTheirValuesAndAGlowFlashes()
    {
        var pie = Pie();
        pie.SetProportions(0.25f, 0.25f, 0.25f, 0.25f);
        pie.LerpToProportions(0.2f, 0f, 0f, 0f, 1f);
        Assert.True(pie.ProportionsAnimating);
        Assert.True(App.RunUntil(() => !pie.ProportionsAnimating, 2f));
        Assert.Equal(1f, pie.CirclesWorstToBest[3].fillAmount, 3);

        pie.ShowGlowOnSegment(2);
        Assert.True(pie.GlowsWorstToBest[2].gameObject.activeSelf);
        Assert.False(pie.GlowsWorstToBest[1].gameObject.activeSelf);
        Assert.Equal("PieChart_Flash", pie.GetComponent<Animation>().LastPlayed);
    }
}
