// Stand-in for the Unity engine (UnityEngine): plain physics, not an engine. Bodies fall with
// gravity and move by their velocity, spin with angular drag; overlapping colliders send trigger
// and collision messages, and a moving body is held on top of a static collider.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Bodies are moved by a step that applies gravity and velocity and then compares pairs of
    /// enabled, active colliders for trigger and solid contact. ForceMode has only Force and
    /// Impulse here, while Unity also has Acceleration and VelocityChange.
    /// </summary>
    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public float angularDrag = 0.05f;
        public float maxAngularVelocity = 7f;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += force / mass * (mode == ForceMode.Impulse ? 1f : Time.fixedDeltaTime);
        }

        /// <summary>Unit inertia, so an impulse adds straight to the angular velocity.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            angularVelocity = clampSpin(angularVelocity + torque * (mode == ForceMode.Impulse ? 1f : Time.fixedDeltaTime));
        }

        /// <summary>Pushes away from the explosion, falling off linearly to nothing at the radius.</summary>
        public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 away = transform.position - position;
            float distance = away.magnitude;
            if (distance > radius) return;
            Vector3 direction = (away + Vector3.up * upwardsModifier).normalized;
            AddForce(direction * (force * (radius > 0 ? 1f - distance / radius : 1f)), mode);
        }

        Vector3 clampSpin(Vector3 w) => w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;

        internal void step(float dt)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            transform.position += velocity * dt;
            angularVelocity = clampSpin(angularVelocity / (1f + dt * angularDrag));
            float w = angularVelocity.magnitude;
            if (w > 1e-6f) transform.rotation = Quaternion.AngleAxis(w * dt * 57.29578f, angularVelocity) * transform.rotation;
        }

        /// <summary>A body moves itself only when no moving body above it carries it along.</summary>
        internal bool simulated => !isKinematic && Physics.mover(transform.parent) == null;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal virtual Vector3 worldCenter => transform.position;
        internal virtual Vector3 halfExtents => Vector3.zero;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 worldCenter => transform.TransformPoint(center);
        internal override Vector3 halfExtents => new Vector3(radius, radius, radius);
    }

    /// <summary>Axis-aligned in world space.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 worldCenter => transform.TransformPoint(center);
        internal override Vector3 halfExtents => size / 2f;
    }

    /// <summary>Has no shape here, so it never touches anything.</summary>
    public class MeshCollider : Collider { }

    /// <summary>
    /// Carries only the other collider, where Unity's Collision also gives contact points, relative
    /// velocity and impulse.
    /// </summary>
    public class Collision
    {
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        const float contact = 1e-3f;

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = layerPair(layer1, layer2);
            if (ignore) ignored.Add(key); else ignored.Remove(key);
        }

        static (int, int) layerPair(int layer1, int layer2) => (Math.Min(layer1, layer2), Math.Max(layer1, layer2));

        /// <summary>The highest non-kinematic body at or above t, the one that moves it.</summary>
        internal static Rigidbody mover(Transform t)
        {
            Rigidbody found = null;
            for (; t != null; t = t.parent)
            {
                var rb = t.GetComponent<Rigidbody>();
                if (rb != null && !rb.isKinematic) found = rb;
            }
            return found;
        }

        internal static void step(float dt)
        {
            foreach (var c in Loop.components.ToArray())
            {
                if (c is Rigidbody rb && !rb.destroyed && rb.gameObject.activeInHierarchy && rb.simulated) rb.step(dt);
            }

            var colliders = new List<Collider>();
            var bodies = new List<Rigidbody>();
            foreach (var c in Loop.components)
            {
                if (c is Collider col && !(c is MeshCollider) && col.enabled && col.gameObject.activeInHierarchy)
                {
                    colliders.Add(col);
                    bodies.Add(col.attachedRigidbody);
                }
            }
            var now = new HashSet<(Collider, Collider)>();
            var solids = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || ReferenceEquals(ra, rb)) continue;
                    if (ignored.Contains(layerPair(a.gameObject.layer, b.gameObject.layer))) continue;
                    if (ra == null) (a, b) = (b, a);
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        solids.Add((a, b));
                        continue;
                    }
                    bool overlap = overlaps(a, b), was = touching.Contains((a, b));
                    if (overlap) now.Add((a, b));
                    if (overlap != was) pairMessage(a, b, overlap ? "OnTriggerEnter" : "OnTriggerExit", false);
                }
            }

            // Solid contacts after the triggers, so a trigger sees the speed a body had on arrival.
            foreach (var (a, b) in solids)
            {
                // A solid pair gets a response only when the second collider has no rigidbody, and
                // then only a lift onto its top, where Unity resolves contacts between any bodies
                // in every direction.
                if (!a.enabled || !b.enabled || b.attachedRigidbody != null || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                Rigidbody body = mover(a.transform);
                if (body == null || !overlaps(a, b)) continue;
                now.Add((a, b));
                Vector3 ca = a.worldCenter, cb = b.worldCenter;
                float top = cb.y + b.halfExtents.y;
                if (ca.y > top)
                {
                    body.transform.position += Vector3.up * (top - (ca.y - a.halfExtents.y));
                    if (body.velocity.y < 0) body.velocity = new Vector3(body.velocity.x, 0, body.velocity.z);
                }
                // Solids get only OnCollisionEnter, never OnCollisionStay or OnCollisionExit, and
                // triggers never get OnTriggerStay, all of which Unity sends.
                if (!touching.Contains((a, b))) pairMessage(a, b, "OnCollisionEnter", true);
            }
            touching = now;
        }

        static void pairMessage(Collider a, Collider b, string message, bool collision)
        {
            Loop.sendToObject(a.gameObject, message, collision ? new Collision { collider = b } : b);
            Loop.sendToObject(b.gameObject, message, collision ? new Collision { collider = a } : a);
        }

        static bool overlaps(Collider a, Collider b)
        {
            Vector3 ca = a.worldCenter, cb = b.worldCenter, ha = a.halfExtents, hb = b.halfExtents;
            if (a is SphereCollider sa && b is SphereCollider sb)
            {
                return Vector3.Distance(ca, cb) <= sa.radius + sb.radius + contact;
            }
            if (a is SphereCollider || b is SphereCollider)
            {
                var (sphere, s, box, h) = a is SphereCollider ? ((SphereCollider)a, ca, cb, hb) : ((SphereCollider)b, cb, ca, ha);
                var closest = new Vector3(Mathf.Clamp(s.x, box.x - h.x, box.x + h.x), Mathf.Clamp(s.y, box.y - h.y, box.y + h.y), Mathf.Clamp(s.z, box.z - h.z, box.z + h.z));
                return Vector3.Distance(s, closest) <= sphere.radius + contact;
            }
            return Math.Abs(ca.x - cb.x) <= ha.x + hb.x + contact && Math.Abs(ca.y - cb.y) <= ha.y + hb.y + contact && Math.Abs(ca.z - cb.z) <= ha.z + hb.z + contact;
        }
    }
}
