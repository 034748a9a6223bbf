// Stand-in for Unity's engine (UnityEngine): Physics, Rigidbody, ForceMode, Collider (Box/Sphere), Joint/CharacterJoint.
// Plain physics on axis-aligned bounds: bodies fall, come to rest on top of colliders, and trigger overlaps send messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Steps dynamic bodies with gravity and drag, stops a falling body only on the top faces of
    /// other colliders' world axis-aligned boxes, and answers raycasts against those same boxes.
    /// host_fixed_step gathers the enabled colliders of active scene objects once, settles bodies
    /// lowest first, then compares this step's overlapping trigger pairs with the last step's to
    /// send enter, stay and exit messages to both objects.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        /// <summary>
        /// freezeRotation and detectCollisions are only stored: a body with detectCollisions off
        /// still lands on colliders, unlike Unity.
        /// </summary>
        public bool freezeRotation { get; set; }
        public bool detectCollisions { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        /// <summary>
        /// Only Sleep sets this; a resting body is never put to sleep on its own, unlike Unity.
        /// </summary>
        bool m_sleeping;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;

        public void Sleep() { m_sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() { m_sleeping = false; }
        public bool IsSleeping() => m_sleeping;

        static Vector3 Change(Vector3 f, float mass, ForceMode mode) => mode switch
        {
            ForceMode.Force => f / mass * Time.fixedDeltaTime,
            ForceMode.Acceleration => f * Time.fixedDeltaTime,
            ForceMode.Impulse => f / mass,
            _ => f,
        };
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) { velocity += Change(force, mass, mode); m_sleeping = false; } }
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
        public void AddForce(float x, float y, float z, ForceMode mode) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
        /// <summary>
        /// Torque is divided by mass rather than by an inertia tensor as in Unity, and
        /// host_fixed_step never applies angularVelocity, so bodies never turn.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += Change(torque, mass, mode); }

        // Pushes away from the explosion (moved down by upwardsModifier), fading linearly to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) =>
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) =>
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Bounds? b = Physics.BodyBounds(this, false);
            Vector3 center = b?.center ?? transform.position;
            float dist = b.HasValue ? Mathf.Sqrt(b.Value.SqrDistance(explosionPosition)) : Vector3.Distance(center, explosionPosition);
            if (explosionRadius > 0f && dist > explosionRadius) return;
            Vector3 dir = (center - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            float strength = explosionRadius > 0f ? explosionForce * (1f - dist / explosionRadius) : explosionForce;
            AddForce(dir * strength, mode);
        }
    }

    public abstract class Collider : Component
    {
        bool m_enabled = true;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody>(); if (rb) return rb; }
                return null;
            }
        }
        // world axis-aligned bounds of the collider's local box (center, half size) under its transform
        public virtual Bounds bounds
        {
            get
            {
                LocalBox(out Vector3 c, out Vector3 half);
                Transform t = transform;
                Vector3 s = t.lossyScale; half = new Vector3(Math.Abs(half.x * s.x), Math.Abs(half.y * s.y), Math.Abs(half.z * s.z));
                Quaternion r = t.rotation;
                Vector3 ax = r * new Vector3(half.x, 0, 0), ay = r * new Vector3(0, half.y, 0), az = r * new Vector3(0, 0, half.z);
                Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(t.TransformPoint(c), ext * 2f);
            }
        }
        protected abstract void LocalBox(out Vector3 center, out Vector3 half);
        public Vector3 ClosestPointOnBounds(Vector3 p) => bounds.ClosestPoint(p);
        public bool Raycast(Ray ray, out RaycastHit hit, float distance) => Physics.RaycastOne(this, ray, distance, out hit);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        protected override void LocalBox(out Vector3 c, out Vector3 half) { c = center; half = size * 0.5f; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        protected override void LocalBox(out Vector3 c, out Vector3 half) { c = center; half = Vector3.one * radius; }
        // a sphere scales by the largest axis of the scale, and turning it changes nothing
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }
    }

    /// <summary>
    /// Holds settings only: it constrains nothing and never breaks, unlike Unity; host_fixed_step
    /// skips a body whose object has a joint.
    /// </summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
    }

    public class CharacterJoint : Joint
    {
        public Vector3 swingAxis { get; set; } = Vector3.up;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // trigger pairs overlapping at the last step (lower instance id first)
        static HashSet<(Collider, Collider)> s_pairs = new HashSet<(Collider, Collider)>();

        public static void host_reset() { s_pairs.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }

        static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Host.SceneObjects)
                if (go && go.active && !Runtime.Doomed(go))
                    foreach (Collider c in go.GetComponents<Collider>())
                        if (c.enabled) list.Add(c);
            return list;
        }

        static bool Related(Transform a, Transform b) => a.IsChildOf(b) || b.IsChildOf(a);

        // the union of the body's enabled colliders (its own and its children's), solid ones only if asked
        internal static Bounds? BodyBounds(Rigidbody rb, bool solid_only)
        {
            Bounds? b = null;
            foreach (Collider c in rb.GetComponentsInChildren<Collider>())
            {
                if (!c.enabled || (solid_only && c.isTrigger)) continue;
                if (b.HasValue) { var u = b.Value; u.Encapsulate(c.bounds); b = u; } else b = c.bounds;
            }
            return b;
        }

        // A body held by a joint or carried by a kinematic body above it follows its transform.
        static bool Follows(Rigidbody rb)
        {
            if (rb.GetComponent<Joint>()) return true;
            for (Transform t = rb.transform.parent; t != null; t = t.parent)
            {
                var p = t.GetComponent<Rigidbody>();
                if (p && p.isKinematic) return true;
            }
            return false;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 alo = a.min, ahi = a.max, blo = b.min, bhi = b.max;
            return alo.x < bhi.x && ahi.x > blo.x && alo.y < bhi.y && ahi.y > blo.y && alo.z < bhi.z && ahi.z > blo.z;
        }

        /// <summary>
        /// Sends no collision messages such as OnCollisionEnter and blocks no sideways motion,
        /// unlike Unity.
        /// </summary>
        public static void host_fixed_step(float dt)
        {
            List<Collider> colliders = LiveColliders();

            // ---- bodies: gravity, drag, motion, landing on top of solid colliders ----
            var bodies = new List<(Rigidbody rb, float bottom)>();
            foreach (GameObject go in Host.SceneObjects)
            {
                if (!go || !go.active) continue;
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (!rb || rb.isKinematic || rb.IsSleeping() || Follows(rb)) continue;
                bodies.Add((rb, BodyBounds(rb, true)?.min.y ?? rb.transform.position.y));
            }
            foreach (var (rb, _) in bodies.OrderBy(b => b.bottom))   // lower bodies settle first, so stacks rest
            {
                if (!rb) continue;
                Vector3 v = rb.velocity;
                if (rb.useGravity) v += gravity * dt;
                v *= Math.Max(0f, 1f - rb.drag * dt);
                Vector3 pos = rb.transform.position, move = v * dt;
                Bounds? bb = BodyBounds(rb, true);
                if (bb.HasValue && move.y < 0f)
                {
                    Bounds b = bb.Value;
                    float bottom = b.min.y, top_found = float.NegativeInfinity;
                    b.center += new Vector3(move.x, 0f, move.z);
                    Vector3 lo = b.min, hi = b.max;
                    foreach (Collider c in colliders)
                    {
                        if (c.isTrigger || !c || Related(c.transform, rb.transform)) continue;
                        Bounds cb = c.bounds;
                        Vector3 clo = cb.min, chi = cb.max;
                        if (!(lo.x < chi.x && hi.x > clo.x && lo.z < chi.z && hi.z > clo.z)) continue;
                        float top = chi.y;
                        // above it, or sunk into it by less than half (placed there, turned): lands on its top
                        if ((bottom >= top - 1e-3f || b.center.y >= top) && bottom + move.y < top && top > top_found) top_found = top;
                    }
                    if (top_found > float.NegativeInfinity) { move.y = top_found - bottom; v = Vector3.zero; }
                }
                rb.velocity = v;
                rb.transform.position = pos + move;
            }

            // ---- triggers: enter once, stay each step, exit on separation; sent to both objects ----
            // (the same colliders: no script has run since they were gathered, only bodies moved)
            var bounds = colliders.Select(c => c.bounds).ToArray();
            var now = new List<(Collider, Collider)>();   // in a stable order
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Two colliders without any Rigidbody still count here, whereas Unity sends
                    // trigger messages only when one side has a Rigidbody.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (Related(a.transform, b.transform) || !Overlap(bounds[i], bounds[j])) continue;
                    now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            var live = new HashSet<Collider>(colliders);
            var now_set = new HashSet<(Collider, Collider)>(now);
            var ended = s_pairs.Where(p => !now_set.Contains(p)).ToList();
            var previous = s_pairs;
            s_pairs = now_set;
            foreach (var (a, b) in now) Send(previous.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter", a, b);
            // a pair that ends because one side was destroyed, disabled or deactivated gets no exit (as Unity)
            foreach (var (a, b) in ended) if (live.Contains(a) && live.Contains(b)) Send("OnTriggerExit", a, b);
        }

        static void Send(string message, Collider a, Collider b)
        {
            if (!a || !b) return;
            a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            if (!a || !b) return;
            b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }

        // ---- raycasts against collider bounds (triggers included, as Unity 3) ----
        internal static bool RaycastOne(Collider c, Ray ray, float distance, out RaycastHit hit)
        {
            hit = default;
            Bounds b = c.bounds;
            if (!b.IntersectRay(ray, out float d) || d > distance) return false;
            Vector3 p = ray.GetPoint(d), rel = p - b.center, ext = b.extents;
            int axis = 0; float best = -1f;
            for (int i = 0; i < 3; i++) { float f = ext[i] > 0f ? Math.Abs(rel[i]) / ext[i] : 0f; if (f > best) { best = f; axis = i; } }
            Vector3 n = Vector3.zero; n[axis] = rel[axis] >= 0f ? 1f : -1f;
            hit = new RaycastHit { point = p, normal = n, distance = d, collider = c };
            return true;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            foreach (Collider c in LiveColliders())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (RaycastOne(c, ray, distance, out RaycastHit h) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
            }
            return found;
        }
        public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out _, distance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out _, distance, layerMask);
        public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in LiveColliders())
                if (((1 << c.gameObject.layer) & layerMask) != 0 && RaycastOne(c, ray, distance, out RaycastHit h)) hits.Add(h);
            return hits.ToArray();
        }
    }
}
