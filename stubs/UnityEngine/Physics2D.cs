// A stand-in for Unity's 2D physics on boxes; not Unity. Raycasts, overlaps and touching are answered from
// the boxes as they stand; trigger enter and exit are sent once a frame. For raycasts a box turns with its
// transform's z rotation, so a turned terrain box is a slope; overlaps and triggers take every box unturned.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal bool Simulated => enabled && !destroyed && gameObject.activeInHierarchy;

        public bool IsTouching(Collider2D other) => Simulated && other != null && other.Simulated && Physics2D.Touch(this, other);

        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
        {
            return Simulated && Physics2D.colliders.Any(c => c != this && c.Simulated
                && (layerMask & (1 << c.gameObject.layer)) != 0 && Physics2D.Touch(this, c));
        }

        public int OverlapCollider(ContactFilter2D contactFilter, List<Collider2D> results)
        {
            results.Clear();
            if (!Simulated) return 0;
            results.AddRange(Physics2D.colliders.Where(c => c != this && c.Simulated
                && (!contactFilter.useLayerMask || (contactFilter.layerMask & (1 << c.gameObject.layer)) != 0)
                && (contactFilter.useTriggers || !c.isTrigger)
                && Physics2D.Overlap(this, c)));
            return results.Count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var center = transform.position + Vector3.Scale(offset, scale);
                // These bounds ignore the transform's rotation and size only the unturned box;
                // Unity's Collider2D.bounds is the world box that encloses the turned shape.
                return new Bounds(center, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0));
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;

        /// <summary>
        /// The torque goes straight into angularVelocity; Unity applies it as a force over the
        /// physics step, scaled by the body's inertia.
        /// </summary>
        public void AddTorque(float torque) => angularVelocity += torque;
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        public ContactFilter2D NoFilter()
        {
            useTriggers = true;
            useLayerMask = false;
            return this;
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public Collider2D collider;

        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int AllLayers = ~0;
        public const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>Shapes this close count as touching, so a trigger fires for a collider stopped against it, as in Unity.</summary>
        public static float defaultContactOffset = 0.01f;

        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in colliders)
            {
                if (!c.Simulated || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (Cast(c, origin, dir, distance, out float t, out Vector2 normal))
                    hits.Add(new RaycastHit2D { collider = c, distance = t, point = origin + dir * t, normal = normal });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (var c in colliders)
            {
                if (!c.Simulated || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var b = c.bounds;
                float dx = point.x - Mathf.Clamp(point.x, b.min.x, b.max.x);
                float dy = point.y - Mathf.Clamp(point.y, b.min.y, b.max.y);
                if (dx * dx + dy * dy <= radius * radius) return c;
            }
            return null;
        }

        // The ray is cast in the box's own axes, about its transform, and the normal of the face it hits turned back.
        private static bool Cast(Collider2D c, Vector2 origin, Vector2 dir, float maxDistance, out float t, out Vector2 normal)
        {
            var rotation = c.transform.rotation;
            if (rotation.z == 0) return Cast(c.bounds, origin, dir, maxDistance, out t, out normal);
            var turn = Quaternion.Euler(0, 0, rotation.eulerAngles.z);
            var back = Quaternion.Inverse(turn);
            Vector3 pivot = c.transform.position;
            Bounds b = c.bounds;
            var box = new Bounds(pivot + turn * (b.center - pivot), b.size);
            bool hit = Cast(box, box.center + back * ((Vector3)origin - box.center), back * dir, maxDistance, out t, out normal);
            normal = turn * normal;
            return hit;
        }

        // Slab test of a ray against a box; a ray that starts inside hits at distance 0.
        private static bool Cast(Bounds b, Vector2 origin, Vector2 dir, float maxDistance, out float t, out Vector2 normal)
        {
            float tMin = 0, tMax = maxDistance;
            normal = -dir;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y;
                float d = axis == 0 ? dir.x : dir.y;
                float min = axis == 0 ? b.min.x : b.min.y;
                float max = axis == 0 ? b.max.x : b.max.y;
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < min || o > max) { t = 0; return false; }
                    continue;
                }
                float t1 = (min - o) / d, t2 = (max - o) / d;
                float sign = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); sign = 1; }
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = axis == 0 ? new Vector2(sign, 0) : new Vector2(0, sign);
                }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) { t = 0; return false; }
            }
            t = tMin;
            return true;
        }

        internal static bool Overlap(Collider2D a, Collider2D b, float offset = 0)
        {
            Bounds x = a.bounds, y = b.bounds;
            return x.min.x < y.max.x + offset && y.min.x < x.max.x + offset && x.min.y < y.max.y + offset && y.min.y < x.max.y + offset;
        }

        internal static bool Touch(Collider2D a, Collider2D b)
        {
            Bounds x = a.bounds, y = b.bounds;
            return x.min.x <= y.max.x && y.min.x <= x.max.x && x.min.y <= y.max.y && y.min.y <= x.max.y;
        }

        /// <summary>Sends OnTriggerEnter2D and OnTriggerExit2D to both objects of each pair that starts or stops overlapping.</summary>
        internal static void Simulate()
        {
            var now = new HashSet<(Collider2D, Collider2D)>();
            var live = colliders.Where(c => c.Simulated).ToList();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    // Pairs fire here without a Rigidbody2D on either object; in Unity, two
                    // colliders with no Rigidbody2D between them do not trigger each other.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a, b, defaultContactOffset)) now.Add((a, b));
                }
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList()) Notify(pair, "OnTriggerExit2D");
            foreach (var pair in now.Where(p => !contacts.Contains(p)).ToList()) Notify(pair, "OnTriggerEnter2D");
            contacts = now;
        }

        private static void Notify((Collider2D a, Collider2D b) pair, string message)
        {
            Send(pair.a, pair.b, message);
            Send(pair.b, pair.a, message);
        }

        /// <summary>An exit also reaches an object whose collider was disabled or destroyed, as Unity's
        /// Physics2D.callbacksOnDisable (on by default) has it.</summary>
        private static void Send(Collider2D receiver, Collider2D other, string message)
        {
            if (message == "OnTriggerEnter2D" && (receiver.destroyed || !receiver.gameObject.activeInHierarchy)) return;
            foreach (var mb in receiver.gameObject.components.OfType<MonoBehaviour>().ToList())
                Host.Send(mb, message, other);
        }

        internal static void Reset()
        {
            colliders.Clear();
            contacts.Clear();
        }
    }
}
