using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts in a fresh scene, as the Player does, and fills serialized fields as a prefab would.
/// </summary>
public static class TestScene
{
    public static void Load(string name = "Test")
    {
        SceneManager.LoadScene(name);
    }

    public static GameObject UiObject(string name, Transform parent = null, float width = 100f, float height = 100f)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rt = (RectTransform)go.transform;
        if (parent != null)
        {
            rt.SetParent(parent, false);
        }
        rt.sizeDelta = new Vector2(width, height);
        return go;
    }

    public static void SetField(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new System.MissingFieldException(target.GetType().Name, field);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Step();
        }
    }
}
