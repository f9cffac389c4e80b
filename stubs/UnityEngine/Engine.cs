// Stand-in for Unity's UnityEngine player loop: script messages, coroutines, invokes, cloning,
// serialized-field set-up and scenes, driven by the host calls (Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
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

        internal static SceneData SceneForNewObjects
        {
            get { return s_Building ?? s_Active; }
        }

        // ---- Host API ----

        public static void AddScene(string name, Action build)
        {
            if (!s_Builders.ContainsKey(name))
            {
                s_SceneNames.Add(name);
            }
            s_Builders[name] = build;
        }

        public static void LoadScene(string name)
        {
            SceneData scene = NewScene(name) ?? throw new ArgumentException("No scene builder named '" + name + "'");
            if (s_Active == null)
            {
                s_Active = scene;
            }
            BuildScene(scene);
        }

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
                if (Time.timeScale > 0f)
                {
                    ForEachScript("FixedUpdate");
                    Physics2D.Step(Time.deltaTime);
                }
                ForEachScript("Update");
                RunCoroutines(false);
                RunInvokes();
                PlayableDirector.CheckAll();
                RunCoroutines(true);
                RunDestroys();
            }
            finally
            {
                s_Stepping = false;
            }
        }

        public static void Run(float seconds, float dt = 0.02f)
        {
            int steps = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < steps; i++)
            {
                Step(dt);
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in s_Objects.Concat(s_Assets).ToArray())
            {
                foreach (GameObject g in Tree(go))
                {
                    g.m_Destroyed = true;
                    g.m_Components.ForEach(c => c.m_Destroyed = true);
                }
            }
            s_Objects.Clear();
            s_Assets.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_Operations.Clear();
            s_SceneNames.Clear();
            s_Builders.Clear();
            s_Loaded.Clear();
            s_Active = null;
            s_Building = null;
            s_Defer = 0;
            s_Frame = 0;
            Errors.Clear();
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

        public static void SetField(object target, string name, object value)
        {
            FieldInfo f = null;
            for (Type t = target.GetType(); t != null && f == null; t = t.BaseType)
            {
                f = t.GetField(name, AllInstance);
            }
            if (f == null)
            {
                throw new ArgumentException("No field '" + name + "' on " + target.GetType().Name);
            }
            f.SetValue(target, ConvertTo(value, f.FieldType));
        }

        public static void MakePrefab(GameObject go)
        {
            if ((object)go.m_Transform.m_Parent != null)
            {
                go.m_Transform.SetParent(null, true);
            }
            go.m_IsAsset = true;
            go.m_Scene = null;
            foreach (GameObject g in Tree(go))
            {
                s_Objects.Remove(g);
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_Live)
                    {
                        c.m_Live = false;
                        Send(c, "OnDisable", null);
                    }
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb, x => true);
                        mb.CancelInvoke();
                    }
                }
            }
            if (!s_Assets.Contains(go))
            {
                s_Assets.Add(go);
            }
        }

        // ---- Life cycle ----

        internal static List<GameObject> Tree(GameObject go)
        {
            List<GameObject> list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
            {
                list.AddRange(list[i].m_Transform.m_Children.Select(t => t.m_GameObject));
            }
            return list;
        }

        internal static void SyncTree(GameObject go)
        {
            if (s_Defer == 0 && !go.m_Destroyed)
            {
                foreach (GameObject g in Tree(go))
                {
                    g.m_Components.ToArray().ToList().ForEach(Sync);
                }
            }
        }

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
            if (!active && c is MonoBehaviour mb)
            {
                StopCoroutines(mb, x => true);
            }
            bool live = active && (!(c is Behaviour b) || b.m_Enabled);
            if (live != c.m_Live)
            {
                c.m_Live = live;
                Send(c, live ? "OnEnable" : "OnDisable", null);
            }
        }

        private static void SyncAll()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    Sync(c);
                }
            }
        }

        private static void ForEachScript(string message)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                foreach (Component c in go.m_Components.ToArray())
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
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
        }

        private static void RunDestroys()
        {
            while (true)
            {
                int i = s_Destroys.FindIndex(d => d.Value <= Time.s_Time + 1e-5);
                if (i < 0)
                {
                    return;
                }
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
            if (o is GameObject go)
            {
                List<GameObject> tree = Tree(go);
                List<Component> all = tree.SelectMany(g => g.m_Components).ToList();
                foreach (Component c in all.Where(c => c.m_Live))
                {
                    c.m_Live = false;
                    Send(c, "OnDisable", null);
                }
                foreach (Component c in all.Where(c => c.m_Awoken))
                {
                    Send(c, "OnDestroy", null);
                }
                foreach (GameObject g in tree)
                {
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                    s_Assets.Remove(g);
                }
                all.ForEach(c => c.m_Destroyed = true);
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead");
            }
            else if (o is Component c)
            {
                if (c.m_Live)
                {
                    c.m_Live = false;
                    Send(c, "OnDisable", null);
                }
                if (c.m_Awoken)
                {
                    Send(c, "OnDestroy", null);
                }
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                Send(o, "OnDisable", null);
                Send(o, "OnDestroy", null);
                o.m_Destroyed = true;
            }
        }

        // ---- Messages ----

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(AllInstance).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
            }
            s_Methods[(type, name)] = found;
            return found;
        }

        internal static object CallByName(Object target, string name, object arg, bool startCoroutine)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null)
            {
                return null;
            }
            object result = null;
            try
            {
                result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (Exception e)
            {
                LogException(e);
            }
            if (startCoroutine && result is IEnumerator e2 && target is MonoBehaviour mb)
            {
                StartCoroutine(mb, e2, null);
            }
            return result;
        }

        internal static void Send(Object target, string message, object arg)
        {
            if (target is MonoBehaviour || target is ScriptableObject)
            {
                CallByName(target, message, arg, true);
            }
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null)
            {
                e = t.InnerException;
            }
            Errors.Add(e);
            Debug.LogException(e);
        }

        internal static void Raise<T>(Action<T> handler, T arg)
        {
            try
            {
                handler?.Invoke(arg);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        // ---- Coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (ReferenceEquals(co.m_Owner, owner) && match(co))
                {
                    co.m_Done = true;
                }
            }
        }

        private static void Advance(Coroutine co)
        {
            if (co.m_Done)
            {
                return;
            }
            bool more;
            try
            {
                more = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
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
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (co.m_Owner.m_Destroyed)
                {
                    co.m_Done = true;
                    continue;
                }
                object w = co.m_Wait;
                bool ready;
                if (w is WaitForEndOfFrame)
                {
                    ready = endOfFrame;
                }
                else if (endOfFrame || co.m_YieldFrame >= s_Frame)
                {
                    ready = false;
                }
                else if (w is WaitForSeconds)
                {
                    ready = Time.s_Time + 1e-5 >= co.m_ResumeAt;
                }
                else if (w is AsyncOperation op)
                {
                    ready = op.isDone;
                }
                else
                {
                    ready = !(w is Coroutine child) || child.m_Done;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeCall { target = target, method = method, due = Time.s_Time + time, rate = rate });
        }

        private static void RunInvokes()
        {
            foreach (InvokeCall call in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(call) || Time.s_Time + 1e-5 < call.due)
                {
                    continue;
                }
                if (call.target.m_Destroyed)
                {
                    s_Invokes.Remove(call);
                    continue;
                }
                if (call.rate > 0f)
                {
                    call.due += call.rate;
                }
                else
                {
                    s_Invokes.Remove(call);
                }
                if (FindMethod(call.target.GetType(), call.method) == null)
                {
                    s_Invokes.Remove(call);
                    Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called.");
                    continue;
                }
                CallByName(call.target, call.method, null, false);
            }
        }

        // ---- Scenes ----

        internal static SceneData NewScene(string name)
        {
            int index = s_SceneNames.IndexOf(name);
            return index < 0 ? null : new SceneData { name = name, buildIndex = index };
        }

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
                s_Defer--;
                if (s_Defer == 0)
                {
                    SyncAll();
                }
            }
        }

        internal static void UnloadNow(SceneData scene)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if ((object)go.m_Transform.m_Parent == null && go.m_Scene == scene)
                {
                    DestroyNow(go);
                }
            }
            scene.loaded = false;
            s_Loaded.Remove(scene);
            if (s_Active == scene)
            {
                s_Active = s_Loaded.FirstOrDefault();
            }
        }

        private static void ProcessOperations()
        {
            foreach (AsyncOperation op in s_Operations.ToArray())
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

        // ---- Cloning and serialized fields ----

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
            Vector3 world = source.m_Transform.position;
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
                rt.position = world;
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

        private static void RemapFields(object target, Dictionary<object, object> map)
        {
            for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform)
                && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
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
            if (serialized && depth < 10 && IsSerializableClass(type))
            {
                object copy = s_MemberwiseClone.Invoke(v, null);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(AllInstance))
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(copy), IsSerialized(f), map, depth + 1));
                    }
                }
                return copy;
            }
            return v;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        private static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal)
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        internal static void InitSerializedFields(object target, int depth)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(AllInstance))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null)
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    object v = null;
                    if (ft == typeof(string))
                    {
                        v = "";
                    }
                    else if (ft.IsArray)
                    {
                        v = Array.CreateInstance(ft.GetElementType(), 0);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        v = Activator.CreateInstance(ft);
                    }
                    else if (depth < 7 && IsSerializableClass(ft))
                    {
                        v = Activator.CreateInstance(ft, true);
                        InitSerializedFields(v, depth + 1);
                    }
                    if (v != null)
                    {
                        f.SetValue(target, v);
                    }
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
                List<object> converted = items.Cast<object>().Select(x => ConvertTo(x, element)).ToList();
                if (to.IsArray)
                {
                    Array a = Array.CreateInstance(element, converted.Count);
                    for (int i = 0; i < converted.Count; i++)
                    {
                        a.SetValue(converted[i], i);
                    }
                    return a;
                }
                IList list = (IList)Activator.CreateInstance(to);
                converted.ForEach(x => list.Add(x));
                return list;
            }
            foreach (MethodInfo m in to.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(v.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static)))
            {
                if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsInstanceOfType(v))
                {
                    return m.Invoke(null, new[] { v });
                }
            }
            return Convert.ChangeType(v, to, CultureInfo.InvariantCulture);
        }
    }
}
