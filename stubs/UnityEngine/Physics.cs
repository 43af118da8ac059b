// Stand-in for Unity's physics: colliders and rigidbodies keep their settings; Physics.Raycast hits the BoxColliders present.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's enum also has Discrete, Continuous and ContinuousSpeculative; this stub keeps only
    /// ContinuousDynamic, with Unity's value 2.
    /// </summary>
    public enum CollisionDetectionMode
    {
        ContinuousDynamic = 2
    }

    public class Collider : Component
    {
        [SerializeField] internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        // World-space axis-aligned box around the collider (a point for a collider other than a box).
        public Bounds bounds
        {
            get
            {
                BoxCollider box = this as BoxCollider;
                Vector3 c = box == null ? Vector3.zero : box.m_center;
                Vector3 s = box == null ? Vector3.zero : box.m_size;
                Transform t = transform;
                Vector3 e = s * 0.5f;
                Bounds b = new Bounds(t.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    b.Encapsulate(t.TransformPoint(c + corner));
                }
                return b;
            }
        }
    }

    public class BoxCollider : Collider
    {
        internal static readonly List<BoxCollider> s_all = new List<BoxCollider>();

        [SerializeField] internal Vector3 m_center = Vector3.zero;
        [SerializeField] internal Vector3 m_size = Vector3.one;

        public BoxCollider()
        {
            lock (s_all)
            {
                s_all.RemoveAll(b => b.m_destroyed);
                s_all.Add(this);
            }
        }

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        public Vector3 size
        {
            get { return m_size; }
            set { m_size = value; }
        }
    }

    /// <summary>
    /// Unity's CharacterController has Move, SimpleMove and isGrounded; this stub adds no members,
    /// and Physics.Raycast never hits it because only BoxCollider.s_all is searched.
    /// </summary>
    public class CharacterController : Collider
    {
    }

    public class Rigidbody : Component
    {
        // Nothing moves by physics: the settings are only kept.
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
    }

    /// <summary>
    /// Unity's RaycastHit also gives normal, distance and collider; this stub fills only the point
    /// and the hit collider's transform.
    /// </summary>
    public struct RaycastHit
    {
        internal Vector3 m_point;
        internal Collider m_collider;

        public Vector3 point
        {
            get { return m_point; }
        }

        public Transform transform
        {
            get { return m_collider == null ? null : m_collider.transform; }
        }
    }

    public class Physics
    {
        // Nearest hit among the enabled BoxColliders on active scene objects whose layer is in layerMask
        // (as in Unity, a box that holds the origin is not hit).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f)
            {
                return false;
            }
            bool hit = false;
            float best = maxDistance;
            BoxCollider[] boxes;
            lock (BoxCollider.s_all)
            {
                boxes = BoxCollider.s_all.ToArray();
            }
            foreach (BoxCollider box in boxes)
            {
                GameObject go = box.m_gameObject;
                if (box.m_destroyed || !box.m_enabled || go == null || (layerMask & (1 << go.m_layer)) == 0 || !go.m_inScene || !go.activeInHierarchy)
                {
                    continue;
                }
                // In the box's local space the ray keeps its parameter t (an affine map).
                Transform t = box.transform;
                Vector3 o = t.InverseTransformPoint(origin);
                Vector3 d = t.InverseTransformVector(dir);
                Vector3 min = box.m_center - box.m_size * 0.5f;
                Vector3 max = box.m_center + box.m_size * 0.5f;
                if (Slab(o.x, d.x, min.x, max.x, out float n0, out float f0)
                    && Slab(o.y, d.y, min.y, max.y, out float n1, out float f1)
                    && Slab(o.z, d.z, min.z, max.z, out float n2, out float f2))
                {
                    float near = Math.Max(n0, Math.Max(n1, n2));
                    float far = Math.Min(f0, Math.Min(f1, f2));
                    if (near <= far && near >= 0f && near <= best)
                    {
                        best = near;
                        hit = true;
                        hitInfo.m_point = origin + dir * near;
                        hitInfo.m_collider = box;
                    }
                }
            }
            return hit;
        }

        private static bool Slab(float o, float d, float min, float max, out float near, out float far)
        {
            if (Math.Abs(d) < 1e-9f)
            {
                near = float.NegativeInfinity;
                far = float.PositiveInfinity;
                return o >= min && o <= max;
            }
            float t0 = (min - o) / d;
            float t1 = (max - o) / d;
            near = Math.Min(t0, t1);
            far = Math.Max(t0, t1);
            return true;
        }
    }
}
