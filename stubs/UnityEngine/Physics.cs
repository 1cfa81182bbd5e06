// Stand-in for Unity's physics (UnityEngine): Rigidbody, SphereCollider, BoxCollider, ray and sphere casts, collision and trigger messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    /// <summary>
    /// Only linear motion is modelled: there is no drag, angular velocity, rotation or constraints,
    /// all of which Unity's Rigidbody has, so a body here never turns on its own.
    /// </summary>
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        private Vector3 force;
        private Vector3 acceleration;
        private Vector3 impulse;
        private Vector3 velocityChange;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            Check();
            switch (mode)
            {
                case ForceMode.Force:
                    this.force += force;
                    break;
                case ForceMode.Acceleration:
                    acceleration += force;
                    break;
                case ForceMode.Impulse:
                    impulse += force;
                    break;
                default:
                    velocityChange += force;
                    break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.rotation * force, mode);
        }

        internal float InverseMass
        {
            get { return 1f / Mathf.Max(mass, 1e-7f); }
        }

        // Applies the pending forces and gravity, then moves the body; kinematic bodies only drop their forces.
        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                velocity += (force * InverseMass + acceleration) * dt + impulse * InverseMass + velocityChange;
                if (useGravity)
                {
                    velocity += Physics.gravity * dt;
                }
                transform.position += velocity * dt;
            }
            force = acceleration = impulse = velocityChange = Vector3.zero;
        }
    }

    // World-space shape: a sphere, or an axis-aligned box given by its half size.
    internal struct Shape
    {
        public bool box;
        public Vector3 center;
        public float radius;
        public Vector3 half;

        public Vector3 Min
        {
            get { return center - half; }
        }

        public Vector3 Max
        {
            get { return center + half; }
        }

        public Vector3 Closest(Vector3 p)
        {
            if (box)
            {
                return new Vector3(Mathf.Clamp(p.x, center.x - half.x, center.x + half.x), Mathf.Clamp(p.y, center.y - half.y, center.y + half.y), Mathf.Clamp(p.z, center.z - half.z, center.z + half.z));
            }
            Vector3 d = p - center;
            return d.magnitude <= radius ? p : center + d.normalized * radius;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // The rigidbody on this object or the nearest parent, as Unity's attachedRigidbody.
        internal Rigidbody Body()
        {
            for (Transform t = owner.transformComponent; t != null; t = t.parentTransform)
            {
                foreach (var c in t.owner.components)
                {
                    if (c is Rigidbody rb)
                    {
                        return rb;
                    }
                }
            }
            return null;
        }

        internal virtual Shape GetShape()
        {
            return new Shape { center = owner.transformComponent.position };
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Shape GetShape()
        {
            Transform t = owner.transformComponent;
            Vector3 s = t.lossyScale;
            float k = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return new Shape { center = t.TransformPoint(center), radius = Mathf.Abs(radius) * k };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Shape GetShape()
        {
            Transform t = owner.transformComponent;
            Vector3 s = Vector3.Scale(size, t.lossyScale) * 0.5f;
            return new Shape { box = true, center = t.TransformPoint(center), half = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)) };
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    /// <summary>
    /// Lacks the normal, rigidbody and other fields of Unity's RaycastHit; casts here fill in only
    /// point, distance, collider and transform.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform;
    }

    // The other side of a contact; gameObject and transform are those of its rigidbody when it has one.
    public class Collision
    {
        /// <summary>
        /// Unity's Collision also reports contacts, impulse and relativeVelocity; this stub gives
        /// only the other object, its transform and its collider.
        /// </summary>
        public GameObject gameObject { get; }
        public Transform transform { get; }
        public Collider collider { get; }

        internal Collision(Collider other, Rigidbody body)
        {
            collider = other;
            gameObject = body != null ? body.owner : other.owner;
            transform = gameObject.transformComponent;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        private const float Skin = 0.01f;
        private static HashSet<Contact> previous = new HashSet<Contact>();

        private struct Contact : IEquatable<Contact>
        {
            public Collider a;
            public Collider b;
            public bool trigger;

            public bool Equals(Contact o)
            {
                return trigger == o.trigger && ((ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a)));
            }

            public override bool Equals(object obj)
            {
                return obj is Contact o && Equals(o);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b) ^ (trigger ? 1 : 0);
            }
        }

        private sealed class Entry
        {
            public Collider collider;
            public Rigidbody body;
            public Shape shape;
        }

        internal static void Reset()
        {
            previous.Clear();
        }

        internal static void Simulate(float dt)
        {
            foreach (var rb in Engine.Active<Rigidbody>())
            {
                rb.Integrate(dt);
            }

            var moving = new List<Entry>();
            var still = new List<Entry>();
            foreach (var c in Colliders())
            {
                var e = new Entry { collider = c, body = c.Body(), shape = c.GetShape() };
                (e.body != null ? moving : still).Add(e);
            }
            var current = new HashSet<Contact>();
            var order = new List<Contact>();
            for (int i = 0; i < moving.Count; i++)
            {
                for (int j = i + 1; j < moving.Count; j++)
                {
                    Test(moving[i], moving[j], moving, current, order);
                }
                foreach (var s in still)
                {
                    Test(moving[i], s, moving, current, order);
                }
            }

            // Messages go out after detection, since handlers may move, deactivate or destroy objects.
            var messages = new List<(GameObject target, string name, object arg)>();
            foreach (var c in order)
            {
                Queue(c, previous.Contains(c) ? "Stay" : "Enter", messages);
            }
            foreach (var c in previous)
            {
                if (!current.Contains(c) && !Gone(c.a) && !Gone(c.b))
                {
                    Queue(c, "Exit", messages);
                }
            }
            previous = current;
            foreach (var m in messages)
            {
                if (!m.target.destroyed && m.target.activeInHierarchy)
                {
                    Engine.SendToObject(m.target, m.name, m.arg);
                }
            }
        }

        private static bool Gone(Collider c)
        {
            return c.destroyed || c.owner.destroyed;
        }

        private static bool Dynamic(Rigidbody rb)
        {
            return rb != null && !rb.isKinematic;
        }

        private static List<Collider> Colliders()
        {
            return Engine.Active<Collider>().FindAll(c => c.enabled);
        }

        private static void Test(Entry a, Entry b, List<Entry> moving, HashSet<Contact> current, List<Contact> order)
        {
            if (ReferenceEquals(a.body, b.body))
            {
                return;
            }
            bool trigger = a.collider.isTrigger || b.collider.isTrigger;
            bool dynA = Dynamic(a.body);
            bool dynB = Dynamic(b.body);
            // Bodies in one hierarchy never touch: boxes here stay axis-aligned, where Unity's turn with their objects.
            if (!trigger && ((!dynA && !dynB) || (b.body != null && ReferenceEquals(a.body.transform.root, b.body.transform.root))))
            {
                return;
            }
            Overlap(a.shape, b.shape, out Vector3 n, out float depth);
            if (depth < -Skin)
            {
                return;
            }
            var contact = new Contact { a = a.collider, b = b.collider, trigger = trigger };
            if (current.Add(contact))
            {
                order.Add(contact);
            }
            if (!trigger && depth > 0f)
            {
                Resolve(a, b, n, depth, dynA, dynB, moving);
            }
        }

        // Pushes the dynamic side(s) apart to exactly touching (split by mass), removes the approaching
        // velocity and slows the sliding velocity by Unity's default friction of 0.6.
        private static void Resolve(Entry a, Entry b, Vector3 n, float depth, bool dynA, bool dynB, List<Entry> moving)
        {
            float ia = dynA ? a.body.InverseMass : 0f;
            float ib = dynB ? b.body.InverseMass : 0f;
            float sum = ia + ib;
            if (dynA)
            {
                Move(a.body, n * (depth * ia / sum), moving);
            }
            if (dynB)
            {
                Move(b.body, n * (-depth * ib / sum), moving);
            }
            Vector3 rel = (dynA ? a.body.velocity : Vector3.zero) - (dynB ? b.body.velocity : Vector3.zero);
            float vn = Vector3.Dot(rel, n);
            if (vn < 0f)
            {
                float j = -vn / sum;
                if (dynA)
                {
                    a.body.velocity += n * (j * ia);
                }
                if (dynB)
                {
                    b.body.velocity -= n * (j * ib);
                }
                Vector3 slide = rel - n * vn;
                float friction = Mathf.Min(slide.magnitude, -0.6f * vn) / sum;
                if (friction > 0f)
                {
                    Vector3 t = slide.normalized * friction;
                    if (dynA)
                    {
                        a.body.velocity -= t * ia;
                    }
                    if (dynB)
                    {
                        b.body.velocity += t * ib;
                    }
                }
            }
        }

        private static void Move(Rigidbody body, Vector3 delta, List<Entry> moving)
        {
            body.transform.position += delta;
            foreach (var e in moving)
            {
                if (ReferenceEquals(e.body, body))
                {
                    e.shape = e.collider.GetShape();
                }
            }
        }

        private static void Queue(Contact c, string phase, List<(GameObject, string, object)> messages)
        {
            string name = (c.trigger ? "OnTrigger" : "OnCollision") + phase;
            Rigidbody ra = c.a.Body();
            Rigidbody rb = c.b.Body();
            Add(messages, c.a, ra, name, c.trigger ? (object)c.b : new Collision(c.b, rb));
            Add(messages, c.b, rb, name, c.trigger ? (object)c.a : new Collision(c.a, ra));
        }

        private static void Add(List<(GameObject, string, object)> messages, Collider self, Rigidbody body, string name, object arg)
        {
            messages.Add((self.owner, name, arg));
            if (body != null && !ReferenceEquals(body.owner, self.owner))
            {
                messages.Add((body.owner, name, arg));
            }
        }

        // n is the direction that pushes a out of b; depth > 0 overlaps, depth < 0 is the gap.
        private static void Overlap(Shape a, Shape b, out Vector3 n, out float depth)
        {
            if (!a.box && !b.box)
            {
                Vector3 d = a.center - b.center;
                float dist = d.magnitude;
                n = dist > 1e-6f ? d / dist : Vector3.up;
                depth = a.radius + b.radius - dist;
            }
            else if (!a.box)
            {
                SphereBox(a.center, a.radius, b, out n, out depth);
            }
            else if (!b.box)
            {
                SphereBox(b.center, b.radius, a, out n, out depth);
                n = -n;
            }
            else
            {
                Vector3 d = a.center - b.center;
                Vector3 o = a.half + b.half - new Vector3(Mathf.Abs(d.x), Mathf.Abs(d.y), Mathf.Abs(d.z));
                n = new Vector3(0f, Mathf.Sign(d.y), 0f);
                depth = o.y;
                if (o.x < depth)
                {
                    n = new Vector3(Mathf.Sign(d.x), 0f, 0f);
                    depth = o.x;
                }
                if (o.z < depth)
                {
                    n = new Vector3(0f, 0f, Mathf.Sign(d.z));
                    depth = o.z;
                }
            }
        }

        private static void SphereBox(Vector3 c, float r, Shape box, out Vector3 n, out float depth)
        {
            Vector3 d = c - box.Closest(c);
            float dist = d.magnitude;
            if (dist > 1e-6f)
            {
                n = d / dist;
                depth = r - dist;
                return;
            }
            // Centre inside the box: leave through the nearest face, preferring up.
            Vector3 up = box.Max - c;
            Vector3 down = c - box.Min;
            n = Vector3.up;
            depth = up.y;
            Face(down.y, Vector3.down, ref n, ref depth);
            Face(up.x, Vector3.right, ref n, ref depth);
            Face(down.x, Vector3.left, ref n, ref depth);
            Face(up.z, Vector3.forward, ref n, ref depth);
            Face(down.z, Vector3.back, ref n, ref depth);
            depth += r;
        }

        private static void Face(float distance, Vector3 normal, ref Vector3 n, ref float depth)
        {
            if (distance < depth)
            {
                depth = distance;
                n = normal;
            }
        }

        /// <summary>
        /// Unity's Raycast defaults maxDistance to infinity and accepts a layer mask and a trigger
        /// option; here maxDistance is required and only layer 2 is ever skipped.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            return Cast(origin, direction, 0f, out hit, maxDistance);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            return Cast(ray.origin, ray.direction, 0f, out hit, maxDistance);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance)
        {
            return Cast(ray.origin, ray.direction, Mathf.Max(radius, 0f), out hit, maxDistance);
        }

        // Nearest hit of a ray (r = 0) or swept sphere; layer 2 and shapes the cast starts inside are skipped.
        private static bool Cast(Vector3 origin, Vector3 direction, float r, out RaycastHit hit, float maxDistance)
        {
            hit = default(RaycastHit);
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude < 0.5f || !(maxDistance >= 0f))
            {
                return false;
            }
            bool found = false;
            foreach (var c in Colliders())
            {
                if (c.owner.layer == 2)
                {
                    continue;
                }
                Shape s = c.GetShape();
                if (!Sweep(s, origin, d, r, maxDistance, out float t) || (found && t >= hit.distance))
                {
                    continue;
                }
                Vector3 p = origin + d * t;
                Rigidbody body = c.Body();
                hit = new RaycastHit
                {
                    point = r > 0f ? s.Closest(p) : p,
                    distance = t,
                    collider = c,
                    transform = body != null ? body.owner.transformComponent : c.owner.transformComponent
                };
                found = true;
            }
            return found;
        }

        private static bool Sweep(Shape s, Vector3 o, Vector3 d, float r, float maxDistance, out float t)
        {
            t = 0f;
            if (!s.box)
            {
                float big = s.radius + r;
                Vector3 m = o - s.center;
                float c = Vector3.Dot(m, m) - big * big;
                float b = Vector3.Dot(m, d);
                if (c < 0f || b > 0f || b * b - c < 0f)
                {
                    return false;
                }
                t = -b - Mathf.Sqrt(b * b - c);
                return t <= maxDistance;
            }
            Vector3 grow = new Vector3(r, r, r);
            if (r == 0f)
            {
                Vector3 lo = s.Min;
                Vector3 hi = s.Max;
                if (o.x > lo.x && o.x < hi.x && o.y > lo.y && o.y < hi.y && o.z > lo.z && o.z < hi.z)
                {
                    return false;
                }
                return Slab(o, d, lo, hi, maxDistance, out t, out _);
            }
            if ((o - s.Closest(o)).magnitude < r || !Slab(o, d, s.Min - grow, s.Max + grow, maxDistance, out float t0, out float t1))
            {
                return false;
            }
            // Distance from the swept centre to the box is convex in t: find its minimum, then the first touch before it.
            if (Gap(s, o + d * t0, r) > 1e-5f)
            {
                float lo = t0;
                float hi = t1;
                for (int i = 0; i < 60; i++)
                {
                    float m1 = lo + (hi - lo) / 3f;
                    float m2 = hi - (hi - lo) / 3f;
                    if (Gap(s, o + d * m1, r) <= Gap(s, o + d * m2, r))
                    {
                        hi = m2;
                    }
                    else
                    {
                        lo = m1;
                    }
                }
                float tm = (lo + hi) * 0.5f;
                if (Gap(s, o + d * tm, r) > 1e-5f)
                {
                    return false;
                }
                lo = t0;
                hi = tm;
                for (int i = 0; i < 40; i++)
                {
                    float mid = (lo + hi) * 0.5f;
                    if (Gap(s, o + d * mid, r) > 0f)
                    {
                        lo = mid;
                    }
                    else
                    {
                        hi = mid;
                    }
                }
                t0 = hi;
            }
            t = t0;
            return true;
        }

        private static float Gap(Shape s, Vector3 p, float r)
        {
            return (p - s.Closest(p)).magnitude - r;
        }

        // Ray against an axis-aligned box, clipped to [0, maxDistance].
        private static bool Slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, float maxDistance, out float tEnter, out float tExit)
        {
            tEnter = 0f;
            tExit = maxDistance;
            return Axis(o.x, d.x, lo.x, hi.x, ref tEnter, ref tExit) && Axis(o.y, d.y, lo.y, hi.y, ref tEnter, ref tExit) && Axis(o.z, d.z, lo.z, hi.z, ref tEnter, ref tExit);
        }

        private static bool Axis(float o, float d, float lo, float hi, ref float tEnter, ref float tExit)
        {
            if (Mathf.Abs(d) < 1e-9f)
            {
                return o > lo && o < hi;
            }
            float t1 = (lo - o) / d;
            float t2 = (hi - o) / d;
            tEnter = Mathf.Max(tEnter, Mathf.Min(t1, t2));
            tExit = Mathf.Min(tExit, Mathf.Max(t1, t2));
            return tEnter <= tExit && tExit > 0f;
        }
    }
}
