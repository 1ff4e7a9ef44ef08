// Stand-in for the Unity engine: transforms, UI rect transforms and their bounds helper.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal Transform() { }

        public virtual Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRot, localScl);
                return parentT == null ? local : parentT.localToWorldMatrix * local;
            }
        }
        internal Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
            set { localPosition = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRot : parentT.rotation * localRot; }
            set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        /// <summary>
        /// Scales are multiplied axis by axis up the parents, ignoring rotation, whereas Unity
        /// derives lossyScale from the whole world matrix, so the two differ under a rotated parent
        /// with uneven scale.
        /// </summary>
        internal Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); } }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            // Nothing stops a transform from becoming a child of itself or of one of its own
            // descendants here, a change that Unity refuses.
            Siblings().Remove(this);
            parentT = p;
            Siblings().Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive)
            {
                if (nowActive) Life.Activate(gameObject); else Life.Deactivate(gameObject);
            }
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        internal List<Transform> Siblings() { return parentT == null ? Host.roots : parentT.children; }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public int GetSiblingIndex() { return Siblings().IndexOf(this); }

        void SetSiblingIndex(int index)
        {
            List<Transform> list = Siblings();
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(Siblings().Count); }

        // foreach over a transform walks its children.
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        // Puts a transform of another kind (a RectTransform) in this one's place, as the engine
        // does when a RectTransform is added to an object.
        internal void ReplaceWith(Transform t)
        {
            GameObject owner = go;
            t.go = owner;
            owner.components[0] = t;
            List<Transform> sibs = Siblings();
            sibs[sibs.IndexOf(this)] = t;
            t.parentT = parentT;
            t.localRot = localRot;
            t.localScl = localScl;
            t.localPosition = localPos;
            foreach (Transform c in children)
            {
                c.parentT = t;
                t.children.Add(c);
            }
            t.awoken = awoken;
            t.onEnabled = onEnabled;
            destroyed = true;
        }

        internal void CopyFrom(Transform t)
        {
            localRot = t.localRot;
            localScl = t.localScl;
            localPos = t.localPos;
            if (this is RectTransform me && t is RectTransform rt) me.CopyRect(rt);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f);
        Vector2 anchoredPos, size = new Vector2(100f, 100f);

        public Vector2 anchorMin { get { return aMin; } set { aMin = value; } }
        public Vector2 anchorMax { get { return aMax; } set { aMax = value; } }
        public Vector2 pivot { get { return piv; } set { piv = value; } }
        public Vector2 sizeDelta { get { return size; } set { size = value; } }
        public Vector2 anchoredPosition { get { return anchoredPos; } set { anchoredPos = value; } }

        internal void CopyRect(RectTransform o)
        {
            aMin = o.aMin; aMax = o.aMax; piv = o.piv; anchoredPos = o.anchoredPos; size = o.size;
        }

        // The parent's rect in the parent's space; a parent that is no RectTransform counts as a point.
        Rect ParentRect() { return parentT is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); }

        // Corners of the anchor box in the parent's space.
        void AnchorBox(out Vector2 lo, out Vector2 hi)
        {
            Rect pr = ParentRect();
            lo = new Vector2(pr.x + aMin.x * pr.width, pr.y + aMin.y * pr.height);
            hi = new Vector2(pr.x + aMax.x * pr.width, pr.y + aMax.y * pr.height);
        }

        Vector2 AnchorPoint()
        {
            AnchorBox(out Vector2 lo, out Vector2 hi);
            return new Vector2(lo.x + (hi.x - lo.x) * piv.x, lo.y + (hi.y - lo.y) * piv.y);
        }

        public Rect rect
        {
            get
            {
                AnchorBox(out Vector2 lo, out Vector2 hi);
                float w = hi.x - lo.x + size.x, h = hi.y - lo.y + size.y;
                return new Rect(-piv.x * w, -piv.y * h, w, h);
            }
        }

        // The pivot sits at the anchor point plus anchoredPosition.
        public override Vector3 localPosition
        {
            get
            {
                Vector2 a = AnchorPoint();
                return new Vector3(a.x + anchoredPos.x, a.y + anchoredPos.y, localPos.z);
            }
            set
            {
                Vector2 a = AnchorPoint();
                anchoredPos = new Vector2(value.x - a.x, value.y - a.y);
                localPos = new Vector3(0f, 0f, value.z);
            }
        }

        public Vector2 offsetMin
        {
            get { return new Vector2(anchoredPos.x - size.x * piv.x, anchoredPos.y - size.y * piv.y); }
            set
            {
                Vector2 d = value - offsetMin;
                size -= d;
                anchoredPos += new Vector2(d.x * (1f - piv.x), d.y * (1f - piv.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(anchoredPos.x + size.x * (1f - piv.x), anchoredPos.y + size.y * (1f - piv.y)); }
            set
            {
                Vector2 d = value - offsetMax;
                size += d;
                anchoredPos += new Vector2(d.x * piv.x, d.y * piv.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect pr = ParentRect();
            if (axis == Axis.Horizontal) this.size.x = size - pr.width * (aMax.x - aMin.x);
            else this.size.y = size - pr.height * (aMax.y - aMin.y);
        }

        // Anchors the rect to one edge of the parent, inset from it, with the given size.
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool vertical = edge == Edge.Top || edge == Edge.Bottom;
            bool far = edge == Edge.Top || edge == Edge.Right;
            float anchor = far ? 1f : 0f;
            if (vertical)
            {
                aMin.y = anchor; aMax.y = anchor; this.size.y = size;
                anchoredPos.y = far ? -inset - size * (1f - piv.y) : inset + size * piv.y;
            }
            else
            {
                aMin.x = anchor; aMax.x = anchor; this.size.x = size;
                anchoredPos.x = far ? -inset - size * (1f - piv.x) : inset + size * piv.x;
            }
        }
    }

    public static class RectTransformUtility
    {
        // Box around the rects of child and its active descendants, in root's space.
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            RectTransform[] rects = child.GetComponentsInChildren<RectTransform>();
            if (rects.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            Matrix4x4 toRoot = root.worldToLocalMatrix;
            bool first = true;
            Bounds b = new Bounds();
            foreach (RectTransform rt in rects)
            {
                Rect r = rt.rect;
                Matrix4x4 m = toRoot * rt.localToWorldMatrix;
                foreach (Vector2 c in new[] { r.min, new Vector2(r.xMin, r.yMax), r.max, new Vector2(r.xMax, r.yMin) })
                {
                    Vector3 p = m.MultiplyPoint3x4(c);
                    if (first) b = new Bounds(p, Vector3.zero); else b.Encapsulate(p);
                    first = false;
                }
            }
            return b;
        }
    }
}
