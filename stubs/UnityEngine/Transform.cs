// Stand-in for Unity's Transform and RectTransform (hierarchy, x/y positions without rotation or scale math).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            bool was = gameObject.activeInHierarchy;
            var world = position;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
            if (was != gameObject.activeInHierarchy) Engine.Propagate(gameObject, !was);
        }

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform root => _parent == null ? this : _parent.root;
        public Transform Find(string path) => StandIn.Walk(this, path)?.transform;
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Unity computes rect from anchors, pivot and sizeDelta and offers no setter; in this stub
        /// it is a stored value that anchorMin and anchorMax do not affect.
        /// </summary>
        public Rect rect { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
    }
}
