// Stand-in for Unity's physics, plainly: a Rigidbody moves its object by its velocity each fixed step (no
// gravity, no collisions), and trigger colliders (spheres and axis-aligned boxes) send OnTriggerEnter once
// and OnTriggerStay on every step while two objects overlap.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }

        /// <summary>A force over one step on a body of mass 1.</summary>
        public void AddForce(Vector3 force)
        {
            if (!isKinematic)
                velocity = velocity + force * Player.Step;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }

        // The collider's world-space box; a plain Collider has no shape and touches nothing.
        internal virtual bool Bounds(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            return false;
        }

        internal Vector3 worldCenter
        {
            get { return transform.position; }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
            }
        }

        internal override bool Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 r = Vector3.one * worldRadius;
            min = worldCenter - r;
            max = worldCenter + r;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            // The box ignores rotation, whereas Unity's box turns with its object.
            Vector3 half = new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), System.Math.Abs(size.z * s.z)) / 2;
            min = worldCenter - half;
            max = worldCenter + half;
            return true;
        }
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Simulate(float step)
        {
            List<GameObject> active = Player.AllObjects().Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList();
            foreach (Rigidbody body in active.SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
            {
                if (!body.isKinematic)
                    body.transform.position = body.transform.position + body.velocity * step;
            }
            List<Collider> colliders = active.SelectMany(g => g.components.OfType<Collider>()).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Unity sends trigger messages only when one of the two objects has a
                    // Rigidbody; here any active pair with a trigger counts.
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && overlap(a, b))
                        now.Add((a, b));
                }
            }
            foreach (var pair in now)
            {
                string message = touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
                if (pair.Item1 && pair.Item2)
                {
                    pair.Item1.gameObject.SendMessage(message, pair.Item2);
                    pair.Item2.gameObject.SendMessage(message, pair.Item1);
                }
            }
            // Pairs that stop overlapping are dropped without a message, whereas Unity sends
            // OnTriggerExit for them.
            touching = now;
        }

        private static bool overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
                return Vector3.Distance(sa.worldCenter, sb.worldCenter) <= sa.worldRadius + sb.worldRadius;
            return a.Bounds(out Vector3 amin, out Vector3 amax) && b.Bounds(out Vector3 bmin, out Vector3 bmax)
                && amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
        }
    }
}
