// Stand-in for Unity's Transform and RectTransform (positions and scales, no rotation) (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Local position and scale under a parent; world = parent.TransformPoint(local).</summary>
    public partial class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform mParent;
        [NonSerialized] internal readonly List<Transform> mChildren = new List<Transform>();
        Vector3 mLocalPosition;
        Vector3 mLocalScale = Vector3.one;

        internal Transform() { }

        internal void CopyLocalFrom(Transform o)
        {
            mLocalPosition = o.mLocalPosition;
            mLocalScale = o.mLocalScale;
        }

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Vector3 lossyScale => mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = mLocalPosition + Vector3.Scale(mLocalScale, p);
            return mParent == null ? local : mParent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (mParent != null)
            {
                p = mParent.InverseTransformPoint(p);
            }
            Vector3 v = p - mLocalPosition;
            return new Vector3(Div(v.x, mLocalScale.x), Div(v.y, mLocalScale.y), Div(v.z, mLocalScale.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == mParent)
            {
                return;
            }
            Vector3 pos = position;
            Vector3 scale = lossyScale;
            mParent?.mChildren.Remove(this);
            mParent = p;
            p?.mChildren.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.RefreshTree(gameObject);
        }

        public Transform root => mParent == null ? this : mParent.root;
        public int childCount => mChildren.Count;
        public Transform GetChild(int index) => mChildren[index];

        public void SetSiblingIndex(int index)
        {
            if (mParent == null)
            {
                return;
            }
            mParent.mChildren.Remove(this);
            mParent.mChildren.Insert(Math.Max(0, Math.Min(index, mParent.mChildren.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public IEnumerator GetEnumerator() => mChildren.ToArray().GetEnumerator();
    }

    /// <summary>
    /// A Transform with a size. Kept simple: anchoredPosition is localPosition x/y; the rect's size is
    /// sizeDelta plus the anchor span of the parent rect.
    /// </summary>
    public partial class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        Vector2 mAnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 mAnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 mPivot = new Vector2(0.5f, 0.5f);

        // Changing anchors or pivot keeps the anchored position, as in Unity.
        public Vector2 anchorMin { get { return mAnchorMin; } set { Vector2 a = anchoredPosition; mAnchorMin = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get { return mAnchorMax; } set { Vector2 a = anchoredPosition; mAnchorMax = value; anchoredPosition = a; } }
        public Vector2 pivot { get { return mPivot; } set { Vector2 a = anchoredPosition; mPivot = value; anchoredPosition = a; } }

        /// <summary>The anchor reference point in the parent's local space: anchoredPosition is measured from it.</summary>
        Vector2 AnchorOffset
        {
            get
            {
                if (!(mParent is RectTransform p))
                {
                    return Vector2.zero;
                }
                Rect pr = p.rect;
                return new Vector2(pr.xMin + pr.width * (mAnchorMin.x + (mAnchorMax.x - mAnchorMin.x) * mPivot.x),
                    pr.yMin + pr.height * (mAnchorMin.y + (mAnchorMax.y - mAnchorMin.y) * mPivot.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get { Vector2 o = AnchorOffset; return new Vector2(localPosition.x - o.x, localPosition.y - o.y); }
            set { Vector2 o = AnchorOffset; localPosition = new Vector3(value.x + o.x, value.y + o.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { Vector2 o = AnchorOffset; localPosition = new Vector3(value.x + o.x, value.y + o.y, value.z); }
        }

        Vector2 ParentSize => mParent is RectTransform p ? p.rect.size : Vector2.zero;

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x;
                float h = sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 s = sizeDelta;
            s[i] = size - ParentSize[i] * (anchorMax[i] - anchorMin[i]);
            sizeDelta = s;
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }
    }
}
