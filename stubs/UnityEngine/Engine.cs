// Stand-in for Unity's UnityEngine player loop: script messages, coroutines, invokes, cloning,
// serialized-field set-up and scenes, driven by the host calls (Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

namespace UnityEngine;

internal sealed class SceneData
{
    public string name;
    public int buildIndex;
    public bool loaded;
}

internal sealed class InvokeCall
{
    public MonoBehaviour target;
    public string method;
    public double due;
    public float rate;
}

public static class Engine
{
    private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    private const double Epsilon = 1e-5;

    /// <summary>
    /// Exceptions from script messages, coroutines and invokes are logged as in Unity, but are also
    /// kept here, unwrapped from TargetInvocationException, for the host to inspect.
    /// </summary>
    public static readonly List<Exception> Errors = new List<Exception>();

    internal static readonly List<GameObject> s_Objects = new List<GameObject>();
    internal static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();
    internal static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
    internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
    internal static SceneData s_Active;
    internal static int s_Frame;

    private static readonly List<GameObject> s_Assets = new List<GameObject>();
    private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
    private static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
    private static readonly List<string> s_SceneNames = new List<string>();
    private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
    private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
    private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    private static SceneData s_Building;
    private static int s_Defer;
    private static bool s_Stepping;

    internal static SceneData SceneForNewObjects => s_Building ?? s_Active;

    /// <summary>
    /// Unity takes scenes from its build settings; here the build index is the order of first
    /// registration, and registering a name again replaces its builder but keeps its index.
    /// </summary>
    public static void AddScene(string name, Action build)
    {
        if (!s_Builders.ContainsKey(name))
        {
            s_SceneNames.Add(name);
        }
        s_Builders[name] = build;
    }

    /// <summary>
    /// Unlike SceneManager.LoadScene in Single mode, this host call builds the scene at once
    /// without unloading others, and makes it active only when no scene is active yet.
    /// </summary>
    public static void LoadScene(string name)
    {
        SceneData scene = NewScene(name) ?? throw new ArgumentException("No scene builder named '" + name + "'");
        s_Active ??= scene;
        BuildScene(scene);
    }

    /// <summary>
    /// Unity runs its frames itself; here each call is one frame of length dt, and calling it from
    /// inside a frame throws because of the s_Stepping flag.
    /// </summary>
    public static void Step(float dt = 0.02f)
    {
        if (s_Stepping)
        {
            throw new InvalidOperationException("Engine.Step cannot be called from inside a frame");
        }
        s_Stepping = true;
        try
        {
            s_Frame++;
            Time.BeginFrame(dt);
            ProcessOperations();
            ForEachScript(null);
            // Unity runs FixedUpdate zero or several times a frame on its own fixed timestep; here
            // FixedUpdate and the 2D physics step run exactly once per Step, with Time.deltaTime,
            // and not at all while timeScale is zero.
            if (Time.timeScale > 0f)
            {
                ForEachScript("FixedUpdate");
                Physics2D.Step(Time.deltaTime);
            }
            ForEachScript("Update");
            RunCoroutines(false);
            RunInvokes();
            PlayableDirector.CheckAll();
            ForEachScript("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
        }
        finally
        {
            s_Stepping = false;
        }
    }

    /// <summary>
    /// Unity has no such call; the seconds become whole frames, rounded up with 1e-4 of slack for
    /// float error, so 1 s at 0.02 gives 50 steps and 1.01 s gives 51.
    /// </summary>
    public static void Run(float seconds, float dt = 0.02f)
    {
        for (int i = (int)Math.Ceiling(seconds / dt - 1e-4); i > 0; i--)
        {
            Step(dt);
        }
    }

    /// <summary>
    /// Unity has no such call; every object and component, live or prefab, is marked destroyed, and
    /// all engine state, including the collected Errors, is cleared.
    /// </summary>
    public static void Reset()
    {
        foreach (GameObject g in s_Objects.Concat(s_Assets).SelectMany(Tree).ToList())
        {
            g.m_Destroyed = true;
            g.m_Components.ForEach(c => c.m_Destroyed = true);
        }
        foreach (IList list in new IList[] { s_Objects, s_Assets, s_Coroutines, s_Invokes, s_Destroys, s_Operations, s_SceneNames, s_Loaded, Errors })
        {
            list.Clear();
        }
        s_Builders.Clear();
        s_Active = s_Building = null;
        s_Defer = s_Frame = 0;
        Time.Reset();
        Input.Reset();
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        Random.Reset();
        Physics2D.Reset();
        PlayableDirector.s_Playing.Clear();
        EventSystem.s_Enabled.Clear();
        Analytics.Analytics.Reset();
    }

    /// <summary>
    /// Unity fills fields from serialized data; this host call sets one by name, private or
    /// inherited, converting the value: an int becomes an enum, a GameObject given for a Component
    /// field becomes its component of that type, a Component given for a GameObject field becomes
    /// its object, and a sequence is rebuilt as the field's list or array.
    /// </summary>
    public static void SetField(object target, string name, object value)
    {
        FieldInfo f = null;
        for (Type t = target.GetType(); t != null && f == null; t = t.BaseType)
        {
            f = t.GetField(name, AllInstance);
        }
        (f ?? throw new ArgumentException("No field '" + name + "' on " + target.GetType().Name)).SetValue(target, ConvertTo(value, f.FieldType));
    }

    /// <summary>
    /// Unity prefab assets never ran; this turns a live object into one: it is unparented, its tree
    /// leaves the scene list, live components get OnDisable and lose their coroutines and invokes,
    /// but the Awake and OnEnable already sent are not undone.
    /// </summary>
    public static GameObject MakePrefab(GameObject go)
    {
        if ((object)go.m_Transform.m_Parent != null)
        {
            go.m_Transform.SetParent(null, true);
        }
        go.m_IsAsset = true;
        go.m_Scene = null;
        Tree(go).ForEach(g => s_Objects.Remove(g));
        foreach (Component c in Tree(go).SelectMany(g => g.m_Components).ToList())
        {
            Disable(c);
            (c as MonoBehaviour)?.StopAllCoroutines();
            (c as MonoBehaviour)?.CancelInvoke();
        }
        s_Assets.Remove(go);
        s_Assets.Add(go);
        return go;
    }

    internal static List<GameObject> Tree(GameObject go)
    {
        List<GameObject> list = new List<GameObject> { go };
        for (int i = 0; i < list.Count; i++)
        {
            list.AddRange(list[i].m_Transform.m_Children.Select(t => t.m_GameObject));
        }
        return list;
    }

    internal static void SyncTree(GameObject go) => Tree(go).SelectMany(g => g.m_Components).ToList().ForEach(Sync);

    // Brings a component's Awake/OnEnable/OnDisable state in line with its object and enabled flag.
    internal static void Sync(Component c)
    {
        if (s_Defer > 0 || c.m_Destroyed || (object)c.m_GameObject == null)
        {
            return;
        }
        bool active = c.m_GameObject.activeInHierarchy;
        if (active && !c.m_Awoken)
        {
            c.m_Awoken = true;
            Send(c, "Awake", null);
            if (c.m_Destroyed)
            {
                return;
            }
            active = c.m_GameObject.activeInHierarchy;
        }
        if (!active)
        {
            (c as MonoBehaviour)?.StopAllCoroutines();
        }
        bool live = active && (!(c is Behaviour b) || b.m_Enabled);
        if (live != c.m_Live)
        {
            c.m_Live = live;
            Send(c, live ? "OnEnable" : "OnDisable", null);
        }
    }

    private static void ForEachScript(string message)
    {
        foreach (Component c in s_Objects.SelectMany(g => g.m_Components).ToList())
        {
            if (c is MonoBehaviour mb && mb.m_Live && !mb.m_Destroyed)
            {
                if (!mb.m_Started)
                {
                    mb.m_Started = true;
                    Send(mb, "Start", null);
                }
                if (message != null && mb.m_Live && !mb.m_Destroyed)
                {
                    Send(mb, message, null);
                }
            }
        }
    }

    // Live objects and components on active objects, in creation order (FindObjectsOfType, Camera.main).
    internal static IEnumerable<Object> FindLive(Type type) =>
        s_Objects.Where(g => g.activeInHierarchy).ToList().SelectMany(g => g.m_Components.Cast<Object>().Prepend(g)).Where(o => type.IsInstanceOfType(o) && !o.m_Destroyed);

    internal static void ScheduleDestroy(Object obj, float delay) => s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));

    private static void RunDestroys()
    {
        int i;
        while ((i = s_Destroys.FindIndex(d => d.Value <= Time.s_Time + Epsilon)) >= 0)
        {
            Object o = s_Destroys[i].Key;
            s_Destroys.RemoveAt(i);
            DestroyNow(o);
        }
    }

    internal static void DestroyNow(Object o)
    {
        if (o.m_Destroyed)
        {
            return;
        }
        if (o is Transform)
        {
            Debug.LogError("Destroying the transform component is not allowed");
            return;
        }
        List<GameObject> tree = o is GameObject go ? Tree(go) : new List<GameObject>();
        List<Object> all = o is GameObject ? tree.SelectMany(g => g.m_Components).Cast<Object>().ToList() : new List<Object> { o };
        all.OfType<Component>().ToList().ForEach(Disable);
        foreach (Object x in all.Where(x => !(x is Component c) || c.m_Awoken))
        {
            if (x is ScriptableObject)
            {
                Send(x, "OnDisable", null);
            }
            Send(x, "OnDestroy", null);
        }
        s_Objects.RemoveAll(tree.Contains);
        s_Assets.RemoveAll(tree.Contains);
        all.Concat(tree).Append(o).ToList().ForEach(x => x.m_Destroyed = true);
        if (o is GameObject root)
        {
            root.m_Transform.m_Parent?.m_Children.Remove(root.m_Transform);
        }
        else if (o is Component comp)
        {
            comp.m_GameObject.m_Components.Remove(comp);
        }
    }

    private static void Disable(Component c)
    {
        if (c.m_Live)
        {
            c.m_Live = false;
            Send(c, "OnDisable", null);
        }
    }

    private static MethodInfo FindMethod(Type type, string name)
    {
        if (s_Methods.TryGetValue((type, name), out MethodInfo found))
        {
            return found;
        }
        for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
        {
            found = t.GetMethods(AllInstance).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
        }
        return s_Methods[(type, name)] = found;
    }

    internal static object CallByName(Object target, string name, object arg, bool startCoroutine)
    {
        MethodInfo m = FindMethod(target.GetType(), name);
        object result = null;
        try
        {
            result = m?.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
        }
        catch (Exception e)
        {
            LogException(e);
        }
        if (startCoroutine && result is IEnumerator routine && target is MonoBehaviour mb)
        {
            StartCoroutine(mb, routine, null);
        }
        return result;
    }

    // Sends a script message (by name, private and inherited methods too) to a MonoBehaviour or ScriptableObject.
    internal static void Send(Object target, string message, object arg)
    {
        if (target is MonoBehaviour || target is ScriptableObject)
        {
            CallByName(target, message, arg, true);
        }
    }

    internal static void LogException(Exception e)
    {
        e = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
        Errors.Add(e);
        Debug.LogException(e);
    }

    internal static void Try(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            LogException(e);
        }
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
    {
        if (routine == null || !owner.m_GameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive or the routine is null");
            return null;
        }
        Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
        s_Coroutines.Add(co);
        Advance(co);
        return co;
    }

    internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match) =>
        s_Coroutines.Where(co => ReferenceEquals(co.m_Owner, owner) && match(co)).ToList().ForEach(co => co.m_Done = true);

    private static void Advance(Coroutine co)
    {
        bool more = false;
        try
        {
            more = !co.m_Done && co.m_Routine.MoveNext();
        }
        catch (Exception e)
        {
            LogException(e);
        }
        if (co.m_Done)
        {
            return;
        }
        if (!more)
        {
            co.m_Done = true;
            Coroutine next = co.m_Continuation;
            if (next != null && !next.m_Done && ReferenceEquals(next.m_Wait, co) && !next.m_Owner.m_Destroyed)
            {
                Advance(next);
            }
            return;
        }
        object wait = co.m_Routine.Current;
        co.m_YieldFrame = s_Frame;
        if (wait is IEnumerator nested)
        {
            wait = StartCoroutine(co.m_Owner, nested, null);
        }
        co.m_Wait = wait;
        if (wait is WaitForSeconds w)
        {
            co.m_ResumeAt = Time.s_Time + w.m_Seconds;
        }
        else if (wait is Coroutine child && !child.m_Done)
        {
            child.m_Continuation = co;
        }
    }

    private static void RunCoroutines(bool endOfFrame)
    {
        foreach (Coroutine co in s_Coroutines.ToList())
        {
            if (co.m_Done || co.m_Owner.m_Destroyed)
            {
                co.m_Done = true;
                continue;
            }
            object w = co.m_Wait;
            bool ready = w is WaitForEndOfFrame ? endOfFrame
                : endOfFrame || co.m_YieldFrame >= s_Frame ? false
                : w is WaitForSeconds ? Time.s_Time + Epsilon >= co.m_ResumeAt
                : w is AsyncOperation op ? op.isDone
                : !(w is Coroutine child) || child.m_Done;
            if (ready)
            {
                Advance(co);
            }
        }
        s_Coroutines.RemoveAll(c => c.m_Done);
    }

    internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate) =>
        s_Invokes.Add(new InvokeCall { target = target, method = method, due = Time.s_Time + time, rate = rate });

    private static void RunInvokes()
    {
        foreach (InvokeCall call in s_Invokes.ToList())
        {
            if (!s_Invokes.Contains(call) || Time.s_Time + Epsilon < call.due)
            {
                continue;
            }
            bool missing = FindMethod(call.target.GetType(), call.method) == null;
            if (call.rate > 0f && !missing && !call.target.m_Destroyed)
            {
                call.due += call.rate;
            }
            else
            {
                s_Invokes.Remove(call);
            }
            if (missing)
            {
                Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called.");
            }
            else if (!call.target.m_Destroyed)
            {
                CallByName(call.target, call.method, null, false);
            }
        }
    }

    internal static SceneData NewScene(string name) => s_SceneNames.Contains(name) ? new SceneData { name = name, buildIndex = s_SceneNames.IndexOf(name) } : null;

    // Runs a builder with Awake/OnEnable held back, as scene loading does, then catches up every object.
    private static void BuildScene(SceneData scene)
    {
        scene.loaded = true;
        s_Loaded.Add(scene);
        SceneData previous = s_Building;
        s_Building = scene;
        s_Defer++;
        try
        {
            s_Builders[scene.name]();
        }
        finally
        {
            s_Building = previous;
            if (--s_Defer == 0)
            {
                s_Objects.SelectMany(g => g.m_Components).ToList().ForEach(Sync);
            }
        }
    }

    internal static void UnloadNow(SceneData scene)
    {
        s_Objects.Where(g => (object)g.m_Transform.m_Parent == null && g.m_Scene == scene).ToList().ForEach(DestroyNow);
        scene.loaded = false;
        s_Loaded.Remove(scene);
        s_Active = s_Active == scene ? s_Loaded.FirstOrDefault() : s_Active;
    }

    private static void ProcessOperations()
    {
        foreach (AsyncOperation op in s_Operations.ToList())
        {
            if (op.m_Frame >= s_Frame)
            {
                return;
            }
            if (!op.m_Unload && !op.allowSceneActivation)
            {
                op.progress = 0.9f;
                return;
            }
            s_Operations.Remove(op);
            try
            {
                if (op.m_Unload)
                {
                    UnloadNow(op.m_Scene);
                }
                else
                {
                    if (op.m_Mode == LoadSceneMode.Single)
                    {
                        s_Loaded.ToList().ForEach(UnloadNow);
                        s_Active = op.m_Scene;
                    }
                    BuildScene(op.m_Scene);
                }
            }
            finally
            {
                op.progress = 1f;
                op.isDone = true;
            }
        }
    }

    internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
    {
        if (original == null)
        {
            throw new ArgumentException("The Object you want to instantiate is null.");
        }
        Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
        if (source == null)
        {
            Object copy = original.CloneRaw();
            RemapFields(copy, map);
            Send(copy, "Awake", null);
            Send(copy, "OnEnable", null);
            return copy;
        }
        List<GameObject> created = new List<GameObject>();
        GameObject root = CloneTree(source, map, created);
        foreach (Component c in created.SelectMany(g => g.m_Components))
        {
            RemapFields(c, map);
            c.OnCloned();
        }
        root.m_Name = source.m_Name + "(Clone)";
        root.m_Scene = SceneForNewObjects;
        Transform rt = root.m_Transform;
        if ((object)parent != null)
        {
            rt.m_Parent = parent;
            parent.m_Children.Add(rt);
        }
        if (position.HasValue)
        {
            rt.position = position.Value;
            rt.localRotation = rotation.Value;
        }
        else if ((object)parent == null || worldStays)
        {
            rt.position = source.m_Transform.position;
        }
        s_Objects.AddRange(created);
        SyncTree(root);
        return (Object)map[original];
    }

    private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<GameObject> created)
    {
        GameObject go = (GameObject)source.CloneRaw();
        go.m_IsAsset = false;
        go.m_Components = new List<Component>();
        map[source] = go;
        created.Add(go);
        foreach (Component c in source.m_Components)
        {
            Component copy = (Component)c.CloneRaw();
            copy.m_GameObject = go;
            copy.m_Awoken = copy.m_Live = copy.m_Started = false;
            go.m_Components.Add(copy);
            map[c] = copy;
            if (copy is Transform t)
            {
                go.m_Transform = t;
                t.m_Children = new List<Transform>();
            }
        }
        foreach (Transform child in source.m_Transform.m_Children)
        {
            Transform ct = CloneTree(child.m_GameObject, map, created).m_Transform;
            ct.m_Parent = go.m_Transform;
            go.m_Transform.m_Children.Add(ct);
        }
        return go;
    }

    // Copies lists, arrays and serialized [Serializable] objects, pointing references into the cloned hierarchy at the copies.
    private static void RemapFields(object target, Dictionary<object, object> map)
    {
        for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
            && t != typeof(Transform) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(AllInstance))
            {
                f.SetValue(target, CopyValue(f.GetValue(target), IsSerialized(f), map, 0));
            }
        }
    }

    private static object CopyValue(object v, bool serialized, Dictionary<object, object> map, int depth)
    {
        if (v == null || v is Delegate)
        {
            return null;
        }
        if (v is Object o)
        {
            return map.TryGetValue(o, out object mapped) ? mapped : o;
        }
        Type type = v.GetType();
        if (v is Array a && a.Rank == 1)
        {
            Array b = Array.CreateInstance(type.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++)
            {
                b.SetValue(CopyValue(a.GetValue(i), serialized, map, depth + 1), i);
            }
            return b;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            IList list = (IList)Activator.CreateInstance(type);
            foreach (object item in (IList)v)
            {
                list.Add(CopyValue(item, serialized, map, depth + 1));
            }
            return list;
        }
        if (!serialized || depth >= 10 || !IsSerializableClass(type))
        {
            return v;
        }
        object copy = s_MemberwiseClone.Invoke(v, null);
        for (Type t = type; t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(AllInstance))
            {
                f.SetValue(copy, CopyValue(f.GetValue(copy), IsSerialized(f), map, depth + 1));
            }
        }
        return copy;
    }

    private static bool IsSerialized(FieldInfo f) =>
        !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
        && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

    private static bool IsSerializableClass(Type t) =>
        t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
        && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
        && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal)
        && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

    // Unity's serializer never leaves a serialized string, list, array or [Serializable] object null.
    internal static void InitSerializedFields(object target, int depth)
    {
        for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(AllInstance).Where(f => IsSerialized(f) && f.GetValue(target) == null))
            {
                Type ft = f.FieldType;
                object v = ft == typeof(string) ? ""
                    : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
                    : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(ft)
                    : depth < 7 && IsSerializableClass(ft) ? Activator.CreateInstance(ft, true) : null;
                if (v != null && !(v is string) && !(v is IList))
                {
                    InitSerializedFields(v, depth + 1);
                }
                f.SetValue(target, v);
            }
        }
    }

    private static object ConvertTo(object v, Type to)
    {
        if (v == null || to.IsInstanceOfType(v))
        {
            return v;
        }
        if (to.IsEnum)
        {
            return Enum.ToObject(to, v);
        }
        if (v is GameObject go && typeof(Component).IsAssignableFrom(to))
        {
            return go.GetComponent(to);
        }
        if (v is Component c && to == typeof(GameObject))
        {
            return c.gameObject;
        }
        Type element = to.IsArray ? to.GetElementType()
            : to.IsGenericType && to.GetGenericTypeDefinition() == typeof(List<>) ? to.GetGenericArguments()[0] : null;
        if (element != null && v is IEnumerable items && !(v is string))
        {
            IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (object x in items)
            {
                list.Add(ConvertTo(x, element));
            }
            return to.IsArray ? list.GetType().GetMethod("ToArray").Invoke(list, null) : list;
        }
        MethodInfo op = to.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(v.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
            .FirstOrDefault(m => (m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsInstanceOfType(v));
        return op != null ? op.Invoke(null, new[] { v }) : Convert.ChangeType(v, to, CultureInfo.InvariantCulture);
    }
}
