// Stand-in for the Unity engine (not Unity): bodies, box colliders and rays. Moving bodies and sending
// contacts (OnTriggerEnter, OnCollisionEnter) is the host's part in example/.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 centerOfMass;
        public bool freezeRotation;
    }

    /// <summary>A box of the given size around its centre, turned with its object.</summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size;
    }

    public class WheelCollider : Collider
    {
        public float radius;
        public float suspensionDistance;
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform => collider.transform;
    }

    public static class LayerMask
    {
        /// <summary>The layer names the host sets.</summary>
        public static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

        public static int NameToLayer(string layerName) => layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }

    public static class Physics
    {
        /// <summary>The nearest collider box of the loaded scene that the ray enters within the distance; a box holding the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            foreach (Collider box in Engine.Active().SelectMany(g => g.components.OfType<Collider>()))
            {
                Quaternion toLocal = Quaternion.Inverse(box.transform.rotation);
                float enter = Enter(toLocal * (origin - box.transform.TransformPoint(box.center)), toLocal * dir, box.size / 2);
                if (enter > 0 && enter <= maxDistance && (hitInfo.collider == null || enter < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = box, point = origin + dir * enter, distance = enter };
            }
            return hitInfo.collider != null;
        }

        // Where a ray from o along d enters the box of half extents h around zero, or -1.
        static float Enter(Vector3 o, Vector3 d, Vector3 h)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (Math.Abs(o[i]) > h[i])
                        return -1;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near > 0 ? near : -1;
        }
    }
}
