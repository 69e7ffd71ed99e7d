using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MeshEffectTests
{
    private static Image ImageWith<T>(out T effect) where T : BaseMeshEffect
    {
        TestScene.Load();
        var go = TestScene.UiObject("Image", null, 200f, 100f);
        var image = go.AddComponent<Image>();
        effect = go.AddComponent<T>();
        return image;
    }

    [Fact]
    public void GradientColoursTheQuadFromBottomToTop()
    {
        var image = ImageWith<UIGradient>(out var gradient);
        gradient.TopColor = Color.red;
        gradient.BottomColor = Color.blue;
        Canvas.ForceUpdateCanvases();

        var mesh = image.canvasRenderer.GetMesh();
        var verts = mesh.vertices;
        var colors = mesh.colors32;
        Assert.Equal(6, verts.Length);
        for (int i = 0; i < verts.Length; i++)
        {
            Color32 expected = verts[i].y > 0 ? (Color32)Color.red : (Color32)Color.blue;
            Assert.Equal(expected, colors[i]);
        }
    }

    [Fact]
    public void ShearSlantsTheTopAgainstTheBottom()
    {
        var image = ImageWith<UIShear>(out var shear);
        shear.Direction = RectTransform.Axis.Horizontal;
        shear.ShearAmount = 10f;
        Canvas.ForceUpdateCanvases();

        var verts = image.canvasRenderer.GetMesh().vertices;
        float bottomLeft = verts.Where(v => v.y < 0).Min(v => v.x);
        float topLeft = verts.Where(v => v.y > 0).Min(v => v.x);
        Assert.Equal(-100f + 5f, bottomLeft, 3);
        Assert.Equal(-100f - 5f, topLeft, 3);
    }

    [Fact]
    public void SkewNarrowsTheRightEdgeOnly()
    {
        var image = ImageWith<UISkew>(out var skew);
        skew.Edge = RectTransform.Edge.Right;
        skew.SkewAmount = 0.5f;
        Canvas.ForceUpdateCanvases();

        var verts = image.canvasRenderer.GetMesh().vertices;
        Assert.Equal(new[] { -50f, 50f }, verts.Where(v => v.x < 0).Select(v => v.y).Distinct().OrderBy(y => y));
        Assert.Equal(new[] { -25f, 25f }, verts.Where(v => v.x > 0).Select(v => v.y).Distinct().OrderBy(y => y));
    }
}
