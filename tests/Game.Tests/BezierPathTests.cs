using System.Linq;
using UnityEngine;
using Xunit;

public class BezierPathTests
{
    private static UIBezierPath PathThrough(params Vector2[] positions)
    {
        var pathGo = TestScene.UiObject("Path");
        var path = pathGo.AddComponent<UIBezierPath>();
        path.points = positions.Select((p, i) =>
        {
            var pointGo = TestScene.UiObject("Point" + i, pathGo.transform);
            var point = pointGo.AddComponent<UIBezierPathPoint>();
            point.m_rectTransform = (RectTransform)pointGo.transform;
            point.m_rectTransform.anchoredPosition = p;
            point.m_tangentsUIPos = new[] { Vector2.left * 10f, Vector2.right * 10f };
            return point;
        }).ToArray();
        return path;
    }

    [Fact]
    public void StretchedImageFollowsThePathFromFirstToLastPoint()
    {
        TestScene.Load();
        var path = PathThrough(new Vector2(0, 0), new Vector2(100, 0), new Vector2(200, 0));
        var image = TestScene.UiObject("Line").AddComponent<UIBezierPathImage>();
        image.SetPathAndRedraw(path);
        Canvas.ForceUpdateCanvases();

        var mesh = image.canvasRenderer.GetMesh();
        var verts = mesh.vertices;
        Assert.True(mesh.triangles.Length > 0);
        Assert.Equal(0f, verts.Min(v => v.x), 1);
        Assert.Equal(200f, verts.Max(v => v.x), 1);
        // The default width of 5 lies either side of the straight path.
        Assert.Equal(new[] { -5f, 5f }, verts.Select(v => (float)System.Math.Round(v.y, 2)).Distinct().OrderBy(y => y));
    }

    [Fact]
    public void FillValueStopsTheLineAtThatPoint()
    {
        TestScene.Load();
        var path = PathThrough(new Vector2(0, 0), new Vector2(100, 0), new Vector2(200, 0));
        var image = TestScene.UiObject("Line").AddComponent<UIBezierPathImage>();
        image.SetPathAndRedraw(path);
        image.SetPathFillValue(2f);
        Canvas.ForceUpdateCanvases();

        var verts = image.canvasRenderer.GetMesh().vertices;
        Assert.Equal(100f, verts.Max(v => v.x), 1);
    }
}
