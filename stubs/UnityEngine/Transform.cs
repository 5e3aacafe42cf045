// Stand-in for Unity's engine (UnityEngine): Transform without rotation. World position is
// parent.position + parent.lossyScale * localPosition (component-wise).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [System.NonSerialized] internal Transform parentTransform;
        [System.NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [System.NonSerialized] internal Vector3 localPositionValue;
        [System.NonSerialized] internal Vector3 localScaleValue = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                if (ReferenceEquals(value, parentTransform)) return;
                for (Transform t = value; t != null; t = t.parentTransform)
                    if (t == this) throw new System.InvalidOperationException("A Transform cannot be its own ancestor.");
                Vector3 world = position, worldScale = lossyScale;
                Attach(value);
                localScaleValue = parentTransform == null ? worldScale : Div(worldScale, parentTransform.lossyScale);
                position = world;
                Engine.Sync(gameObject);
            }
        }

        // Re-links without touching local values or lifecycle.
        internal void Attach(Transform newParent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.RemoveRoot(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else if (!gameObject.template) Engine.AddRoot(gameObject);
        }

        internal void Detach()
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.RemoveRoot(gameObject);
            parentTransform = null;
        }

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }

        public Vector3 lossyScale =>
            parentTransform == null ? localScaleValue : Mul(parentTransform.lossyScale, localScaleValue);

        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue);
            set => localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + Mul(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Div(p - position, lossyScale);

        /// <summary>
        /// Loops over a snapshot of the children, so a child that is reparented during the loop is
        /// still visited. Unity's enumerator reads the live child list by index and can skip
        /// children that move.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.FindDirect(part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string name) => Find(name);

        internal Transform FindDirect(string name)
        {
            foreach (Transform c in children)
                if (c.gameObject.name == name) return c;
            return null;
        }

        internal static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        internal static Vector3 Div(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }
}
