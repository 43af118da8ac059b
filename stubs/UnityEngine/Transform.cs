// Stand-in for Unity's Transform: parent/children, Find by path, and real local/world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = Quaternion.Normalize(value); }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = Quaternion.Normalize(m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
        }

        internal Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null)
                {
                    t = t.m_parent;
                }
                return t;
            }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = m_parent == null ? p : m_parent.InverseTransformPoint(p);
            return Vector3.InverseScale(Quaternion.Inverse(m_localRotation) * (inParent - m_localPosition), m_localScale);
        }

        // A direction with scale (a vector), from world to local space.
        internal Vector3 InverseTransformVector(Vector3 v)
        {
            Vector3 inParent = m_parent == null ? v : m_parent.InverseTransformVector(v);
            return Vector3.InverseScale(Quaternion.Inverse(m_localRotation) * inParent, m_localScale);
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(d, Vector3.up);
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = m_localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_parent))
            {
                return;
            }
            for (Transform t = parent; t != null; t = t.m_parent)
            {
                if (t == this)
                {
                    Debug.LogError("SetParent: " + name + " cannot be parented under its own child");
                    return;
                }
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            GameObject go = m_gameObject;
            bool wasActive = go.activeInHierarchy;

            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            else
            {
                Engine.s_roots.Remove(go);
            }
            m_parent = parent;
            if (parent != null)
            {
                parent.m_children.Add(this);
                if (parent.m_gameObject.m_inScene && !go.m_inScene)
                {
                    Lifecycle.MarkInScene(go);
                    wasActive = false;
                }
            }
            else if (go.m_inScene)
            {
                Engine.s_roots.Add(go);
            }

            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                m_localScale = parent == null ? scale : Vector3.InverseScale(scale, parent.lossyScale);
            }

            if (go.m_inScene && !go.m_destroyed && Engine.s_buildDepth == 0)
            {
                bool nowActive = go.activeInHierarchy;
                if (nowActive && !wasActive)
                {
                    Lifecycle.Activate(go);
                }
                else if (!nowActive && wasActive)
                {
                    Lifecycle.Deactivate(go);
                }
            }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here, where
            // Unity throws a UnityException.
            return m_children[index];
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = m_parent != null ? m_parent.m_children : null;
            // Unity also reorders root objects in the scene; for a transform without a parent this
            // stub returns without any change.
            if (siblings == null)
            {
                return;
            }
            siblings.Remove(this);
            if (index < 0)
            {
                index = 0;
            }
            siblings.Insert(index > siblings.Count ? siblings.Count : index, this);
        }

        // Path of child names separated by '/', active or not; null when a segment is missing.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string segment in name.Split('/'))
            {
                if (segment.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in t.m_children)
                {
                    if (child.name == segment)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }
    }
}
