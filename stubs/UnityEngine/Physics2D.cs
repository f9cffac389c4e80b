// Stand-in for Unity's UnityEngine 2D physics: bodies move by MovePosition or velocity, circle and
// axis-aligned box colliders send enter/exit messages and answer raycasts; nothing is pushed. Only
// what the game calls, plus the host calls (Engine).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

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

    public float gravityScale = 1f;

    public Vector2 position
    {
        get => transform.position;
        set => transform.position = new Vector3(value.x, value.y, transform.position.z);
    }

    public void MovePosition(Vector2 position) => m_Move = position;
    internal override void OnCloned() => m_Move = null;
}

public class Collider2D : Behaviour
{
    public bool isTrigger;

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

    /// <summary>
    /// Shapes sit exactly at the transform's position, with no collider offset, and size and radius
    /// are neither scaled nor rotated by the transform, unlike Unity, where both apply.
    /// </summary>
    internal Vector2 Center => transform.position;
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

    public Collider2D collider => m_Collider;
    public Collider2D otherCollider => m_OtherCollider;
    public GameObject gameObject => m_Collider.attachedRigidbody?.gameObject ?? m_Collider.gameObject;
    public Transform transform => gameObject.transform;
}

public struct RaycastHit2D
{
    internal Collider2D m_Collider;
    public Vector2 point;
    public float distance;

    public Collider2D collider => m_Collider;
    public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    public Transform transform => rigidbody != null ? rigidbody.transform : m_Collider != null ? m_Collider.transform : null;
    public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
}

public static class Physics2D
{
    public const int DefaultRaycastLayers = ~(1 << 2);

    private sealed record Contact(Collider2D a, Collider2D b, bool trigger);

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

    private static List<Collider2D> LiveColliders() => Engine.s_Objects.SelectMany(g => g.m_Components).OfType<Collider2D>().Where(Valid).ToList();
    private static bool Valid(Collider2D c) => !c.m_Destroyed && c.m_Enabled && c.gameObject.activeInHierarchy;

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
            foreach ((float oa, float da, float lo, float hi) in new[] { (o.x, d.x, min.x, max.x), (o.y, d.y, min.y, max.y) })
            {
                if (Math.Abs(da) < 1e-12f && (oa < lo || oa > hi))
                {
                    return false;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                near = Math.Abs(da) < 1e-12f ? near : Math.Max(near, Math.Min(t1, t2));
                far = Math.Abs(da) < 1e-12f ? far : Math.Min(far, Math.Max(t1, t2));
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
        foreach (Rigidbody2D rb in Engine.s_Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components).OfType<Rigidbody2D>().ToList())
        {
            Vector3 p = rb.transform.position;
            // Velocity is applied as set and never changed: gravityScale is not read and nothing
            // pulls a body down, whereas in Unity a dynamic Rigidbody2D with a non-zero
            // gravityScale falls under gravity.
            Vector2 to = rb.m_Move ?? (Vector2)p + rb.velocity * dt;
            rb.m_Move = null;
            bool fixedX = (rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0, fixedY = (rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0;
            rb.transform.position = new Vector3(fixedX ? p.x : to.x, fixedY ? p.y : to.y, p.z);
        }

        List<Collider2D> colliders = LiveColliders();
        HashSet<(int, int)> touching = new HashSet<(int, int)>();
        List<Contact> enters = new List<Contact>();
        for (int i = 0; i < colliders.Count; i++)
        {
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider2D a = colliders[i], b = colliders[j];
                // Any two overlapping colliders on different objects form a contact here, even
                // when neither has a Rigidbody2D, while Unity reports no contacts between two
                // colliders that both lack a Rigidbody2D.
                if (ReferenceEquals(a.gameObject, b.gameObject) || !Overlaps(a, b) || (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody))
                {
                    continue;
                }
                (int, int) key = a.m_Id < b.m_Id ? (a.m_Id, b.m_Id) : (b.m_Id, a.m_Id);
                touching.Add(key);
                if (!s_Contacts.ContainsKey(key))
                {
                    enters.Add(s_Contacts[key] = new Contact(a, b, a.isTrigger || b.isTrigger));
                }
            }
        }
        foreach (KeyValuePair<(int, int), Contact> kv in s_Contacts.ToArray())
        {
            if (!touching.Contains(kv.Key))
            {
                s_Contacts.Remove(kv.Key);
                // A contact that ends because either collider was destroyed, disabled or made
                // inactive gets no exit message here, while Unity by default
                // (Physics2D.callbacksOnDisable) still sends the exit callback.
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

    // Scripts get these messages even when disabled, as in Unity.
    private static void Send(GameObject go, string message, object arg)
    {
        foreach (Component c in go.m_Components.ToArray().Where(c => !c.m_Destroyed && !go.m_Destroyed))
        {
            Engine.Send(c, message, arg);
        }
    }

    internal static void Reset() => s_Contacts.Clear();
}
