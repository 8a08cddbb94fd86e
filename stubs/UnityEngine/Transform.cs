// Stand-in for the Unity engine: Transform, a real position/rotation/scale hierarchy. World values are
// worked out through the parents on every read, so they always follow the parents' changes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Vector3 localPositionValue = Vector3.zero;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;
        private Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Transform parent
        {
            get => parentValue;
        }

        public int childCount => children.Count;

        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set => localRotationValue = value;
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set => localScaleValue = value;
        }

        public Vector3 position
        {
            get => parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue);
            set => localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue;
            set => localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        // Like Unity's, only exact without skew: rotated parents with uneven scale make it approximate.
        public Vector3 lossyScale => parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue);

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue);
                return parentValue == null ? local : parentValue.localToWorldMatrix * local;
            }
        }

        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localRotationValue * Vector3.Scale(localScaleValue, point) + localPositionValue;
            return parentValue == null ? inParent : parentValue.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentValue == null ? point : parentValue.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue), localScaleValue);
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            Vector3 inParent = parentValue == null ? vector : parentValue.InverseTransformVector(vector);
            return Divide(Quaternion.Inverse(localRotationValue) * inParent, localScaleValue);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            // Unity leaves the rotation alone when there is no direction to look in.
            Vector3 forward = worldPosition - position;
            if (forward != Vector3.zero) rotation = Quaternion.LookRotation(forward, worldUp);
        }

        // In local space, as Unity's default Space.Self.
        public void Rotate(Vector3 eulers)
        {
            localRotationValue = localRotationValue * Quaternion.Euler(eulers);
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (parent == parentValue) return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            SetParentRaw(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScaleValue = parent == null ? worldScale : Divide(worldScale, parent.lossyScale);
            }
            // Moving under an inactive parent (or out from under one) changes activeInHierarchy.
            GameObject.Refresh(gameObject);
        }

        public Transform GetChild(int index) => children[index];

        // Children whatever their active state; "a/b" goes down through a child named a.
        public Transform Find(string n) => FindPath(this, n.Split('/'), 0);

        private static Transform FindPath(Transform from, string[] path, int depth)
        {
            if (depth == path.Length) return from;
            foreach (Transform child in from.children)
            {
                if (child.gameObject.name != path[depth]) continue;
                Transform found = FindPath(child, path, depth + 1);
                if (found != null) return found;
            }
            return null;
        }

        public int GetSiblingIndex() => Siblings.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(Math.Clamp(index, 0, siblings.Count), this);
        }

        // A snapshot, so a loop over the children may move or destroy them.
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // The parent's children, the scene's roots, or (for a prefab template's root) only itself.
        internal List<Transform> Siblings => parentValue != null ? parentValue.children
            : gameObject.inScene ? GameObject.roots : new List<Transform> { this };

        // Moves the transform without keeping its world place and without sending messages.
        internal void SetParentRaw(Transform parent)
        {
            Siblings.Remove(this);
            parentValue = parent;
            Siblings.Add(this);
        }

        internal virtual void CopyLocalFrom(Transform original)
        {
            localPositionValue = original.localPositionValue;
            localRotationValue = original.localRotationValue;
            localScaleValue = original.localScaleValue;
        }

        private static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }
}
