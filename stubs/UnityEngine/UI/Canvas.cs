// Stand-in for Unity UI's canvas components (UnityEngine.Canvas, CanvasGroup, CanvasRenderer, RenderMode).
using System;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    /// <summary>A UI root. A root canvas that is not world-space drives its own RectTransform as Unity does: screen-sized
    /// (divided by the scale factor, which a CanvasScaler sets), at the screen (overlay) or in front of its camera.</summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private bool m_PixelPerfect;
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; UpdateRootTransform(); } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; UpdateRootTransform(); } }
        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; UpdateRootTransform(); } }
        public bool pixelPerfect { get { return m_PixelPerfect; } set { m_PixelPerfect = value; } }
        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.0001f, value); UpdateRootTransform(); } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }

        public bool isRootCanvas { get { return ParentCanvas() == null; } }

        public Canvas rootCanvas
        {
            get { Canvas c = this; for (Canvas p = ParentCanvas(); p != null; p = p.ParentCanvas()) c = p; return c; }
        }

        private Canvas ParentCanvas()
        {
            if (transform == null) return null;
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && c.enabled) return c;
            }
            return null;
        }

        /// <summary>The camera that turns this canvas's world points into screen points (null: they are screen points).</summary>
        internal Camera EventCamera
        {
            get
            {
                Canvas root = rootCanvas;
                if (root.m_RenderMode == RenderMode.ScreenSpaceOverlay) return null;
                if (root.m_RenderMode == RenderMode.WorldSpace && root.m_Camera == null) return Camera.main;
                return root.m_Camera;
            }
        }

        /// <summary>Sorting order that decides which canvas draws on top.</summary>
        internal int EffectiveSortingOrder
        {
            get
            {
                for (Canvas c = this; c != null; c = c.ParentCanvas()) if (c.isRootCanvas || c.m_OverrideSorting) return c.m_SortingOrder;
                return 0;
            }
        }

        public static void ForceUpdateCanvases()
        {
            // Only reapplies the root transforms, whereas Unity's ForceUpdateCanvases also
            // rebuilds the layout and geometry of the canvases.
            foreach (Canvas c in FindObjectsOfType<Canvas>()) c.UpdateRootTransform();
        }

        internal void UpdateRootTransform()
        {
            if (this == null || transform == null || m_RenderMode == RenderMode.WorldSpace || !isRootCanvas) return;
            UI.CanvasScaler scaler = GetComponent<UI.CanvasScaler>();
            if (scaler != null && scaler.enabled) m_ScaleFactor = scaler.ComputeScaleFactor();
            RectTransform rt = transform as RectTransform;
            if (rt == null) rt = (RectTransform)gameObject.AddComponent(typeof(RectTransform));
            float s = m_ScaleFactor;
            rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.zero; rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            Camera cam = m_RenderMode == RenderMode.ScreenSpaceCamera ? m_Camera : null;
            if (cam == null)
            {
                rt.rotation = Quaternion.identity;
                rt.localScale = new Vector3(s, s, s);
                rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                return;
            }
            float worldHeight = cam.orthographic ? 2f * cam.orthographicSize : 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float u = worldHeight / Screen.height * s;
            rt.localScale = new Vector3(u, u, u);
            rt.rotation = cam.transform.rotation;
            rt.position = cam.transform.position + cam.transform.forward * m_PlaneDistance;
        }

        private void LateUpdate() { UpdateRootTransform(); }
    }

    /// <summary>Fades and gates a UI subtree: alpha multiplies the drawn alpha; interactable and blocksRaycasts gate input
    /// (PointerInput and Selectable.IsInteractable honour them); ignoreParentGroups stops the walk up.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }

        /// <summary>Whether the groups from t upwards let it be interacted with (interactable) or hit (blocksRaycasts).</summary>
        internal static bool Allows(Transform t, bool interaction)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!(interaction ? g.m_Interactable : g.m_BlocksRaycasts)) return false;
                    stop |= g.m_IgnoreParentGroups;
                }
                if (stop) return true;
            }
            return true;
        }

        /// <summary>The alpha that the groups from t upwards give it.</summary>
        internal static float GroupAlpha(Transform t)
        {
            float a = 1f;
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    a *= g.m_Alpha;
                    stop |= g.m_IgnoreParentGroups;
                }
                if (stop) break;
            }
            return a;
        }
    }

    /// <summary>What a UI element hands the renderer: here its fade alpha and tint.</summary>
    public sealed class CanvasRenderer : Component
    {
        private float mAlpha = 1f;
        private Color mColor = Color.white;

        public bool cull { get; set; }
        public void SetAlpha(float alpha) { mAlpha = alpha; }
        public float GetAlpha() { return mAlpha; }
        public void SetColor(Color color) { mColor = color; }
        public Color GetColor() { return mColor; }
        /// <summary>
        /// Does nothing here; Unity's Clear removes the geometry the renderer holds.
        /// </summary>
        public void Clear() { }
    }
}
