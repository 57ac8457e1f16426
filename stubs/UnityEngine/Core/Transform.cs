// Stand-in for UnityEngine.Transform (Unity engine hierarchy and local/world position, rotation, scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        internal Vector3 mLocalPosition;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;

        protected Transform() { }

        #region local and world values
        public virtual Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = Quaternion.Normalize(value); } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
        public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { mLocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return mParent != null ? mParent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = mParent != null ? mParent.InverseTransformPoint(value) : value; }
        }
        public Quaternion rotation
        {
            get { return mParent != null ? mParent.rotation * mLocalRotation : mLocalRotation; }
            set { localRotation = mParent != null ? Quaternion.Inverse(mParent.rotation) * value : value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return mParent != null ? Vector3.Scale(mParent.lossyScale, mLocalScale) : mLocalScale; }
        }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + mLocalRotation * Vector3.Scale(mLocalScale, p);
            return mParent != null ? mParent.TransformPoint(v) : v;
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = mParent != null ? mParent.InverseTransformPoint(p) : p;
            return Div(Quaternion.Inverse(mLocalRotation) * (v - localPosition), mLocalScale);
        }
        public Vector3 TransformVector(Vector3 v)
        {
            Vector3 r = mLocalRotation * Vector3.Scale(mLocalScale, v);
            return mParent != null ? mParent.TransformVector(r) : r;
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        static Vector3 Div(Vector3 a, Vector3 s)
        {
            return new Vector3(s.x != 0f ? a.x / s.x : 0f, s.y != 0f ? a.y / s.y : 0f, s.z != 0f ? a.z / s.z : 0f);
        }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = mLocalRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
        public void Rotate(Vector3 axis, float angle) { localRotation = mLocalRotation * Quaternion.AngleAxis(angle, axis); }
        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
        }
        #endregion

        #region hierarchy
        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
        public int childCount { get { return mChildren.Count; } }
        public Transform GetChild(int index) { return mChildren[index]; }
        /// <summary>
        /// Enumerates a copy of the child list, so children moved or removed during a foreach do
        /// not change the iteration, while Unity's enumerator walks the live list by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.mParent) if (t == p) return true; return false; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays) { Engine.SetParent(this, p, worldPositionStays); }

        internal List<Transform> SiblingList() { return mParent != null ? mParent.mChildren : Engine.RootList(mGameObject); }
        public int GetSiblingIndex() { List<Transform> l = SiblingList(); return l == null ? 0 : l.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            List<Transform> l = SiblingList();
            if (l == null) return;
            Engine.RemoveRef(l, this);
            l.Insert(Math.Clamp(index, 0, l.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.mChildren) if (c.mGameObject.name == part && !c.mDestroyed) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        #endregion
    }
}
