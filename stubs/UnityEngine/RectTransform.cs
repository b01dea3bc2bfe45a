// Stand-in for the engine's UnityEngine.RectTransform: a transform laid out as a rectangle inside its
// parent's rectangle. The anchored position and size are kept; the local position follows from them.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The engine's RectTransform also has SetSizeWithCurrentAnchors, SetInsetAndSizeFromParentEdge
    /// and ForceUpdateRectTransforms; this stub has none of them.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 _pivot = new Vector2(0.5f, 0.5f);
        Vector2 _anchoredPosition = Vector2.zero;
        Vector2 _sizeDelta = new Vector2(100f, 100f);
        float _z;

        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 anchoredPosition { get => _anchoredPosition; set => _anchoredPosition = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(_anchoredPosition.x, _anchoredPosition.y, _z);
            set { _anchoredPosition = value; _z = value.z; }
        }

        public Vector2 offsetMin
        {
            get => _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
            set
            {
                var d = value - offsetMin;
                _sizeDelta -= d;
                _anchoredPosition += Vector2.Scale(d, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => _anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set
            {
                var d = value - offsetMax;
                _sizeDelta += d;
                _anchoredPosition += Vector2.Scale(d, _pivot);
            }
        }

        public Rect rect
        {
            get
            {
                var size = Vector2.Scale(ParentRect.size, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        Rect ParentRect => parentT is RectTransform p ? p.rect : default(Rect);

        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                var anchor = _anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot);
                return pr.min + Vector2.Scale(pr.size, anchor);
            }
        }

        internal override Vector3 LocalPosition
        {
            get { var p = AnchorReference + _anchoredPosition; return new Vector3(p.x, p.y, _z); }
            set { _anchoredPosition = (Vector2)value - AnchorReference; _z = value.z; }
        }

        /// <summary>
        /// An array that is null or shorter than four throws here, while the engine logs an error
        /// and returns with the array left unfilled.
        /// </summary>
        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin);
            corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax);
            corners[3] = new Vector3(r.xMax, r.yMin);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }

        internal void CopyLayoutFrom(RectTransform o)
        {
            _anchorMin = o._anchorMin; _anchorMax = o._anchorMax; _pivot = o._pivot;
            _anchoredPosition = o._anchoredPosition; _sizeDelta = o._sizeDelta; _z = o._z;
        }
    }
}
