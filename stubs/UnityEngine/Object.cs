// Stand-in for Unity's UnityEngine objects, GameObject, components, Transform, attributes and
// yield instructions: only what the game calls, plus the host calls (Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    private static int s_NextId;
    internal int m_Id = ++s_NextId;
    internal bool m_Destroyed;
    internal string m_Name = "";

    // A component's name is its object's name.
    public string name
    {
        get => ((this as Component)?.m_GameObject ?? this).m_Name;
        set => ((this as Component)?.m_GameObject ?? this).m_Name = value;
    }

    public int GetInstanceID() => m_Id;

    internal Object CloneRaw()
    {
        Object o = (Object)MemberwiseClone();
        o.m_Id = ++s_NextId;
        o.m_Destroyed = false;
        return o;
    }

    private static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;

    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;
    public override int GetHashCode() => m_Id;
    public override string ToString() => name + " (" + GetType().FullName + ")";

    public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null, null);
    public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Engine.Clone(original, parent, instantiateInWorldSpace, null, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, false, position, rotation);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, position, rotation);

    public static void Destroy(Object obj) => Destroy(obj, 0f);

    public static void Destroy(Object obj, float t)
    {
        if (!IsNull(obj))
        {
            Engine.ScheduleDestroy(obj, t);
        }
    }

    public static T FindObjectOfType<T>() where T : Object => (T)Engine.FindLive(typeof(T)).FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindLive(typeof(T)).Cast<T>().ToArray();
}

public sealed class GameObject : Object
{
    internal List<Component> m_Components = new List<Component>();
    internal Transform m_Transform;
    internal bool m_ActiveSelf = true;
    internal bool m_IsAsset;
    internal SceneData m_Scene;

    public string tag = "Untagged";
    public int layer;

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name)
    {
        m_Name = name;
        m_Transform = new Transform { m_GameObject = this };
        m_Components.Add(m_Transform);
        m_Scene = Engine.SceneForNewObjects;
        Engine.s_Objects.Add(this);
    }

    public Transform transform => m_Transform;
    public GameObject gameObject => this;
    public Scene scene => new Scene(m_Transform.root.m_GameObject.m_Scene);
    public bool activeSelf => m_ActiveSelf;

    public bool activeInHierarchy =>
        !m_Destroyed && m_ActiveSelf && !m_IsAsset && ((object)m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (m_ActiveSelf != value)
        {
            m_ActiveSelf = value;
            Engine.SyncTree(this);
        }
    }

    /// <summary>
    /// A name containing '/' is matched literally against object names here, while Unity treats it
    /// as a path through the hierarchy.
    /// </summary>
    public static GameObject Find(string name) => Engine.FindLive(typeof(GameObject)).Cast<GameObject>().FirstOrDefault(g => g.m_Name == name);

    public bool CompareTag(string t) => tag == t;
    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
        Engine.Tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.m_Components).Where(type.IsInstanceOfType).ToArray();

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
        {
            Debug.LogError("AddComponent: cannot add " + type.Name);
            return null;
        }
        Component c = (Component)Activator.CreateInstance(type, true);
        c.m_GameObject = this;
        if (c is MonoBehaviour)
        {
            Engine.InitSerializedFields(c, 0);
        }
        m_Components.Add(c);
        Engine.Sync(c);
        return c;
    }
}

public class Component : Object
{
    internal GameObject m_GameObject;
    internal bool m_Awoken;
    internal bool m_Live;
    internal bool m_Started;

    public GameObject gameObject => m_GameObject;
    public Transform transform => m_GameObject?.m_Transform;

    public string tag
    {
        get => m_GameObject.tag;
        set => m_GameObject.tag = value;
    }

    public bool CompareTag(string t) => m_GameObject.tag == t;
    public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_GameObject.GetComponentsInChildren(type, includeInactive);

    internal virtual void OnCloned()
    {
    }
}

public class Behaviour : Component
{
    internal bool m_Enabled = true;

    public bool enabled
    {
        get => m_Enabled;
        set
        {
            if (m_Enabled != value)
            {
                m_Enabled = value;
                Engine.Sync(this);
            }
        }
    }

    public bool isActiveAndEnabled => m_Live;
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
    public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

    public Coroutine StartCoroutine(string methodName, object value)
    {
        if (Engine.CallByName(this, methodName, value, false) is IEnumerator e)
        {
            return Engine.StartCoroutine(this, e, methodName);
        }
        Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
        return null;
    }

    public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.m_MethodName == methodName);
    public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => ReferenceEquals(c.m_Routine, routine));
    public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => ReferenceEquals(c, routine));
    public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);
    public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
    public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
    public void CancelInvoke() => Engine.s_Invokes.RemoveAll(i => ReferenceEquals(i.target, this));
    public void CancelInvoke(string methodName) => Engine.s_Invokes.RemoveAll(i => ReferenceEquals(i.target, this) && i.method == methodName);
}

public class ScriptableObject : Object
{
    public ScriptableObject()
    {
        Engine.InitSerializedFields(this, 0);
    }

    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

    public static ScriptableObject CreateInstance(Type type)
    {
        ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
        Engine.Send(so, "Awake", null);
        Engine.Send(so, "OnEnable", null);
        return so;
    }
}

public class Transform : Component, IEnumerable
{
    internal Transform m_Parent;
    internal List<Transform> m_Children = new List<Transform>();
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;
    public Quaternion localRotation = Quaternion.identity;

    internal Transform()
    {
    }

    public Vector3 position
    {
        // World position is only the sum of local positions up the chain; parent rotation and
        // scale are not applied, unlike Unity's full parent transform.
        get => (object)m_Parent == null ? localPosition : m_Parent.position + localPosition;
        set => localPosition = (object)m_Parent == null ? value : value - m_Parent.position;
    }

    public Quaternion rotation
    {
        // Gives the local rotation even under a parent, whereas Unity's rotation is the world
        // rotation combined through every parent.
        get => localRotation;
        set => localRotation = value;
    }

    public Vector3 up
    {
        get
        {
            Quaternion q = localRotation;
            return new Vector3(2f * (q.x * q.y - q.w * q.z), 1f - 2f * (q.x * q.x + q.z * q.z), 2f * (q.y * q.z + q.w * q.x));
        }
        // Only the x and y parts of value count and the result is a pure rotation about z
        // (identity when both are near zero); Unity sets rotation to
        // Quaternion.FromToRotation(Vector3.up, value), which also tilts toward a z part.
        set
        {
            double half = value.x * value.x + value.y * value.y < 1e-12f ? 0.0 : Math.Atan2(-value.x, value.y) * 0.5;
            localRotation = new Quaternion(0f, 0f, (float)Math.Sin(half), (float)Math.Cos(half));
        }
    }

    public Transform parent
    {
        get => m_Parent;
        set => SetParent(value, true);
    }

    public Transform root => (object)m_Parent == null ? this : m_Parent.root;
    public int childCount => m_Children.Count;
    public Transform GetChild(int index) => m_Children[index];
    public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();
    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (ReferenceEquals(p, m_Parent))
        {
            return;
        }
        if ((object)p != null && Engine.Tree(m_GameObject).Contains(p.m_GameObject))
        {
            Debug.LogError("SetParent: a transform cannot be parented to its own child");
            return;
        }
        Vector3 world = position;
        SceneData scene = root.m_GameObject.m_Scene;
        m_Parent?.m_Children.Remove(this);
        m_Parent = p;
        if ((object)p != null)
        {
            p.m_Children.Add(this);
        }
        else
        {
            m_GameObject.m_Scene = scene;
        }
        // Only world position is kept; world rotation and scale are not recomputed as Unity does
        // when worldPositionStays is true.
        if (worldPositionStays)
        {
            position = world;
        }
        Engine.SyncTree(m_GameObject);
    }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header)
    {
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class TextAreaAttribute : Attribute
{
}

public class YieldInstruction
{
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour m_Owner;
    internal IEnumerator m_Routine;
    internal string m_MethodName;
    internal bool m_Done;
    internal object m_Wait;
    internal double m_ResumeAt;
    internal int m_YieldFrame;
    internal Coroutine m_Continuation;
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float m_Seconds;

    public WaitForSeconds(float seconds)
    {
        m_Seconds = seconds;
    }
}

public sealed class WaitForEndOfFrame : YieldInstruction
{
}

public class AsyncOperation : YieldInstruction
{
    internal int m_Frame;
    internal SceneData m_Scene;
    internal bool m_Unload;
    internal LoadSceneMode m_Mode;

    public float progress { get; internal set; }
    public bool isDone { get; internal set; }
    public bool allowSceneActivation { get; set; } = true;
}
