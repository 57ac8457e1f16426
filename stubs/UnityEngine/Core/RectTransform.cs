// Stand-in for UnityEngine.RectTransform (Unity UI layout rectangle: anchors, pivot, anchored position, size).
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        Vector2 mAnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 mAnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 mAnchoredPosition;
        Vector2 mSizeDelta = new Vector2(100f, 100f);
        Vector2 mPivot = new Vector2(0.5f, 0.5f);

        RectTransform() { }

        public Vector2 anchorMin { get { return mAnchorMin; } set { mAnchorMin = value; } }
        public Vector2 anchorMax { get { return mAnchorMax; } set { mAnchorMax = value; } }
        public Vector2 pivot { get { return mPivot; } set { mPivot = value; } }
        public Vector2 sizeDelta { get { return mSizeDelta; } set { mSizeDelta = value; } }
        public Vector2 anchoredPosition { get { return mAnchoredPosition; } set { mAnchoredPosition = value; } }
        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(mAnchoredPosition.x, mAnchoredPosition.y, mLocalPosition.z); }
            set { mAnchoredPosition = new Vector2(value.x, value.y); mLocalPosition.z = value.z; }
        }
        public Vector2 offsetMin
        {
            get { return mAnchoredPosition - Vector2.Scale(mSizeDelta, mPivot); }
            set
            {
                Vector2 max = offsetMax;
                mSizeDelta = max - value;
                mAnchoredPosition = value + Vector2.Scale(mSizeDelta, mPivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return mAnchoredPosition + Vector2.Scale(mSizeDelta, Vector2.one - mPivot); }
            set
            {
                Vector2 min = offsetMin;
                mSizeDelta = value - min;
                mAnchoredPosition = min + Vector2.Scale(mSizeDelta, mPivot);
            }
        }

        // The parent's rect in its local space (zero when the parent has no rect).
        void ParentRect(out Vector2 min, out Vector2 size)
        {
            RectTransform p = mParent as RectTransform;
            if (p == null) { min = Vector2.zero; size = Vector2.zero; return; }
            size = p.RectSize();
            min = -Vector2.Scale(size, p.mPivot);
        }

        internal Vector2 RectSize()
        {
            Vector2 min, size;
            ParentRect(out min, out size);
            return Vector2.Scale(size, mAnchorMax - mAnchorMin) + mSizeDelta;
        }

        Vector2 AnchorReference()
        {
            Vector2 min, size;
            ParentRect(out min, out size);
            Vector2 a = mAnchorMin + Vector2.Scale(mAnchorMax - mAnchorMin, mPivot);
            return min + Vector2.Scale(size, a);
        }

        public override Vector3 localPosition
        {
            get { Vector2 p = AnchorReference() + mAnchoredPosition; return new Vector3(p.x, p.y, mLocalPosition.z); }
            set { mAnchoredPosition = new Vector2(value.x, value.y) - AnchorReference(); mLocalPosition.z = value.z; }
        }

        public Rect rect
        {
            get
            {
                Vector2 s = RectSize();
                return new Rect(-mPivot.x * s.x, -mPivot.y * s.y, s.x, s.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 min, psize;
            ParentRect(out min, out psize);
            int i = (int)axis;
            Vector2 sd = mSizeDelta;
            sd[i] = size - psize[i] * (mAnchorMax[i] - mAnchorMin[i]);
            mSizeDelta = sd;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            // The array is not checked here, so a null array or one with fewer than four elements
            // throws; Unity logs an error and returns instead.
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        internal void CopyRectFrom(RectTransform o)
        {
            mAnchorMin = o.mAnchorMin; mAnchorMax = o.mAnchorMax; mAnchoredPosition = o.mAnchoredPosition;
            mSizeDelta = o.mSizeDelta; mPivot = o.mPivot;
        }
    }
}
