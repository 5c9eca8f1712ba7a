// Stand-in for the Unity engine's Transform and RectTransform: the hierarchy, and the anchor,
// pivot and size arithmetic that UI layout code reads back (no rendering).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        /// <summary>
        /// World rotation is just localRotation here, and parents' rotations are never combined,
        /// unlike Unity, where rotation composes every rotation up the hierarchy.
        /// </summary>
        public Quaternion rotation { get => localRotation; set => localRotation = value; }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Transform root => parentTransform is null ? this : parentTransform.root;
        public int childCount => children.Count;

        public virtual Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Vector3 lossyScale => parentTransform is null
            ? localScale
            : Vector3.Scale(parentTransform.lossyScale, localScale);

        /// <summary>
        /// Only position and lossy scale are applied, with rotation left out; Unity's
        /// TransformPoint also rotates by the world rotation. InverseTransformPoint below likewise
        /// undoes only scale and position.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var d = p - position;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTransform)) return;
            bool wasActive = gameObject.activeInHierarchy;
            var world = position;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive) Engine.OnHierarchyActiveChanged(gameObject, isActive);
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// An object without a parent always reports 0 here, and SetSiblingIndex does nothing for
        /// it; in Unity, root objects have an order among the scene's roots that both calls read
        /// and change.
        /// </summary>
        public int GetSiblingIndex() => parentTransform?.children.IndexOf(this) ?? 0;

        public void SetSiblingIndex(int index)
        {
            if (parentTransform is null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.gameObject.name == part);
                if (current is null) return null;
            }
            return current;
        }

        public bool IsChildOf(Transform other)
        {
            for (var t = this; t != null; t = t.parentTransform)
                if (ReferenceEquals(t, other)) return true;
            return false;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal void MoveHierarchyTo(Transform target)
        {
            target.parentTransform = parentTransform;
            if (parentTransform != null)
            {
                var i = parentTransform.children.IndexOf(this);
                parentTransform.children[i] = target;
            }
            foreach (var child in children)
            {
                child.parentTransform = target;
                target.children.Add(child);
            }
            children.Clear();
            target.localPosition = localPosition;
            target.localScale = localScale;
        }

        internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return this;
            foreach (var child in children.ToList())
            foreach (var t in child.SelfAndDescendants(includeInactive))
                yield return t;
        }

        public new T GetComponentInChildren<T>(bool includeInactive = false) =>
            SelfAndDescendants(includeInactive).SelectMany(t => t.gameObject.components)
                .Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

        public new T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            SelfAndDescendants(includeInactive).SelectMany(t => t.gameObject.components)
                .Where(c => !c.destroyed).OfType<T>().ToArray();

        public new T GetComponentInParent<T>()
        {
            for (var t = this; t != null; t = t.parentTransform)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition { get; set; }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z);
            // The setter drops value.z, so localPosition.z is unchanged; in Unity it also sets the
            // z of the local position.
            set => anchoredPosition = new Vector2(value.x, value.y);
        }

        private Rect ParentRect
        {
            get
            {
                if (parentTransform is RectTransform p) return p.rect;
                return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
            }
        }

        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                var size = new Vector2(
                    (anchorMax.x - anchorMin.x) * pr.width + sizeDelta.x,
                    (anchorMax.y - anchorMin.y) * pr.height + sizeDelta.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var offset = value - (anchoredPosition - Vector2.Scale(sizeDelta, pivot));
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var offset = value - (anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot));
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        /// <summary>The pivot's place in the parent's local space.</summary>
        private Vector3 PivotInParent
        {
            get
            {
                var pr = ParentRect;
                var anchor = new Vector2(
                    Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x),
                    Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
                return new Vector3(pr.x + pr.width * anchor.x + anchoredPosition.x,
                    pr.y + pr.height * anchor.y + anchoredPosition.y, localPosition.z);
            }
        }

        public override Vector3 position
        {
            get => parentTransform is null ? PivotInParent : parentTransform.TransformPoint(PivotInParent);
            set
            {
                var local = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
                anchoredPosition += (Vector2)(local - PivotInParent);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var pr = ParentRect;
            var d = sizeDelta;
            if (axis == Axis.Horizontal) d.x = size - pr.width * (anchorMax.x - anchorMin.x);
            else d.y = size - pr.height * (anchorMax.y - anchorMin.y);
            sizeDelta = d;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool horizontal = edge == Edge.Left || edge == Edge.Right;
            bool fromMax = edge == Edge.Right || edge == Edge.Top;
            float anchor = fromMax ? 1 : 0;
            if (horizontal)
            {
                anchorMin = new Vector2(anchor, anchorMin.y);
                anchorMax = new Vector2(anchor, anchorMax.y);
                sizeDelta = new Vector2(size, sizeDelta.y);
                anchoredPosition = new Vector2(fromMax ? -inset - size * (1 - pivot.x) : inset + size * pivot.x, anchoredPosition.y);
            }
            else
            {
                anchorMin = new Vector2(anchorMin.x, anchor);
                anchorMax = new Vector2(anchorMax.x, anchor);
                sizeDelta = new Vector2(sizeDelta.x, size);
                anchoredPosition = new Vector2(anchoredPosition.x, fromMax ? -inset - size * (1 - pivot.y) : inset + size * pivot.y);
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            var corners = new[]
            {
                new Vector3(r.xMin, r.yMin), new Vector3(r.xMin, r.yMax),
                new Vector3(r.xMax, r.yMax), new Vector3(r.xMax, r.yMin)
            };
            // A null array or one shorter than four throws here; Unity logs an error and returns
            // instead.
            for (var i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(corners[i]);
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin);
        }

        /// <summary>
        /// Empty here, because rect and position are worked out from anchors on every read. In
        /// Unity, this call forces a pending recalculation of the rect transforms.
        /// </summary>
        public void ForceUpdateRectTransforms()
        {
        }
    }
}
