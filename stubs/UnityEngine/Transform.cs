// Stand-in for the engine's Transform and RectTransform: a hierarchy with local values; a world value is the parent's plus the local one (no rotation or scale applied).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        private Vector3 local;
        private Vector3 scale = Vector3.one;
        private Vector3 localEuler;

        public Transform parent => parentTransform;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 localPosition
        {
            get { return local; }
            set { local = value; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? local : parentTransform.position + local; }
            set { local = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        /// <summary>
        /// Angles come back exactly as set, so -90 stays -90, whereas Unity reads them back wrapped
        /// into 0 to 360, giving 270.
        /// </summary>
        public Vector3 localEulerAngles
        {
            get { return localEuler; }
            set { localEuler = value; }
        }

        public Vector3 eulerAngles
        {
            get { return parentTransform == null ? localEuler : parentTransform.eulerAngles + localEuler; }
            set { localEuler = parentTransform == null ? value : value - parentTransform.eulerAngles; }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(eulerAngles); }
            set { eulerAngles = value.eulerAngles; }
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        // Moving under a parent can switch the object on or off in the hierarchy, which runs OnEnable/OnDisable.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            SetParentSilently(parent, worldPositionStays);
            bool now = go.activeInHierarchy;
            if (!was && now)
            {
                Engine.Activate(go);
            }
            else if (was && !now)
            {
                Engine.Deactivate(go);
            }
        }

        internal void SetParentSilently(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            Vector3 worldEuler = eulerAngles;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                eulerAngles = worldEuler;
            }
        }

        /// <summary>
        /// The loop runs over a copy of the child list, so children added or removed during the
        /// loop do not change what it visits; Unity's enumerator reads the live list by index.
        /// </summary>
        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        internal virtual void CopyLocalFrom(Transform other)
        {
            local = other.local;
            scale = other.scale;
            localEuler = other.localEuler;
        }

        // Adding a RectTransform replaces the plain Transform in place, keeping its place in the hierarchy.
        internal RectTransform ReplaceWithRect()
        {
            if (this is RectTransform rect)
            {
                return rect;
            }
            GameObject go = gameObject;
            RectTransform replacement = new RectTransform();
            replacement.CopyLocalFrom(this);
            replacement.Attach(go);
            go.components.RemoveAt(go.components.Count - 1);
            go.components[0] = replacement;
            replacement.parentTransform = parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = replacement;
            }
            replacement.children = children;
            foreach (Transform child in children)
            {
                child.parentTransform = replacement;
            }
            destroyed = true;
            return replacement;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// These are plain fields here, so setting them leaves sizeDelta and the position
        /// unchanged; in Unity they are derived from sizeDelta and anchoredPosition and write
        /// through to both.
        /// </summary>
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        // Without a layout pass the anchored position is simply the local position in the plane.
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        // The pivot is always the centre here, as nothing moves it.
        public Rect rect => new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y);

        internal override void CopyLocalFrom(Transform other)
        {
            base.CopyLocalFrom(other);
            if (other is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
                offsetMin = r.offsetMin;
                offsetMax = r.offsetMax;
            }
        }
    }
}
