// Stand-in for UnityEngine.UI.ScrollRect: moves its content under the viewport by drag, velocity (inertia) and normalized position.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, this stub does not implement IScrollHandler, so mouse-wheel
    /// events never move the content, and scrollSensitivity is stored but never read.
    /// </summary>
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 mVelocity;
        private bool mDragging;
        private Vector2 mDragStartPointer, mDragStartContent, mPrevPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return mVelocity; } set { mVelocity = value; } }

        protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

        public void StopMovement() { mVelocity = Vector2.zero; }

        /// <summary>Content and view rects in the view's space; content smaller than the view counts as view-sized, as in Unity.</summary>
        private bool GetBounds(out Rect c, out Rect v)
        {
            c = v = new Rect();
            RectTransform view = viewRect;
            if (m_Content == null || view == null) return false;
            v = view.rect;
            Vector3[] corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector3 w in corners)
            {
                Vector3 p = view.InverseTransformPoint(w);
                min = Vector2.Min(min, p); max = Vector2.Max(max, p);
            }
            for (int a = 0; a < 2; a++)
            {
                float excess = v.size[a] - (max[a] - min[a]);
                if (excess > 0f)
                {
                    float center = (min[a] + max[a]) * 0.5f - excess * (m_Content.pivot[a] - 0.5f);
                    min[a] = center - v.size[a] * 0.5f; max[a] = center + v.size[a] * 0.5f;
                }
            }
            c = Rect.MinMaxRect(min.x, min.y, max.x, max.y);
            return true;
        }

        private float GetNormalizedPosition(int axis)
        {
            Rect c, v;
            if (!GetBounds(out c, out v)) return 0f;
            float hidden = c.size[axis] - v.size[axis];
            if (hidden <= 0.001f) return v.min[axis] > c.min[axis] ? 1f : 0f;
            return (v.min[axis] - c.min[axis]) / hidden;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            Rect c, v;
            if (!GetBounds(out c, out v)) return;
            float hidden = c.size[axis] - v.size[axis];
            float target = v.min[axis] - value * hidden;
            Vector2 delta = Vector2.zero;
            delta[axis] = target - c.min[axis];
            if (Mathf.Abs(delta[axis]) > 0.01f) { Move(delta); mVelocity[axis] = 0f; }
        }

        private void Move(Vector2 delta)
        {
            m_Content.anchoredPosition = m_Content.anchoredPosition + delta;
            UpdateScrollbars();
            onValueChanged.Invoke(normalizedPosition);
        }

        /// <summary>
        /// Unity also sets each scrollbar's size from the visible share of the content, and it
        /// listens to the scrollbars so that dragging them scrolls the content; this stub only
        /// pushes the value one way, so a dragged scrollbar leaves the content where it is.
        /// </summary>
        private void UpdateScrollbars()
        {
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.value = horizontalNormalizedPosition;
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.value = verticalNormalizedPosition;
        }

        /// <summary>How far the content would have to move (after moving by delta) to cover the view again.</summary>
        private Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            Rect c, v;
            if (m_MovementType == MovementType.Unrestricted || !GetBounds(out c, out v)) return offset;
            for (int a = 0; a < 2; a++)
            {
                if (a == 0 ? !m_Horizontal : !m_Vertical) continue;
                float min = c.min[a] + delta[a], max = c.max[a] + delta[a];
                if (min > v.min[a]) offset[a] = v.min[a] - min;
                else if (max < v.max[a]) offset[a] = v.max[a] - max;
            }
            return offset;
        }

        /// <summary>Screen pixels to the view's units.</summary>
        private float PixelScale()
        {
            Rect screen = PointerInput.ScreenRect(viewRect);
            return screen.height > 0f && viewRect.rect.height > 0f ? viewRect.rect.height / screen.height : 1f;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { mVelocity = Vector2.zero; }

        /// <summary>
        /// Unity ignores drags that do not come from the left button; this stub starts a drag for
        /// any button.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || m_Content == null) return;
            mDragging = true;
            mDragStartPointer = eventData.position;
            mDragStartContent = mPrevPosition = m_Content.anchoredPosition;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!mDragging || !IsActive() || m_Content == null) return;
            Vector2 d = (eventData.position - mDragStartPointer) * PixelScale();
            if (!m_Horizontal) d.x = 0f;
            if (!m_Vertical) d.y = 0f;
            Vector2 target = mDragStartContent + d;
            Vector2 offset = CalculateOffset(target - m_Content.anchoredPosition);
            // Unity damps an elastic overstretch with a rubber-band curve scaled by the view size;
            // this stub lets the content go half of the overstretch, so dragging 40 units past the
            // edge leaves it 20 past.
            if (m_MovementType == MovementType.Clamped) target += offset;
            else if (m_MovementType == MovementType.Elastic) target += offset * 0.5f;
            Vector2 step = target - m_Content.anchoredPosition;
            if (step != Vector2.zero) Move(step);
            float dt = Time.unscaledDeltaTime;
            if (dt > 0f) mVelocity = (m_Content.anchoredPosition - mPrevPosition) / dt;
            mPrevPosition = m_Content.anchoredPosition;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { mDragging = false; }

        private void LateUpdate()
        {
            if (m_Content == null || mDragging) return;
            float dt = Time.unscaledDeltaTime;
            if (dt <= 0f) return;
            Vector2 offset = CalculateOffset(Vector2.zero);
            Vector2 step = Vector2.zero;
            for (int a = 0; a < 2; a++)
            {
                if (m_MovementType == MovementType.Elastic && offset[a] != 0f)
                {
                    step[a] = offset[a] * Mathf.Min(1f, dt / Mathf.Max(0.0001f, m_Elasticity));
                    mVelocity[a] = 0f;
                }
                else if (m_Inertia && mVelocity[a] != 0f)
                {
                    mVelocity[a] *= Mathf.Pow(m_DecelerationRate, dt);
                    if (Mathf.Abs(mVelocity[a]) < 1f) mVelocity[a] = 0f;
                    step[a] = mVelocity[a] * dt;
                }
                else mVelocity[a] = 0f;
            }
            if (m_MovementType == MovementType.Clamped)
            {
                Vector2 clamp = CalculateOffset(step);
                step += clamp;
                if (clamp.x != 0f) mVelocity.x = 0f;
                if (clamp.y != 0f) mVelocity.y = 0f;
            }
            if (step != Vector2.zero) Move(step);
        }
    }
}
