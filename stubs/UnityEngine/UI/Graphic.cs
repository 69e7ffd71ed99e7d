// Stand-in for Unity UI's Graphic family: a Graphic builds a real quad into a VertexHelper, hands it
// to every IMeshModifier on its GameObject (BaseMeshEffect) and keeps the result in its CanvasRenderer.
// Rebuilds run at the end of a frame (CanvasUpdateRegistry) or on Canvas.ForceUpdateCanvases().
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout,
        Layout,
        PostLayout,
        PreRender,
        LatePreRender,
        MaxUpdateValue
    }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    public static partial class CanvasUpdateRegistry
    {
        private static readonly List<ICanvasElement> s_graphics = new List<ICanvasElement>();
        private static readonly List<ICanvasElement> s_layouts = new List<ICanvasElement>();

        public static void RegisterCanvasElementForGraphicRebuild(ICanvasElement element)
        {
            if (!s_graphics.Contains(element)) s_graphics.Add(element);
        }

        public static void RegisterCanvasElementForLayoutRebuild(ICanvasElement element)
        {
            if (!s_layouts.Contains(element)) s_layouts.Add(element);
        }

        public static void UnRegisterCanvasElementForRebuild(ICanvasElement element)
        {
            s_graphics.Remove(element);
            s_layouts.Remove(element);
        }

        public static bool IsRebuildingLayout() { return false; }

        public static bool IsRebuildingGraphics() { return false; }

        internal static void PerformUpdate()
        {
            var layouts = s_layouts.ToArray();
            s_layouts.Clear();
            foreach (var e in layouts)
            {
                if (e.IsDestroyed()) continue;
                e.Rebuild(CanvasUpdate.Layout);
                e.LayoutComplete();
            }
            var graphics = s_graphics.ToArray();
            s_graphics.Clear();
            foreach (var e in graphics)
            {
                if (e.IsDestroyed()) continue;
                e.Rebuild(CanvasUpdate.PreRender);
                e.GraphicUpdateComplete();
            }
        }
    }

    [Serializable]
    public partial struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
        public Vector2 uv2;
        public Vector2 uv3;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero,
            normal = Vector3.back,
            tangent = new Vector4(1f, 0f, 0f, -1f),
            color = new Color32(255, 255, 255, 255),
            uv0 = Vector2.zero,
            uv1 = Vector2.zero
        };
    }

    public partial class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> m_verts = new List<UIVertex>();
        private readonly List<int> m_indices = new List<int>();

        public VertexHelper() { }

        public VertexHelper(Mesh m)
        {
            var positions = m.vertices;
            var colors = m.colors32;
            var uvs = m.uv;
            for (int i = 0; i < positions.Length; i++)
            {
                var v = UIVertex.simpleVert;
                v.position = positions[i];
                if (i < colors.Length) v.color = colors[i];
                if (i < uvs.Length) v.uv0 = uvs[i];
                m_verts.Add(v);
            }
            m_indices.AddRange(m.triangles);
        }

        public int currentVertCount { get { return m_verts.Count; } }
        public int currentIndexCount { get { return m_indices.Count; } }

        public void Clear()
        {
            m_verts.Clear();
            m_indices.Clear();
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_verts[i]; }

        public void SetUIVertex(UIVertex vertex, int i) { m_verts[i] = vertex; }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector3 normal, Vector4 tangent)
        {
            m_verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, uv1 = uv1, normal = normal, tangent = tangent });
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            AddVert(position, color, uv0, Vector2.zero, Vector3.back, new Vector4(1f, 0f, 0f, -1f));
        }

        public void AddVert(UIVertex v) { m_verts.Add(v); }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_indices.Add(idx0);
            m_indices.Add(idx1);
            m_indices.Add(idx2);
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = currentVertCount;
            for (int i = 0; i < 4; i++) AddVert(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            if (verts != null) m_verts.AddRange(verts);
            if (indices != null) m_indices.AddRange(indices);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int start = m_verts.Count;
            m_verts.AddRange(verts);
            for (int i = 0; i < verts.Count; i++) m_indices.Add(start + i);
        }

        /// <summary>One vertex per index, three to a triangle, as Unity gives it.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_indices) stream.Add(m_verts[i]);
        }

        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            var positions = new Vector3[m_verts.Count];
            var colors = new Color32[m_verts.Count];
            var uvs = new Vector2[m_verts.Count];
            for (int i = 0; i < m_verts.Count; i++)
            {
                positions[i] = m_verts[i].position;
                colors[i] = m_verts[i].color;
                uvs[i] = m_verts[i].uv0;
            }
            mesh.vertices = positions;
            mesh.colors32 = colors;
            mesh.uv = uvs;
            mesh.triangles = m_indices.ToArray();
        }

        public void Dispose() { Clear(); }
    }

    public interface IMeshModifier
    {
        [Obsolete("use IMeshModifier.ModifyMesh (VertexHelper verts) instead")]
        void ModifyMesh(Mesh mesh);
        void ModifyMesh(VertexHelper verts);
    }

    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }

    [ExecuteInEditMode]
    public abstract partial class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        [NonSerialized] private Graphic m_Graphic;

        protected Graphic graphic
        {
            get
            {
                if (m_Graphic == null) m_Graphic = GetComponent<Graphic>();
                return m_Graphic;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null) graphic.SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            if (graphic != null) graphic.SetVerticesDirty();
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            if (graphic != null) graphic.SetVerticesDirty();
            base.OnDidApplyAnimationProperties();
        }

        public virtual void ModifyMesh(Mesh mesh)
        {
            using (var vh = new VertexHelper(mesh))
            {
                ModifyMesh(vh);
                vh.FillMesh(mesh);
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract partial class Graphic : UIBehaviour, ICanvasElement
    {
        private static Material s_defaultUI;
        private static readonly VertexHelper s_VertexHelper = new VertexHelper();
        private static Mesh s_workerMesh;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        [NonSerialized] private RectTransform m_RectTransform;
        [NonSerialized] private CanvasRenderer m_CanvasRenderer;
        [NonSerialized] private bool m_VertsDirty;
        [NonSerialized] private bool m_MaterialDirty;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_defaultUI == null) s_defaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return s_defaultUI;
            }
        }

        protected static Mesh workerMesh
        {
            get
            {
                if (s_workerMesh == null) s_workerMesh = new Mesh { name = "Shared UI Mesh" };
                return s_workerMesh;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value && m_Color.Equals(value)) return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform
        {
            get
            {
                if (m_RectTransform == null) m_RectTransform = GetComponent<RectTransform>();
                return m_RectTransform;
            }
        }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null) m_CanvasRenderer = GetComponent<CanvasRenderer>();
                return m_CanvasRenderer;
            }
        }

        /// <summary>Draw order within the canvas (depth-first), or -1 when it is not drawn.</summary>
        public int depth
        {
            get
            {
                Canvas c = canvas;
                if (c == null || !isActiveAndEnabled) return -1;
                int index = 0;
                return FindDepth(c.transform, ref index);
            }
        }

        private int FindDepth(Transform t, ref int index)
        {
            if (!t.gameObject.activeInHierarchy) return -1;
            if (t.GetComponent<Graphic>() != null)
            {
                if (t == transform) return index;
                index++;
            }
            foreach (var child in t.ChildList)
            {
                int d = FindDepth(child, ref index);
                if (d >= 0) return d;
            }
            return -1;
        }

        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set
            {
                if (m_Material == value) return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public virtual Material materialForRendering
        {
            get
            {
                Material current = material;
                foreach (var modifier in GetComponents<IMaterialModifier>())
                {
                    current = modifier.GetModifiedMaterial(current);
                }
                return current;
            }
        }

        public virtual Texture mainTexture { get { return null; } }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            if (!IsActive()) return;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            m_VertsDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
        }

        public virtual void SetMaterialDirty()
        {
            if (!IsActive()) return;
            m_MaterialDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this);
            if (canvasRenderer != null) canvasRenderer.Clear();
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            if (gameObject.activeInHierarchy)
            {
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        protected override void OnDidApplyAnimationProperties() { SetAllDirty(); }

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender) return;
            if (m_VertsDirty)
            {
                UpdateGeometry();
                m_VertsDirty = false;
            }
            if (m_MaterialDirty)
            {
                UpdateMaterial();
                m_MaterialDirty = false;
            }
        }

        public virtual void LayoutComplete() { }

        public virtual void GraphicUpdateComplete() { }

        protected virtual void UpdateMaterial()
        {
            if (canvasRenderer != null) canvasRenderer.SetMaterial(materialForRendering, mainTexture);
        }

        protected virtual void UpdateGeometry()
        {
            if (rectTransform == null || canvasRenderer == null) return;
            s_VertexHelper.Clear();
            OnPopulateMesh(s_VertexHelper);
            foreach (var modifier in GetComponents<IMeshModifier>())
            {
                modifier.ModifyMesh(s_VertexHelper);
            }
            s_VertexHelper.FillMesh(workerMesh);
            canvasRenderer.SetMesh(workerMesh);
        }

        [Obsolete("Use OnPopulateMesh(VertexHelper vh) instead.")]
        protected virtual void OnFillVBO(List<UIVertex> vbo) { }

        [Obsolete("Use OnPopulateMesh(VertexHelper vh) instead.")]
        protected virtual void OnPopulateMesh(Mesh m)
        {
            OnPopulateMesh(s_VertexHelper);
            s_VertexHelper.FillMesh(m);
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            AddQuad(vh, GetPixelAdjustedRect(), color, new Vector2(0, 0), new Vector2(1, 1));
        }

        internal static void AddQuad(VertexHelper vh, Rect r, Color32 c, Vector2 uvMin, Vector2 uvMax)
        {
            int start = vh.currentVertCount;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(uvMin.x, uvMin.y));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(uvMin.x, uvMax.y));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(uvMax.x, uvMax.y));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(uvMax.x, uvMin.y));
            vh.AddTriangle(start, start + 1, start + 2);
            vh.AddTriangle(start + 2, start + 3, start);
        }

        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }

        public Vector2 PixelAdjustPoint(Vector2 point) { return point; }

        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            foreach (var group in GetComponentsInParent<CanvasGroup>())
            {
                if (!group.blocksRaycasts) return false;
                if (group.ignoreParentGroups) break;
            }
            return true;
        }

        public virtual void SetNativeSize() { }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            canvasRenderer.SetColor(useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, canvasRenderer.GetAlpha()));
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }

        bool ICanvasElement.IsDestroyed() { return IsDestroyed(); }

        Transform ICanvasElement.transform { get { return transform; } }
    }

    public abstract partial class MaskableGraphic : Graphic, IMaterialModifier
    {
        [NonSerialized] protected int m_StencilValue;
        [SerializeField] private bool m_Maskable = true;

        [Serializable]
        public partial class CullStateChangedEvent : Events.UnityEvent<bool> { }

        public CullStateChangedEvent onCullStateChanged = new CullStateChangedEvent();

        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; SetMaterialDirty(); } }

        public virtual Material GetModifiedMaterial(Material baseMaterial) { return baseMaterial; }

        public virtual void RecalculateClipping() { }

        public virtual void RecalculateMasking() { SetMaterialDirty(); }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_StencilValue = maskable ? GetComponentsInParent<Mask>().Length : 0;
        }
    }
}
