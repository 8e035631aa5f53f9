// Stand-in for Unity's physics (not Unity): axis-aligned boxes (rotation ignored), rigidbodies moved
// in short steps with enter messages, raycasts, 2D trigger boxes in x, y, and NavMeshAgents that
// walk straight to their destination.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(center, scale);
            Vector3 half = Vector3.Scale(size, scale) * 0.5f;
            half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            min = c - half;
            max = c + half;
        }
    }

    public class Collider2D : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    /// <summary>
    /// This stub's Rigidbody2D has no members and never moves. It only marks which 2D boxes take
    /// part in the trigger checks in Simulate, while Unity's Rigidbody2D simulates a body.
    /// </summary>
    public class Rigidbody2D : Component { }

    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool useGravity = true;

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Unity collects forces and applies them at the next physics step, scaled by the fixed
            // time step. Here velocity changes at once, and Force mode scales by Time.deltaTime.
            velocity += mode == ForceMode.Impulse ? force / mass : force / mass * Time.deltaTime;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider ? collider.transform : null; } }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        const float maxStep = 0.25f;
        static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static readonly HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        static bool Usable(BoxCollider c) { return c && c.enabled && c.gameObject.activeInHierarchy; }

        internal static void Reset() { touching.Clear(); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            float nearest = float.PositiveInfinity;
            foreach (BoxCollider box in Engine.Live<BoxCollider>())
            {
                if (!box.enabled) continue;
                box.Bounds(out Vector3 min, out Vector3 max);
                if (Enters(ray, min, max, out float distance) && distance <= maxDistance && distance < nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit { collider = box, distance = distance, point = ray.origin + ray.direction * distance };
                }
            }
            return hitInfo.collider != null;
        }

        // Slab test; a ray that starts inside a box does not hit it, as in Unity.
        static bool Enters(Ray ray, Vector3 min, Vector3 max, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far && near > 0f;
        }

        static bool Overlap(BoxCollider a, BoxCollider b, out Vector3 contact)
        {
            a.Bounds(out Vector3 aMin, out Vector3 aMax);
            b.Bounds(out Vector3 bMin, out Vector3 bMax);
            Vector3 lo = new Vector3(Math.Max(aMin.x, bMin.x), Math.Max(aMin.y, bMin.y), Math.Max(aMin.z, bMin.z));
            Vector3 hi = new Vector3(Math.Min(aMax.x, bMax.x), Math.Min(aMax.y, bMax.y), Math.Min(aMax.z, bMax.z));
            contact = (lo + hi) * 0.5f;
            return lo.x <= hi.x && lo.y <= hi.y && lo.z <= hi.z;
        }

        // One physics step: bodies move in short steps, agents walk, and 2D triggers report overlaps.
        internal static void Simulate(float dt)
        {
            BoxCollider[] boxes = Engine.Live<BoxCollider>();
            foreach (Rigidbody body in Engine.Live<Rigidbody>())
            {
                if (!body || !body.gameObject.activeInHierarchy) continue;
                if (body.useGravity) body.velocity += gravity * dt;
                Vector3 move = body.velocity * dt;
                int steps = Math.Max(1, (int)Math.Ceiling(move.magnitude / maxStep));
                for (int i = 0; i < steps && body && body.gameObject.activeInHierarchy; i++)
                {
                    // Bodies pass through other boxes here, because an overlap only raises enter
                    // messages, while Unity pushes non-trigger colliders apart.
                    body.transform.position += move / steps;
                    Contacts(body, boxes);
                }
            }
            touching.RemoveWhere(p => !Usable(p.Item1) || !Usable(p.Item2) || !Overlap(p.Item1, p.Item2, out _));

            foreach (NavMeshAgent agent in Engine.Live<NavMeshAgent>()) agent.Walk(dt);

            Collider2D[] boxes2D = Engine.Live<BoxCollider2D>().Where(c => c.enabled).ToArray();
            for (int i = 0; i < boxes2D.Length; i++)
                for (int j = i + 1; j < boxes2D.Length; j++)
                {
                    BoxCollider2D a = (BoxCollider2D)boxes2D[i], b = (BoxCollider2D)boxes2D[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger)) continue;
                    if (a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null) continue;
                    if (!Overlap2D(a, b) || !a || !b) continue;
                    // This message is sent on every step the boxes overlap, with no
                    // OnTriggerEnter2D or OnTriggerExit2D, which Unity sends when an overlap
                    // begins and ends.
                    Engine.SendMessage(a.gameObject, "OnTriggerStay2D", b);
                    Engine.SendMessage(b.gameObject, "OnTriggerStay2D", a);
                }
        }

        static void Contacts(Rigidbody body, BoxCollider[] boxes)
        {
            foreach (BoxCollider own in body.gameObject.components.OfType<BoxCollider>().ToArray())
                foreach (BoxCollider other in boxes)
                {
                    if (!Usable(own) || !Usable(other) || other.gameObject == body.gameObject) continue;
                    var pair = own.GetHashCode() < other.GetHashCode() ? (own, other) : (other, own);
                    if (touching.Contains(pair) || !Overlap(own, other, out Vector3 contact)) continue;
                    touching.Add(pair);
                    // Only enter messages are sent for 3D contacts, while Unity also sends stay
                    // and exit messages.
                    if (own.isTrigger || other.isTrigger)
                    {
                        Engine.SendMessage(own.gameObject, "OnTriggerEnter", other);
                        Engine.SendMessage(other.gameObject, "OnTriggerEnter", own);
                    }
                    else
                    {
                        ContactPoint[] contacts = { new ContactPoint { point = contact } };
                        Engine.SendMessage(own.gameObject, "OnCollisionEnter", new Collision { collider = other, contacts = contacts });
                        Engine.SendMessage(other.gameObject, "OnCollisionEnter", new Collision { collider = own, contacts = contacts });
                    }
                }
        }

        static bool Overlap2D(BoxCollider2D a, BoxCollider2D b)
        {
            Vector3 sa = a.transform.lossyScale, sb = b.transform.lossyScale;
            Vector3 ca = a.transform.position, cb = b.transform.position;
            return Math.Abs(ca.x - cb.x) <= (Math.Abs(a.size.x * sa.x) + Math.Abs(b.size.x * sb.x)) / 2f
                && Math.Abs(ca.y - cb.y) <= (Math.Abs(a.size.y * sa.y) + Math.Abs(b.size.y * sb.y)) / 2f;
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float radius = 0.5f;
        public bool isStopped;
        public bool updateRotation = true;
        Vector3? destination;

        /// <summary>
        /// This is the straight-line distance to the target, where Unity gives the distance along
        /// the computed path.
        /// </summary>
        public float remainingDistance { get { return destination.HasValue ? Vector3.Distance(transform.position, destination.Value) : 0f; } }

        /// <summary>
        /// This stub always returns true and ignores any NavMesh, while Unity's SetDestination can
        /// fail and return false.
        /// </summary>
        public bool SetDestination(Vector3 target) { destination = target; return true; }

        internal void Walk(float dt)
        {
            if (!destination.HasValue || isStopped) return;
            Vector3 from = transform.position;
            transform.position = Vector3.MoveTowards(from, destination.Value, speed * dt);
            Vector3 flat = new Vector3(destination.Value.x - from.x, 0f, destination.Value.z - from.z);
            // The agent faces its target at once, while Unity turns it at its angularSpeed.
            if (updateRotation && flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat, Vector3.up);
        }
    }
}
