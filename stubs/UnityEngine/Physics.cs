// Stand-in for the Unity engine: a plain 2D physics. Shapes are axis-aligned boxes (rotation
// ignored, a circle counts as its box, a shape scaled to zero touches nothing), two moving bodies
// push each other apart by their masses, and a body standing on a fixed shape is slowed by Unity's
// default friction of 0.4.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each call to Step advances the 2D world once. Free bodies get gravity and move by their
    /// velocity, and bodies under a hinge are set onto their connected body. Moving shapes are then
    /// pushed out of overlaps one after another. Finally the touching pairs are compared with the
    /// previous step's pairs to send Enter, Stay and Exit messages. The collider list is cached and
    /// rebuilt only when Engine.version changes. Raycast, Linecast and the overlap queries test the
    /// same boxes, filtered by layer mask.
    /// </summary>
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public bool isKinematic;
        public bool fixedAngle;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            Vector2 dv = force / Mathf.Max(mass, 0.0001f);
            velocity += mode == ForceMode2D.Impulse ? dv : dv * Time.fixedDeltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        // Half the box, in the world's units.
        internal virtual Vector2 Half(Vector3 scale) => Vector2.zero;
        internal virtual bool HasShape => true;

        internal void Bounds(out Vector2 min, out Vector2 max)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 c = (Vector2)transform.position + new Vector2(offset.x * scale.x, offset.y * scale.y), h = Half(scale);
            min = c - h; max = c + h;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Half(Vector3 s) => new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) / 2;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 Half(Vector3 s) => Vector2.one * radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
    }

    // Holds its points; it takes no part in contacts or queries.
    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        public int pointCount => points.Length;
        internal override bool HasShape => false;
    }

    public struct JointAngleLimits2D
    {
        public float min, max;
    }

    // Keeps its body at the connected body's position plus connectedAnchor.
    public class HingeJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public Vector2 connectedAnchor;
        public JointAngleLimits2D limits;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Rigidbody2D rigidbody;
        public Transform transform;
        public ContactPoint2D[] contacts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
        public Rigidbody2D rigidbody;
        public Transform transform;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly bool[,] ignored = new bool[32, 32];
        const float Touch = 0.01f, Friction = 0.4f;

        class Shape
        {
            public Collider2D collider;
            public Rigidbody2D body;
            public Vector2 min, max;
            public bool solved;
            public bool Dynamic => body != null && !body.isKinematic;
        }

        class Contact
        {
            public Shape a, b;
            public bool trigger;
            public Vector2 point;
        }

        static Dictionary<(Collider2D, Collider2D, bool), Contact> contacts = new Dictionary<(Collider2D, Collider2D, bool), Contact>();
        static List<Collider2D> colliders = new List<Collider2D>();
        static int collidersVersion = -1;

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
        }

        static IEnumerable<Collider2D> Colliders()
        {
            if (collidersVersion != Engine.version)
            {
                colliders = Engine.Live().OfType<Collider2D>().Where(c => c.HasShape).ToList();
                collidersVersion = Engine.version;
            }
            return colliders.Where(c => !c.Dead && c.gameObject.activeInHierarchy && c.transform.lossyScale.x != 0 && c.transform.lossyScale.y != 0);
        }

        static IEnumerable<Collider2D> Colliders(int mask) => Colliders().Where(c => (mask & 1 << c.gameObject.layer) != 0);

        internal static void Step(float dt)
        {
            var joints = Engine.Live().OfType<HingeJoint2D>().Where(j => !j.Dead && j.gameObject.activeInHierarchy).ToList();
            // A body under a hinge gets no gravity and is never pushed out of other shapes in this
            // stub, unlike Unity, where a jointed body is still simulated and collides.
            var jointed = new HashSet<Rigidbody2D>(joints.Select(j => j.GetComponent<Rigidbody2D>()));
            foreach (Rigidbody2D body in Engine.Live().OfType<Rigidbody2D>().ToList())
                if (!body.Dead && !body.isKinematic && !jointed.Contains(body) && body.gameObject.activeInHierarchy)
                {
                    body.velocity += gravity * body.gravityScale * dt;
                    Move(body, body.velocity * dt);
                }
            foreach (HingeJoint2D joint in joints)
            {
                var body = joint.GetComponent<Rigidbody2D>();
                if (body == null || joint.connectedBody == null) continue;
                // connectedAnchor is added here in world units, unlike Unity, which reads it in
                // the connected body's local space.
                Move(body, (Vector2)joint.connectedBody.transform.position + joint.connectedAnchor - (Vector2)body.transform.position);
                body.velocity = joint.connectedBody.velocity;
            }

            var shapes = Colliders().Select(c => new Shape { collider = c, body = c.attachedRigidbody }).ToList();
            foreach (Shape s in shapes) s.collider.Bounds(out s.min, out s.max);
            foreach (Shape a in shapes.Where(s => s.Dynamic && !s.collider.isTrigger && !jointed.Contains(s.body)))
            {
                foreach (Shape b in shapes)
                    if (b.body != a.body && !b.collider.isTrigger && !b.solved && !Ignored(a, b)) Solve(a, b, dt);
                a.solved = true;
            }
            foreach (Shape s in shapes) s.collider.Bounds(out s.min, out s.max);

            var now = new Dictionary<(Collider2D, Collider2D, bool), Contact>();
            shapes.Sort((p, q) => p.min.x.CompareTo(q.min.x));
            for (int i = 0; i < shapes.Count; i++)
                for (int j = i + 1; j < shapes.Count && shapes[j].min.x <= shapes[i].max.x + Touch; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    // A trigger pair is reported here even when neither collider has a
                    // Rigidbody2D, unlike Unity, which needs a body on at least one side for
                    // trigger messages.
                    if (a.body == b.body || !trigger && !a.Dynamic && !b.Dynamic || Ignored(a, b)) continue;
                    Vector2 lo = new Vector2(Mathf.Max(a.min.x, b.min.x), Mathf.Max(a.min.y, b.min.y));
                    Vector2 hi = new Vector2(Mathf.Min(a.max.x, b.max.x), Mathf.Min(a.max.y, b.max.y));
                    if (hi.x - lo.x < -Touch || hi.y - lo.y < -Touch) continue;
                    var key = a.collider.id < b.collider.id ? (a.collider, b.collider, trigger) : (b.collider, a.collider, trigger);
                    now[key] = new Contact { a = a, b = b, trigger = trigger, point = (lo + hi) / 2 };
                }
            var before = contacts;
            contacts = now;
            foreach (var pair in now) Report(pair.Value, before.ContainsKey(pair.Key) ? "Stay2D" : "Enter2D");
            foreach (var pair in before) if (!now.ContainsKey(pair.Key)) Report(pair.Value, "Exit2D");
        }

        static bool Ignored(Shape a, Shape b) => ignored[a.collider.gameObject.layer, b.collider.gameObject.layer];

        static void Move(Rigidbody2D body, Vector2 by)
        {
            body.transform.position += (Vector3)by;
        }

        // Pushes a moving body out of a fixed shape along the axis of least overlap and takes away
        // its speed into it. Two moving bodies are pushed apart along it, each by the other's share
        // of their mass, and where they close in both go on at their mass-weighted mean speed.
        static void Solve(Shape a, Shape b, float dt)
        {
            float ox = Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x);
            float oy = Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);
            if (ox <= 0 || oy <= 0) return;
            float dx = Mathf.Sign(a.min.x + a.max.x - b.min.x - b.max.x), dy = Mathf.Sign(a.min.y + a.max.y - b.min.y - b.max.y);
            Vector2 push = ox < oy ? new Vector2(dx * ox, 0) : new Vector2(0, dy * oy);
            Vector2 v = a.body.velocity;
            if (b.Dynamic)
            {
                float total = a.body.mass + b.body.mass, share = total > 0 ? b.body.mass / total : 0.5f;
                Shift(a, push * share);
                Shift(b, push * (share - 1));
                Vector2 w = b.body.velocity, mean = v + (w - v) * share;
                if ((v.x - w.x) * push.x + (v.y - w.y) * push.y < 0)
                {
                    if (ox < oy) v.x = w.x = mean.x; else v.y = w.y = mean.y;
                    a.body.velocity = v; b.body.velocity = w;
                }
                return;
            }
            Shift(a, push);
            if (push.x * v.x < 0) v.x = 0;
            if (push.y * v.y < 0) v.y = 0;
            if (push.y > 0) v.x = Mathf.Sign(v.x) * Mathf.Max(Mathf.Abs(v.x) - Friction * -gravity.y * dt, 0);
            a.body.velocity = v;
        }

        static void Shift(Shape s, Vector2 by)
        {
            Move(s.body, by);
            s.min += by; s.max += by;
        }

        static void Report(Contact c, string phase)
        {
            Tell(c.a, c.b, c, phase);
            Tell(c.b, c.a, c, phase);
        }

        // Sends the message to the shape's object and, where it differs, its body's object.
        static void Tell(Shape to, Shape other, Contact c, string phase)
        {
            object arg = c.trigger ? (object)other.collider : new Collision2D
            {
                collider = other.collider, rigidbody = other.body,
                transform = other.body != null ? other.body.transform : other.collider.transform,
                contacts = new[] { new ContactPoint2D { point = c.point } }
            };
            string message = (c.trigger ? "OnTrigger" : "OnCollision") + phase;
            var objects = new List<GameObject> { to.collider.gameObject };
            if (to.body != null && to.body.gameObject != to.collider.gameObject) objects.Add(to.body.gameObject);
            foreach (GameObject go in objects)
                foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToList()) Engine.Deliver(m, message, arg);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            var hit = new RaycastHit2D();
            float best = distance;
            foreach (Collider2D c in Colliders(layerMask))
            {
                c.Bounds(out Vector2 min, out Vector2 max);
                float tx0 = Slab(origin.x, d.x, min.x, max.x, out float tx1), ty0 = Slab(origin.y, d.y, min.y, max.y, out float ty1);
                float enter = Mathf.Max(Mathf.Max(tx0, ty0), 0), exit = Mathf.Min(tx1, ty1);
                if (enter > exit || enter > best || hit.collider != null && enter == best) continue;
                best = enter;
                Rigidbody2D body = c.attachedRigidbody;
                hit = new RaycastHit2D
                {
                    collider = c, point = origin + d * enter, rigidbody = body,
                    normal = tx0 > ty0 ? new Vector2(-Mathf.Sign(d.x), 0) : new Vector2(0, -Mathf.Sign(d.y)),
                    transform = body != null ? body.transform : c.transform
                };
            }
            return hit;
        }

        // Where a ray along one axis enters and leaves the span from lo to hi.
        static float Slab(float o, float d, float lo, float hi, out float exit)
        {
            if (Mathf.Abs(d) < 1e-7f) { bool inside = o >= lo && o <= hi; exit = inside ? Mathf.Infinity : -Mathf.Infinity; return inside ? -Mathf.Infinity : Mathf.Infinity; }
            float t0 = (lo - o) / d, t1 = (hi - o) / d;
            exit = Mathf.Max(t0, t1);
            return Mathf.Min(t0, t1);
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) => Raycast(start, end - start, (end - start).magnitude, layerMask);

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) => Colliders(layerMask).Where(c =>
        {
            c.Bounds(out Vector2 min, out Vector2 max);
            float dx = Mathf.Max(Mathf.Max(min.x - point.x, 0), point.x - max.x), dy = Mathf.Max(Mathf.Max(min.y - point.y, 0), point.y - max.y);
            return dx * dx + dy * dy <= radius * radius;
        }).ToArray();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) => OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) => OverlapCircle(point, 0, layerMask);
    }
}
