// Stand-in for Unity's physics (UnityEngine: Physics, colliders, Rigidbody, Ray, RaycastHit,
// LayerMask). Colliders are unrotated boxes; there is no contact detection (the host sends the
// trigger and collision messages and holds bodies on its floors).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
    }

    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        internal static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static string LayerToName(int layer) => names.TryGetValue(layer, out string n) ? n : layer < builtIn.Length ? builtIn[layer] : null;
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            for (int i = 0; i < 32; i++)
                if (LayerToName(i) is string n && layerNames.Contains(n)) mask |= 1 << i;
            return mask;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual (Vector3 center, Vector3 size) Box => (Vector3.zero, Vector3.one);

        internal (Vector3 min, Vector3 max) Bounds
        {
            get
            {
                (Vector3 c, Vector3 s) = Box;
                Vector3 scale = transform.lossyScale;
                Vector3 center = transform.position + Vector3.Scale(scale, c);
                Vector3 half = Vector3.Scale(new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)), s) / 2;
                return (center - half, center + half);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override (Vector3, Vector3) Box => (center, size);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        internal override (Vector3, Vector3) Box => (center, new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2));
    }

    public class Collision
    {
        public GameObject gameObject;
        public Collision(GameObject gameObject) { this.gameObject = gameObject; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        public RigidbodyInterpolation interpolation;
        public RigidbodyConstraints constraints;
        public void AddForce(Vector3 force) => velocity += force / mass * Time.fixedDeltaTime;

        internal void Step(float dt)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
            transform.position += velocity * dt;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        static IEnumerable<Collider> Colliders() => Host.Live().SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled);

        /// <summary>One fixed step: each Rigidbody by gravity and its velocity, each enabled agent toward its destination.</summary>
        internal static void Step(float dt)
        {
            foreach (Component c in Host.Live().SelectMany(g => g.components).ToList())
            {
                if (c is Rigidbody rb && !rb.destroyed) rb.Step(dt);
                if (c is AI.NavMeshAgent agent && !agent.destroyed) agent.Step(dt);
            }
        }

        /// <summary>
        /// A mask of ~0 includes every layer, including Ignore Raycast. Unity's overload without a
        /// mask uses DefaultRaycastLayers, which leaves that layer out.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, ~0, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal) =>
            Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask, query);

        /// <summary>The nearest enabled collider of an active object on a layer in the mask that the ray
        /// enters within maxDistance; a ray starting inside a collider does not hit it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
        {
            hit = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && query == QueryTriggerInteraction.Ignore)) continue;
                (Vector3 min, Vector3 max) = c.Bounds;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = Axis(origin, axis), d = Axis(dir, axis), lo = Axis(min, axis), hi = Axis(max, axis);
                    if (Math.Abs(d) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (miss || enter > exit || enter < 0 || enter > best) continue;
                best = enter;
                found = true;
                hit = new RaycastHit { point = origin + dir * enter, collider = c };
            }
            return found;
        }

        static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        /// <summary>The colliders whose box comes within radius of position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius) => Colliders().Where(c =>
        {
            (Vector3 min, Vector3 max) = c.Bounds;
            Vector3 nearest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
            return (nearest - position).magnitude <= radius;
        }).ToArray();

        /// <summary>
        /// The body is empty, so nothing changes here. In Unity, this call stops the physics engine
        /// from reporting collisions between the two colliders.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2) { }
    }
}
