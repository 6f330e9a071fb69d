// Stand-in for the Unity engine: colliders and ray casts (no physics solver), wheels and the
// character controller, which keep what they are given.
using System;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        internal virtual bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            distance = 0;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        int cachedVersion = -1;
        Matrix4x4 cachedToLocal;

        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>Slab test in the collider's own space; a ray that starts inside the box does not hit it.</summary>
        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            if (cachedVersion != Transform.version)
            {
                cachedToLocal = transform.worldToLocalMatrix;
                cachedVersion = Transform.version;
            }
            Matrix4x4 toLocal = cachedToLocal;
            Vector3 o = toLocal.MultiplyPoint3x4(origin) - center;
            Vector3 d = toLocal.MultiplyVector(direction);
            Vector3 half = size * 0.5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < -half[i] || o[i] > half[i])
                    {
                        distance = 0;
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far && near >= 0;
        }
    }

    public class WheelCollider : Collider
    {
        public float steerAngle { get; set; }
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float wheelDampingRate { get; set; } = 0.25f;
        public float radius { get; set; } = 0.5f;

        /// <summary>No physics turns the wheel: it keeps the rpm it is given.</summary>
        public float rpm { get; set; }

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation;
        }
    }

    /// <summary>
    /// Ray casts never hit this collider here, because it keeps Collider's Raycast, which returns
    /// false. In Unity the controller's capsule can be hit.
    /// </summary>
    public class CharacterController : Collider
    {
        /// <summary>Moves by speed times deltaTime: no colliders, no gravity.</summary>
        public bool SimpleMove(Vector3 speed)
        {
            // Unity ignores the y part of speed. This stub moves along all three axes.
            transform.position += speed * Time.deltaTime;
            return true;
        }
    }

    public class Rigidbody : Component
    {
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider of an active object that the ray meets within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            float best = maxDistance;
            bool found = false;
            for (int i = 0; i < Scene.objects.Count; i++)
            {
                GameObject go = Scene.objects[i];
                foreach (Component component in go.components)
                {
                    if (component is Collider c && c.enabled && go.activeInHierarchy && c.Raycast(origin, direction, out float d) && d <= best)
                    {
                        best = d;
                        found = true;
                        hitInfo = new RaycastHit { point = origin + direction * d, distance = d, collider = c };
                    }
                }
            }
            return found;
        }
    }
}
