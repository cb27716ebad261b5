// Stand-in for Unity's Transform and RectTransform: hierarchy and plain 2D layout, only the members the game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        // Keeps the local values (no world-position correction); children stay in the order added.
        public void SetParent(Transform newParent)
        {
            if (ReferenceEquals(newParent, parentTransform))
            {
                return;
            }
            bool wasActive = gameObject.activeInHierarchy;
            if ((object)parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if ((object)newParent != null)
            {
                newParent.children.Add(this);
            }
            Host.HierarchyChanged(gameObject, wasActive);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Vector3 localPosition { get; set; }

        // The own and all parents' local positions added up.
        public Vector3 position
        {
            get
            {
                Vector3 p = localPosition;
                // Unlike Unity, which also applies each parent's rotation and scale, this stub
                // only adds the local offsets.
                for (Transform t = parentTransform; (object)t != null; t = t.parentTransform)
                {
                    p += t.localPosition;
                }
                return p;
            }
            set
            {
                localPosition = (object)parentTransform == null ? value : value - parentTransform.position;
            }
        }

        public Vector3 localScale { get; set; } = Vector3.one;
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            // Returns localPosition whatever the anchors, where Unity measures anchoredPosition
            // from the anchor reference point.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        // Centred on 0, size = sizeDelta.
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
    }
}
