// Stand-in for Unity's UnityEngine 2D physics: bodies move by MovePosition or velocity, circle and
// axis-aligned box colliders send enter/exit messages and answer raycasts; nothing is pushed. Only
// what the game calls, plus the host calls (Engine).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public sealed class Rigidbody2D : Component
    {
        internal Vector2? m_Move;
        public Vector2 velocity;
        public RigidbodyConstraints2D constraints;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void MovePosition(Vector2 position)
        {
            m_Move = position;
        }

        internal override void OnCloned()
        {
            m_Move = null;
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
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        internal Vector2 Center
        {
            get { return (Vector2)transform.position + offset; }
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal Collider2D m_OtherCollider;

        public Collider2D collider { get { return m_Collider; } }
        public Collider2D otherCollider { get { return m_OtherCollider; } }
        public Rigidbody2D rigidbody { get { return m_Collider.attachedRigidbody; } }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : m_Collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        public Vector2 point;
        public float distance;

        public Collider2D collider { get { return m_Collider; } }
        public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

        public Transform transform
        {
            get
            {
                Rigidbody2D rb = rigidbody;
                return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null;
            }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.m_Collider != null;
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private sealed class Contact
        {
            public Collider2D a;
            public Collider2D b;
            public bool trigger;
        }

        private static readonly Dictionary<(int, int), Contact> s_Contacts = new Dictionary<(int, int), Contact>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default(RaycastHit2D);
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 d = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && Cast(c, origin, d, out float t) && t <= distance)
                {
                    hits.Add(new RaycastHit2D { m_Collider = c, point = origin + d * t, distance = t });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        private static List<Collider2D> LiveColliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in Engine.s_Objects)
            {
                if (go.activeInHierarchy)
                {
                    list.AddRange(go.m_Components.OfType<Collider2D>().Where(c => c.m_Enabled && !c.m_Destroyed));
                }
            }
            return list;
        }

        private static bool Valid(Collider2D c)
        {
            return !c.m_Destroyed && c.m_Enabled && c.gameObject.activeInHierarchy;
        }

        private static bool Cast(Collider2D c, Vector2 o, Vector2 d, out float t)
        {
            t = 0f;
            if (c is CircleCollider2D circle)
            {
                Vector2 m = o - circle.Center;
                float cc = m.sqrMagnitude - circle.radius * circle.radius;
                if (cc <= 0f)
                {
                    return true;
                }
                float b = Vector2.Dot(m, d);
                float disc = b * b - cc;
                if (b > 0f || disc < 0f)
                {
                    return false;
                }
                t = -b - (float)Math.Sqrt(disc);
                return true;
            }
            if (c is BoxCollider2D box)
            {
                Vector2 min = box.Center - box.size * 0.5f, max = box.Center + box.size * 0.5f;
                float near = 0f, far = float.PositiveInfinity;
                for (int axis = 0; axis < 2; axis++)
                {
                    float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y;
                    float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                    if (Math.Abs(da) < 1e-12f)
                    {
                        if (oa < lo || oa > hi)
                        {
                            return false;
                        }
                        continue;
                    }
                    float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                t = near;
                return near <= far;
            }
            return false;
        }

        private static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (a is BoxCollider2D && b is CircleCollider2D)
            {
                return Overlaps(b, a);
            }
            if (a is CircleCollider2D ca)
            {
                if (b is CircleCollider2D cb)
                {
                    float r = ca.radius + cb.radius;
                    return (ca.Center - cb.Center).sqrMagnitude < r * r;
                }
                if (b is BoxCollider2D bb)
                {
                    Vector2 c = ca.Center, h = bb.size * 0.5f, bc = bb.Center;
                    Vector2 closest = new Vector2(Mathf.Clamp(c.x, bc.x - h.x, bc.x + h.x), Mathf.Clamp(c.y, bc.y - h.y, bc.y + h.y));
                    return (c - closest).sqrMagnitude < ca.radius * ca.radius;
                }
            }
            if (a is BoxCollider2D ba && b is BoxCollider2D bb2)
            {
                Vector2 d = ba.Center - bb2.Center;
                return Math.Abs(d.x) < (ba.size.x + bb2.size.x) * 0.5f && Math.Abs(d.y) < (ba.size.y + bb2.size.y) * 0.5f;
            }
            return false;
        }

        internal static void Step(float dt)
        {
            foreach (GameObject go in Engine.s_Objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Rigidbody2D rb in go.m_Components.OfType<Rigidbody2D>())
                {
                    Vector3 p = rb.transform.position;
                    Vector2 target = rb.m_Move ?? (Vector2)p + rb.velocity * dt;
                    rb.m_Move = null;
                    if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
                    {
                        target.x = p.x;
                    }
                    if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
                    {
                        target.y = p.y;
                    }
                    rb.transform.position = new Vector3(target.x, target.y, p.z);
                }
            }

            List<Collider2D> colliders = LiveColliders();
            HashSet<(int, int)> touching = new HashSet<(int, int)>();
            List<Contact> enters = new List<Contact>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (ReferenceEquals(a.gameObject, b.gameObject) || !Overlaps(a, b))
                    {
                        continue;
                    }
                    (int, int) key = a.m_Id < b.m_Id ? (a.m_Id, b.m_Id) : (b.m_Id, a.m_Id);
                    touching.Add(key);
                    if (!s_Contacts.ContainsKey(key))
                    {
                        Contact contact = new Contact { a = a, b = b, trigger = a.isTrigger || b.isTrigger };
                        s_Contacts[key] = contact;
                        enters.Add(contact);
                    }
                }
            }
            foreach (KeyValuePair<(int, int), Contact> kv in s_Contacts.ToArray())
            {
                if (!touching.Contains(kv.Key))
                {
                    s_Contacts.Remove(kv.Key);
                    if (Valid(kv.Value.a) && Valid(kv.Value.b))
                    {
                        Notify(kv.Value, false);
                    }
                }
            }
            enters.ForEach(c => Notify(c, true));
        }

        private static void Notify(Contact c, bool enter)
        {
            string message = c.trigger ? (enter ? "OnTriggerEnter2D" : "OnTriggerExit2D") : (enter ? "OnCollisionEnter2D" : "OnCollisionExit2D");
            Deliver(c.a, c.b, message, c.trigger);
            Deliver(c.b, c.a, message, c.trigger);
        }

        private static void Deliver(Collider2D self, Collider2D other, string message, bool trigger)
        {
            object arg = trigger ? (object)other : new Collision2D { m_Collider = other, m_OtherCollider = self };
            Send(self.gameObject, message, arg);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.gameObject, self.gameObject))
            {
                Send(rb.gameObject, message, arg);
            }
        }

        private static void Send(GameObject go, string message, object arg)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_Destroyed && !go.m_Destroyed)
                {
                    Engine.Send(c, message, arg);
                }
            }
        }

        internal static void Reset()
        {
            s_Contacts.Clear();
        }
    }
}
