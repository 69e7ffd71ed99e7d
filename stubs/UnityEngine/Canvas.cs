// Stand-in for Unity's Canvas, CanvasGroup, CanvasRenderer (keeps the mesh a Graphic built, its colour
// and material) and RectTransformUtility. A screen-space overlay canvas covers the screen in pixels.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight
    }

    [Serializable]
    public partial class RectOffset
    {
        [SerializeField] private int m_Left;
        [SerializeField] private int m_Right;
        [SerializeField] private int m_Top;
        [SerializeField] private int m_Bottom;

        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }

        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
        public int horizontal { get { return m_Left + m_Right; } }
        public int vertical { get { return m_Top + m_Bottom; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();

        public static event WillRenderCanvases willRenderCanvases;

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float planeDistance { get; set; } = 100f;
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }

        private void OnEnable()
        {
            if (isRootCanvas && renderMode != RenderMode.WorldSpace)
            {
                transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            }
        }

        public static void ForceUpdateCanvases()
        {
            if (willRenderCanvases != null) willRenderCanvases();
            UI.CanvasUpdateRegistry.PerformUpdate();
        }
    }

    public sealed partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed partial class CanvasRenderer : Component
    {
        private readonly Mesh m_mesh = new Mesh();
        private Color m_color = Color.white;

        public bool cull { get; set; }
        public bool hasMoved { get { return false; } }
        public int materialCount { get; set; } = 1;
        public Material material { get; private set; }
        public Texture texture { get; private set; }
        public int absoluteDepth { get { return -1; } }

        public void SetMesh(Mesh mesh)
        {
            m_mesh.Clear();
            if (mesh == null) return;
            m_mesh.vertices = mesh.vertices;
            m_mesh.colors32 = mesh.colors32;
            m_mesh.uv = mesh.uv;
            m_mesh.triangles = mesh.triangles;
        }

        /// <summary>The mesh last set by the Graphic's rebuild (the stand-in keeps it so it can be read).</summary>
        public Mesh GetMesh() { return m_mesh; }

        public void Clear() { m_mesh.Clear(); }
        public void SetColor(Color color) { m_color = color; }
        public Color GetColor() { return m_color; }
        public void SetAlpha(float alpha) { m_color.a = alpha; }
        public float GetAlpha() { return m_color.a; }
        public void SetMaterial(Material material, Texture texture) { this.material = material; this.texture = texture; }
        public void SetMaterial(Material material, int index) { this.material = material; }
        public void SetTexture(Texture texture) { this.texture = texture; }
        public void EnableRectClipping(Rect rect) { }
        public void DisableRectClipping() { }
    }

    public static partial class RectTransformUtility
    {
        private static Vector3 ToWorld(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (cam == null) return new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane));
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(ToWorld(rect, screenPoint, cam));
            return true;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = ToWorld(rect, screenPoint, cam);
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) { return rectTransform.rect; }

        public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas) { return point; }

        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var rt = child as RectTransform;
            if (rt == null) return new Bounds(Vector3.zero, Vector3.zero);
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            Vector3 min = root.InverseTransformPoint(corners[0]), max = min;
            for (int i = 1; i < 4; i++)
            {
                Vector3 p = root.InverseTransformPoint(corners[i]);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        public static Bounds CalculateRelativeRectTransformBounds(Transform trans) { return CalculateRelativeRectTransformBounds(trans, trans); }
    }
}
