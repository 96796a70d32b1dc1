// Stand-in for UnityEngine.Transform: parent and ordered children, local position, rotation (Euler angles)
// and scale, and the conversions between local and world space.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [System.NonSerialized]
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return parentTransform; }
            // Keeps only the world position; Unity's setter also keeps the world rotation and
            // scale.
            set
            {
                Vector3 world = position;
                SetParent(value);
                position = world;
            }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(localEulerAngles); }
        }

        /// <summary>
        /// Keeps the local values, so the world position can move; Unity's one-argument SetParent
        /// keeps the world pose instead.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            bool wasActive = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            bool nowActive = gameObject.activeInHierarchy;
            if (!wasActive && nowActive) Player.Activated(gameObject);
            else if (wasActive && !nowActive) Player.Deactivated(gameObject);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform FindChild(string childName)
        {
            Transform t = this;
            foreach (string part in childName.Split('/'))
            {
                t = t.children.Find(child => child.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            List<Transform> siblings = parentTransform.children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        /// <summary>
        /// Adds to the Euler angles; Unity turns about the local axes, which gives the same result
        /// only for a turn about z alone.
        /// </summary>
        public void Rotate(Vector3 eulers)
        {
            localEulerAngles += eulers;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Divide(unrotated.x, localScale.x), Divide(unrotated.y, localScale.y), Divide(unrotated.z, localScale.z));
        }

        internal Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        static float Divide(float value, float scale)
        {
            return scale == 0f ? 0f : value / scale;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }
}
