// Stand-in for LINQ to GameObject (namespace Unity.Linq): walking the hierarchy (Parent, Child,
// Children, Ancestors, Descendants), cloning into it (Add, AddFirst, AddBeforeSelf,
// AddAfterSelf), moving within it (MoveToLast, MoveToBeforeSelf, MoveToAfterSelf) and Destroy.
// TransformCloneType and TransformMoveType are the game's own (src/Unity/Linq, compiled after this
// library), so the methods take them as a type parameter and read the member's name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Linq
{
    public static class GameObjectExtensions
    {
        // Walking

        public static GameObject Parent(this GameObject origin)
        {
            var parent = origin.transform.parent;
            return parent == null ? null : parent.gameObject;
        }

        public static GameObject Child(this GameObject origin, string name)
        {
            var child = origin.transform.Find(name);
            return child == null ? null : child.gameObject;
        }

        public static IEnumerable<GameObject> Children(this GameObject origin)
        {
            var t = origin.transform;
            var children = new GameObject[t.childCount];
            for (var i = 0; i < children.Length; i++) children[i] = t.GetChild(i).gameObject;
            return children;
        }

        public static IEnumerable<GameObject> Children(this Transform origin) => origin.gameObject.Children();

        public static IEnumerable<GameObject> Ancestors(this GameObject origin)
        {
            for (var t = origin.transform.parent; t != null; t = t.parent) yield return t.gameObject;
        }

        // Depth first, each object before its children.
        public static IEnumerable<GameObject> Descendants(this GameObject origin)
        {
            foreach (var child in origin.Children())
            {
                yield return child;
                foreach (var grandChild in child.Descendants()) yield return grandChild;
            }
        }

        // Those of the objects that carry a T, as that component.
        public static IEnumerable<T> OfComponent<T>(this IEnumerable<GameObject> source) where T : Component
        {
            foreach (var go in source)
            {
                if (go == null) continue;
                var component = go.GetComponent<T>();
                if (component != null) yield return component;
            }
        }

        // Cloning: each clones the original, puts the clone in place and returns it. Without a
        // clone type the clone keeps the original's local position, rotation and scale.

        public static GameObject Add(this GameObject parent, GameObject childOriginal)
            => Clone(childOriginal, parent.transform, int.MaxValue, Placement.KeepOriginal, null, null);

        public static GameObject Add<TCloneType>(this GameObject parent, GameObject childOriginal, TCloneType cloneType, bool? active = null, string specifiedName = null) where TCloneType : struct, Enum
            => Clone(childOriginal, parent.transform, int.MaxValue, PlacementOf(cloneType), active, specifiedName);

        public static GameObject AddFirst(this GameObject parent, GameObject childOriginal)
            => Clone(childOriginal, parent.transform, 0, Placement.KeepOriginal, null, null);

        public static GameObject AddFirst<TCloneType>(this GameObject parent, GameObject childOriginal, TCloneType cloneType, bool? active = null, string specifiedName = null) where TCloneType : struct, Enum
            => Clone(childOriginal, parent.transform, 0, PlacementOf(cloneType), active, specifiedName);

        public static GameObject AddBeforeSelf(this GameObject self, GameObject childOriginal)
            => Clone(childOriginal, self.transform.parent, self.transform.GetSiblingIndex(), Placement.KeepOriginal, null, null);

        public static GameObject AddBeforeSelf<TCloneType>(this GameObject self, GameObject childOriginal, TCloneType cloneType, bool? active = null, string specifiedName = null) where TCloneType : struct, Enum
            => Clone(childOriginal, self.transform.parent, self.transform.GetSiblingIndex(), PlacementOf(cloneType), active, specifiedName);

        public static GameObject AddAfterSelf(this GameObject self, GameObject childOriginal)
            => Clone(childOriginal, self.transform.parent, self.transform.GetSiblingIndex() + 1, Placement.KeepOriginal, null, null);

        public static GameObject AddAfterSelf<TCloneType>(this GameObject self, GameObject childOriginal, TCloneType cloneType, bool? active = null, string specifiedName = null) where TCloneType : struct, Enum
            => Clone(childOriginal, self.transform.parent, self.transform.GetSiblingIndex() + 1, PlacementOf(cloneType), active, specifiedName);

        // The members of the game's TransformCloneType and TransformMoveType, by name.
        enum Placement { KeepOriginal, FollowParent, Origin, DoNothing }

        static Placement PlacementOf<T>(T type) where T : struct, Enum => Enum.Parse<Placement>(type.ToString());

        static GameObject Clone(GameObject original, Transform parent, int siblingIndex, Placement placement, bool? active, string specifiedName)
        {
            var clone = UnityEngine.Object.Instantiate(original);
            var t = clone.transform;
            var source = original.transform;
            t.SetParent(parent, placement == Placement.DoNothing && !(t is RectTransform));
            t.SetSiblingIndex(siblingIndex);
            if (placement == Placement.KeepOriginal) Place(t, source.localPosition, source.localRotation, source.localScale);
            else Place(t, parent, placement);
            if (active.HasValue) clone.SetActive(active.Value);
            if (specifiedName != null) clone.name = specifiedName;
            return clone;
        }

        // Moving: each moves an existing object into place; without a move type the object keeps
        // its world placement (a RectTransform its local one).

        public static GameObject MoveToLast(this GameObject parent, GameObject child)
            => Move(child, parent.transform, () => int.MaxValue, Placement.DoNothing);

        public static GameObject MoveToBeforeSelf(this GameObject self, GameObject child)
            => Move(child, self.transform.parent, () => Beside(self, child, 0), Placement.DoNothing);

        public static GameObject MoveToAfterSelf(this GameObject self, GameObject child)
            => Move(child, self.transform.parent, () => Beside(self, child, 1), Placement.DoNothing);

        // The index that puts child just before (offset 0) or after (offset 1) self once child
        // has been taken out of the list.
        static int Beside(GameObject self, GameObject child, int offset)
        {
            var selfIndex = self.transform.GetSiblingIndex();
            var childIndex = child.transform.GetSiblingIndex();
            return (childIndex < selfIndex ? selfIndex - 1 : selfIndex) + offset;
        }

        static GameObject Move(GameObject child, Transform parent, Func<int> siblingIndex, Placement placement)
        {
            var t = child.transform;
            t.SetParent(parent, !(t is RectTransform));
            t.SetSiblingIndex(siblingIndex());
            Place(t, parent, placement);
            return child;
        }

        static void Place(Transform t, Transform parent, Placement placement)
        {
            if (placement == Placement.FollowParent && parent != null) Place(t, parent.localPosition, parent.localRotation, parent.localScale);
            else if (placement == Placement.Origin) Place(t, Vector3.zero, Quaternion.identity, Vector3.one);
        }

        static void Place(Transform t, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
        {
            t.localPosition = localPosition;
            t.localRotation = localRotation;
            t.localScale = localScale;
        }

        // Destroying (at the end of the frame, or at once); detachParent takes it out of its parent now.

        public static void Destroy(this GameObject self, bool useDestroyImmediate = false, bool detachParent = false)
        {
            if (self == null) return;
            if (detachParent) self.transform.SetParent(null);
            if (useDestroyImmediate) UnityEngine.Object.DestroyImmediate(self);
            else UnityEngine.Object.Destroy(self);
        }

        public static void Destroy(this IEnumerable<GameObject> source, bool useDestroyImmediate = false, bool detachParent = false)
        {
            foreach (var go in new List<GameObject>(source)) go.Destroy(useDestroyImmediate, detachParent);
        }
    }
}
