// Stand-in for Unity UI's layout and effect components (layout groups, fitters, LayoutElement, LayoutRebuilder, CanvasScaler, GraphicRaycaster, Mask, Shadow...).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1f, m_MinHeight = -1f, m_PreferredWidth = -1f, m_PreferredHeight = -1f, m_FlexibleWidth = -1f, m_FlexibleHeight = -1f;

        public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Sizes (children first) then places (parents first) everything under the rect.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            ILayoutController[] all = layoutRoot.GetComponentsInChildren<ILayoutController>();
            for (int i = all.Length - 1; i >= 0; i--) if (!(all[i] is LayoutGroup)) Apply(all[i]);
            foreach (ILayoutController c in all) Apply(c);
        }

        /// <summary>
        /// Rebuilds at once here; Unity only queues the rect and rebuilds it at the next canvas
        /// update.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { ForceRebuildLayoutImmediate(rect); }

        private static void Apply(ILayoutController c) { c.SetLayoutHorizontal(); c.SetLayoutVertical(); }

        /// <summary>The size the layout system gives a rect on an axis: LayoutElement, then its own group, then Text, else its size.</summary>
        internal static float Preferred(RectTransform rt, int axis)
        {
            LayoutElement le = rt.GetComponent<LayoutElement>();
            if (le != null && le.enabled)
            {
                float p = axis == 0 ? le.preferredWidth : le.preferredHeight;
                if (p >= 0f) return p;
            }
            LayoutGroup g = rt.GetComponent<LayoutGroup>();
            if (g != null && g.enabled) return g.PreferredSize(axis);
            Text t = rt.GetComponent<Text>();
            if (t != null && t.enabled) return axis == 0 ? t.preferredWidth : t.preferredHeight;
            // Unity gives 0 when nothing on the object reports a preferred size, and it reads
            // sizes from any layout element, such as an Image's sprite. Here only LayoutElement, a
            // layout group and Text count. Any other rect reports its current size: a plain rect
            // 120 wide reports 120.
            return rt.rect.size[axis];
        }

        /// <summary>Puts a child at a distance from its parent's left (axis 0) or top (axis 1) edge, with a size.</summary>
        internal static void Place(RectTransform child, int axis, float pos, float size)
        {
            Vector2 amin = child.anchorMin, amax = child.anchorMax;
            amin[axis] = amax[axis] = axis == 0 ? 0f : 1f;
            child.anchorMin = amin; child.anchorMax = amax;
            Vector2 sd = child.sizeDelta; sd[axis] = size; child.sizeDelta = sd;
            Vector2 ap = child.anchoredPosition;
            ap[axis] = axis == 0 ? pos + size * child.pivot.x : -pos - size * (1f - child.pivot.y);
            child.anchoredPosition = ap;
        }
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutController
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding ?? (m_Padding = new RectOffset()); } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }

        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>Children that take part: active, not ignoring layout.</summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> list = new List<RectTransform>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    RectTransform c = transform.GetChild(i) as RectTransform;
                    if (c == null || !c.gameObject.activeInHierarchy) continue;
                    LayoutElement le = c.GetComponent<LayoutElement>();
                    if (le != null && le.enabled && le.ignoreLayout) continue;
                    list.Add(c);
                }
                return list;
            }
        }

        /// <summary>Alignment fraction of the free space on an axis (0 left/top, 0.5 middle, 1 right/bottom).</summary>
        protected float AlignmentOnAxis(int axis) { int a = (int)m_ChildAlignment; return (axis == 0 ? a % 3 : a / 3) * 0.5f; }
        protected float PaddingStart(int axis) { return axis == 0 ? padding.left : padding.top; }
        protected float PaddingTotal(int axis) { return axis == 0 ? padding.horizontal : padding.vertical; }
        protected float InnerSize(int axis) { return rectTransform.rect.size[axis] - PaddingTotal(axis); }

        internal abstract float PreferredSize(int axis);
        protected abstract void Arrange(int axis);

        public virtual void SetLayoutHorizontal() { if (rectTransform != null) Arrange(0); }
        public virtual void SetLayoutVertical() { if (rectTransform != null) Arrange(1); }
        /// <summary>
        /// Unity's layout groups arrange only when marked dirty. This stub re-arranges both axes in
        /// every LateUpdate, so positions and sizes set by hand on the children are overwritten
        /// each frame.
        /// </summary>
        private void LateUpdate() { SetLayoutHorizontal(); SetLayoutVertical(); }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }

        protected abstract bool IsVertical { get; }
        private bool Control(int axis) { return axis == 0 ? m_ChildControlWidth : m_ChildControlHeight; }
        private bool Expand(int axis) { return axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight; }
        private float ChildSize(RectTransform c, int axis) { return Control(axis) ? LayoutRebuilder.Preferred(c, axis) : c.rect.size[axis]; }

        internal override float PreferredSize(int axis)
        {
            List<RectTransform> kids = rectChildren;
            bool along = (axis == 1) == IsVertical;
            float total = 0f;
            foreach (RectTransform c in kids) total = along ? total + ChildSize(c, axis) : Mathf.Max(total, ChildSize(c, axis));
            if (along && kids.Count > 1) total += m_Spacing * (kids.Count - 1);
            return total + PaddingTotal(axis);
        }

        protected override void Arrange(int axis)
        {
            List<RectTransform> kids = rectChildren;
            if (kids.Count == 0) return;
            float inner = InnerSize(axis);
            if ((axis == 1) != IsVertical)
            {
                foreach (RectTransform c in kids)
                {
                    float size = Control(axis) && Expand(axis) ? inner : ChildSize(c, axis);
                    LayoutRebuilder.Place(c, axis, PaddingStart(axis) + (inner - size) * AlignmentOnAxis(axis), size);
                }
                return;
            }
            float[] sizes = new float[kids.Count];
            float total = m_Spacing * (kids.Count - 1);
            for (int i = 0; i < kids.Count; i++) total += sizes[i] = ChildSize(kids[i], axis);
            // Free space goes to the children only when the group both controls and expands, and
            // it is split evenly. For example, 3 children of 50 in an inner width of 210 with no
            // spacing get 20 more each and become 70. Unity shares it by LayoutElement flexible
            // sizes, and with expand but no control it spreads the children apart without resizing
            // them; neither happens here. A row wider than the inner size is not shrunk toward
            // minimum sizes as it is in Unity.
            if (Control(axis) && Expand(axis) && total < inner)
            {
                float extra = (inner - total) / kids.Count;
                for (int i = 0; i < sizes.Length; i++) sizes[i] += extra;
                total = inner;
            }
            float pos = PaddingStart(axis) + (inner - total) * AlignmentOnAxis(axis);
            for (int i = 0; i < kids.Count; i++)
            {
                LayoutRebuilder.Place(kids[i], axis, pos, sizes[i]);
                pos += sizes[i] + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool IsVertical { get { return false; } } }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool IsVertical { get { return true; } } }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing = Vector2.zero;
        [SerializeField] private Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] private int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Math.Max(1, value); } }

        private int Columns(int count)
        {
            if (m_Constraint == Constraint.FixedColumnCount) return Math.Max(1, m_ConstraintCount);
            if (m_Constraint == Constraint.FixedRowCount) return Math.Max(1, (count + m_ConstraintCount - 1) / Math.Max(1, m_ConstraintCount));
            return Math.Max(1, (int)((InnerSize(0) + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }

        private int Lines(int count, int axis)
        {
            int cols = Math.Min(Columns(count), Math.Max(1, count));
            return axis == 0 ? cols : (count + cols - 1) / cols;
        }

        internal override float PreferredSize(int axis)
        {
            int n = Lines(rectChildren.Count, axis);
            return PaddingTotal(axis) + n * m_CellSize[axis] + Math.Max(0, n - 1) * m_Spacing[axis];
        }

        /// <summary>
        /// Unity's startCorner and startAxis do not exist here. Cells always fill row by row from
        /// the upper left, and this class does not use the Corner and Axis enums.
        /// </summary>
        protected override void Arrange(int axis)
        {
            List<RectTransform> kids = rectChildren;
            if (kids.Count == 0) return;
            int cols = Columns(kids.Count);
            int n = Lines(kids.Count, axis);
            float used = n * m_CellSize[axis] + (n - 1) * m_Spacing[axis];
            float start = PaddingStart(axis) + (InnerSize(axis) - used) * AlignmentOnAxis(axis);
            for (int i = 0; i < kids.Count; i++)
            {
                int cell = axis == 0 ? i % cols : i / cols;
                LayoutRebuilder.Place(kids[i], axis, start + cell * (m_CellSize[axis] + m_Spacing[axis]), m_CellSize[axis]);
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour, ILayoutController
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        private void Fit(int axis, FitMode mode)
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || mode == FitMode.Unconstrained) return;
            // MinSize also fits to the preferred size here; Unity fits to the minimum size in that
            // mode.
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, LayoutRebuilder.Preferred(rt, axis));
        }

        public virtual void SetLayoutHorizontal() { Fit(0, m_HorizontalFit); }
        public virtual void SetLayoutVertical() { Fit(1, m_VerticalFit); }
        /// <summary>
        /// Like the layout groups in this stub, this re-fits every frame, while Unity's fitter acts
        /// only when its layout is marked dirty.
        /// </summary>
        private void LateUpdate() { SetLayoutHorizontal(); SetLayoutVertical(); }
    }

    public class AspectRatioFitter : UIBehaviour, ILayoutController
    {
        public enum AspectMode { None = 0, WidthControlsHeight = 1, HeightControlsWidth = 2, FitInParent = 3, EnvelopeParent = 4 }

        [SerializeField] private AspectMode m_AspectMode = AspectMode.None;
        [SerializeField] private float m_AspectRatio = 1f;

        public AspectMode aspectMode { get { return m_AspectMode; } set { m_AspectMode = value; } }
        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }

        public virtual void SetLayoutHorizontal() { }

        public virtual void SetLayoutVertical()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || m_AspectRatio <= 0f) return;
            Rect r = rt.rect;
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight: rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, r.width / m_AspectRatio); break;
                case AspectMode.HeightControlsWidth: rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, r.height * m_AspectRatio); break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    RectTransform p = rt.parent as RectTransform;
                    if (p == null) return;
                    Vector2 ps = p.rect.size;
                    bool byWidth = (ps.y * m_AspectRatio < ps.x) == (m_AspectMode == AspectMode.EnvelopeParent);
                    Vector2 size = byWidth ? new Vector2(ps.x, ps.x / m_AspectRatio) : new Vector2(ps.y * m_AspectRatio, ps.y);
                    rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.anchoredPosition = Vector2.zero;
                    rt.sizeDelta = size - ps;
                    break;
            }
        }

        private void LateUpdate() { SetLayoutVertical(); }
    }

    /// <summary>Sets its root Canvas's scale factor (the Canvas reads it when it lays out its rect).</summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] private ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] private float m_MatchWidthOrHeight;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
        public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }

        internal float ComputeScaleFactor()
        {
            // ConstantPhysicalSize falls back to the fixed scale factor here, while Unity derives
            // the factor from the screen's DPI.
            if (m_UiScaleMode != ScaleMode.ScaleWithScreenSize || m_ReferenceResolution.x <= 0f || m_ReferenceResolution.y <= 0f) return m_ScaleFactor;
            float w = Screen.width / m_ReferenceResolution.x, h = Screen.height / m_ReferenceResolution.y;
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.Expand: return Mathf.Min(w, h);
                case ScreenMatchMode.Shrink: return Mathf.Max(w, h);
                default: return Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(w, 2f), Mathf.Log(h, 2f), m_MatchWidthOrHeight));
            }
        }
    }

    /// <summary>Marks a canvas as receiving pointer events (PointerInput hits graphics of every canvas).</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
        public bool ignoreReversedGraphics = true;
    }

    /// <summary>Clips its children (PointerInput does not hit them outside its rect).</summary>
    public class Mask : UIBehaviour
    {
        [SerializeField] private bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class RectMask2D : UIBehaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] private bool m_UseGraphicAlpha = true;

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
        public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
        public bool useGraphicAlpha { get { return m_UseGraphicAlpha; } set { m_UseGraphicAlpha = value; } }
    }

    public class Outline : Shadow { }
}
