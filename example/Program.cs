/*
 * Runs the game as a console session: Main echoes each typed line and prints what Commands.Execute
 * returns, stopping at end of input or at "quit". Execute reads the first word and then does one
 * of three things: sets an input axis or button, advances game time, or uses reflection to call a
 * method or set a member on the live object of a named type. Each command ends with a report of a
 * status line plus every UI text or screen whose line differs from the previous report. The shared
 * dictionary `shown` holds that previous report, and Begin must run first so scenes exist and the
 * cache starts empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace RalbeTec.SMC.Example
{
    public static class Program
    {
        public static void Main()
        {
            // Begin runs before any command, so the first Execute already finds scenes loaded and
            // a report baseline in `shown`.
            Console.Write(Commands.Begin());
            string line;
            // Only a line that is exactly "quit" after trimming ends the loop; a line such as
            // "quit now" reaches Execute, which also returns nothing for it.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // Echoing the command keeps each command next to its output in a transcript.
                Console.WriteLine("> " + line);
                Console.Write(Commands.Execute(line));
            }
        }
    }

    /// <summary>
    /// The typed commands: input, game time, and what buttons and menus do. Each returns one
    /// status line and the UI texts and screens that changed.
    /// </summary>
    public static class Commands
    {
        public const float StartupSeconds = 2f;
        /// <summary>
        /// Invariant culture makes "0.5" parse the same way whatever the machine's locale is.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>
        /// Last reported line per text component or screen object; Changes compares against it and
        /// then replaces it.
        /// </summary>
        static readonly Dictionary<Object, string> shown = new Dictionary<Object, string>();

        /// <summary>Starts the game and runs it until the main menu is in.</summary>
        public static string Begin()
        {
            shown.Clear();
            Scenes.Start();
            Engine.Run(StartupSeconds);
            return Report();
        }

        public static string Execute(string line)
        {
            // A null separator array splits on any whitespace and drops empty entries, so "  press
            // Jump " gives ["press", "Jump"].
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # return an empty string, not even a status
            // report.
            if (w.Length == 0 || w[0].StartsWith("#") || w[0] == "quit")
                return "";
            StringBuilder sb = new StringBuilder();
            try
            {
                // A missing argument word makes w[1] or w[2] throw IndexOutOfRangeException, which
                // prints the usage line; the default case throws the same exception so an unknown
                // command does too.
                switch (w[0])
                {
                    case "axis":
                        Input.SetAxis(w[1], float.Parse(w[2], Inv));
                        // One engine step lets the new input take effect before the report is
                        // built.
                        Engine.Step();
                        break;
                    case "press":
                    case "release":
                        Input.SetButton(w[1], w[0] == "press");
                        Engine.Step();
                        break;
                    case "wait":
                        // wait advances by the given seconds, for example "wait 0.5", instead of a
                        // single step.
                        Engine.Run(float.Parse(w[1], Inv));
                        break;
                    case "call":
                        // Words after the method name become string arguments; Call converts them
                        // to each overload's parameter types.
                        object result = Call(w[1], w[2], w.Skip(3).ToArray());
                        if (result != null)
                            sb.AppendLine("  returned " + result);
                        Engine.Step();
                        break;
                    case "set":
                        // The value is rejoined with single spaces, so "set T m_Name Hello
                        // World" sets "Hello World".
                        Set(w[1], w[2], string.Join(" ", w.Skip(3)));
                        Engine.Step();
                        break;
                    default:
                        throw new IndexOutOfRangeException();
                }
            }
            catch (IndexOutOfRangeException)
            {
                sb.AppendLine("  usage: axis NAME VALUE | press BUTTON | release BUTTON | wait SECONDS | call TYPE METHOD [ARGS] | set TYPE MEMBER VALUE | quit");
            }
            catch (Exception e)
            {
                // Reflection wraps exceptions thrown inside the invoked method or setter in
                // TargetInvocationException; unwrapping shows the game's own message.
                if (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                sb.AppendLine("  error: " + e.Message);
            }
            // The report follows errors too, so the state after a failed command is still visible.
            sb.Append(Report());
            return sb.ToString();
        }

        static string Report()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Status());
            Changes(sb);
            return sb.ToString();
        }

        public static string Status()
        {
            GameManager gm = Object.FindObjectOfType<GameManager>();
            // Until a GameManager exists, the status is only the active scene name in brackets.
            if (gm == null)
                return "[" + SceneManager.GetActiveScene().name + "]";
            GameGlobalData d = gm.GameData;
            Player p = Object.FindObjectOfType<Player>();
            // The player position is rounded to one decimal, or "-" when the scene has no Player.
            string pos = p == null ? "-" : string.Format(Inv, "({0:0.0}, {1:0.0})", p.transform.position.x, p.transform.position.y);
            return string.Format(Inv, "[{0}] {1} {2} level {3} | player {4} | health {5} | boost {6} | cubics {7} | keys [{8}] | timer {9:0.0}",
                SceneManager.GetActiveScene().name, gm.CurGameState, gm.CurGameMode, d.GetCurLevel(), pos, d.PlayerHealth,
                d.BoostPoints, d.Stage_CubicsCollected, string.Join(",", d.HasDoorKeys), gm.Timer);
        }

        static void Changes(StringBuilder sb)
        {
            // Keys differ by kind: text lines use the TextMeshProUGUI component and screen lines
            // use the GameObject, so one object can contribute both.
            Dictionary<Object, string> now = new Dictionary<Object, string>();
            foreach (GameObject go in AllObjects())
            {
                TextMeshProUGUI t = go.GetComponent<TextMeshProUGUI>();
                if (t != null)
                    now[t] = "  text " + Path(go.transform) + ": \"" + t.text + "\"";
                CanvasGroup g = go.GetComponent<CanvasGroup>();
                if (g != null)
                    now[go] = "  screen " + Path(go.transform) + (go.activeInHierarchy && g.alpha > 0f ? " on" : " off");
                UIManager ui = go.GetComponent<UIManager>();
                if (ui == null)
                    continue;
                foreach (string f in new[] { "m_StoryIntroUI", "m_HUD", "m_PauseUI", "m_GameOverUI", "m_StageClearUI" })
                {
                    // Each named UIManager field, private ones included, may hold a component or a
                    // GameObject; both resolve to the GameObject that represents the screen.
                    Object o = typeof(UIManager).GetField(f, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(ui) as Object;
                    GameObject screen = o is Component c ? c.gameObject : o as GameObject;
                    // A screen recorded earlier keeps its line; a screen visited later in the walk
                    // that has a CanvasGroup overwrites this entry with the alpha-aware line.
                    if (screen != null && !now.ContainsKey(screen))
                        now[screen] = "  screen " + Path(screen.transform) + (screen.activeInHierarchy ? " on" : " off");
                }
            }
            foreach (KeyValuePair<Object, string> kv in now)
            {
                bool known = shown.TryGetValue(kv.Key, out string before);
                // An object reported before is printed only when its line changed; a new object is
                // printed only with non-empty text or as an on screen, so hidden panels and blank
                // texts stay quiet at first sight.
                if (known ? before != kv.Value : !kv.Value.EndsWith(": \"\"") && !kv.Value.EndsWith(" off"))
                    sb.AppendLine(kv.Value);
            }
            // Replacing the whole cache forgets objects from unloaded scenes, so if they come back
            // they count as new.
            shown.Clear();
            foreach (KeyValuePair<Object, string> kv in now)
                shown[kv.Key] = kv.Value;
        }

        /// <summary>Every object of the loaded scenes under an active root, inactive ones included.</summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            // Roots are reversed before stacking so they pop in the order found, and children are
            // pushed last-first, giving a depth-first walk that yields a parent before its
            // children in index order.
            Stack<Transform> todo = new Stack<Transform>(Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Reverse());
            while (todo.Count > 0)
            {
                Transform t = todo.Pop();
                yield return t.gameObject;
                for (int i = t.childCount - 1; i >= 0; i--)
                    todo.Push(t.GetChild(i));
            }
        }

        static string Path(Transform t)
        {
            // Builds a slash-separated hierarchy path, for example "UI/PauseScreen".
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }

        /// <summary>Calls a public method of the live component of the type, as a button would.</summary>
        public static object Call(string typeName, string method, params string[] args)
        {
            object target = Live(FindType(typeName));
            // Only public instance methods with the right parameter count are tried, in reflection
            // order; the first whose arguments all convert is invoked.
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                         .Where(m => m.Name == method && m.GetParameters().Length == args.Length))
            {
                object[] values;
                try
                {
                    values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
                {
                    // A failed conversion skips to the next overload with the same count instead
                    // of failing the command.
                    continue;
                }
                object result = m.Invoke(target, values);
                // An IEnumerator returned by a MonoBehaviour method is started as a coroutine on
                // that component, and null is returned so nothing is printed as a result.
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                    return null;
                }
                return result;
            }
            throw new ArgumentException(typeName + " has no public method " + method + " taking " + args.Length + " argument(s)");
        }

        /// <summary>Sets a field or property of the live component of the type, as a menu would.</summary>
        public static void Set(string typeName, string member, string value)
        {
            object target = Live(FindType(typeName));
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // Base types are walked one by one because non-public members declared on a base class
            // are not found through the derived type; at each level a property with any setter
            // wins over a field.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(member, all);
                if (p != null && p.GetSetMethod(true) != null)
                {
                    p.SetValue(target, Convert(value, p.PropertyType));
                    return;
                }
                FieldInfo f = t.GetField(member, all | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, Convert(value, f.FieldType));
                    return;
                }
            }
            throw new ArgumentException(typeName + " has no member " + member);
        }

        public static Type FindType(string name)
        {
            // The first type whose simple name matches wins, searched in this assembly order;
            // namespaces are ignored, and open generic definitions are skipped.
            Assembly[] assemblies = { typeof(GameManager).Assembly, typeof(Engine).Assembly, typeof(Commands).Assembly };
            foreach (Assembly a in assemblies)
                foreach (Type t in a.GetTypes())
                    if (t.Name == name && !t.IsGenericTypeDefinition)
                        return t;
            throw new ArgumentException("no type " + name);
        }

        /// <summary>The live object of the type: an active component, else an inactive one, or the game data.</summary>
        public static object Live(Type type)
        {
            // GameGlobalData is not a scene component, so it is reached through the GameManager.
            if (typeof(GameGlobalData).IsAssignableFrom(type))
                return Object.FindObjectOfType<GameManager>().GameData;
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
                throw new ArgumentException(type.Name + " is not a component");
            Object live = null;
            foreach (GameObject go in AllObjects())
            {
                // For GameObject itself every object qualifies, so the first active object in the
                // walk is returned.
                Object c = type == typeof(GameObject) ? go : go.GetComponent(type);
                if (c != null && go.activeInHierarchy)
                    return c;
                // The first inactive match is kept as a fallback, so a component on a hidden panel
                // can still be called or set.
                live = live ?? c;
            }
            return live ?? throw new ArgumentException("no live " + type.Name);
        }

        /// <summary>
        /// Turns a command word into a value of the parameter type; its FormatException,
        /// ArgumentException and OverflowException are what make Call skip an overload.
        /// </summary>
        static object Convert(string s, Type type)
        {
            if (type == typeof(string))
                return s;
            if (type.IsEnum)
                return Enum.Parse(type, s, true);
            if (type == typeof(bool))
                return bool.Parse(s);
            if (type == typeof(int))
                return int.Parse(s, Inv);
            if (type == typeof(float))
                return float.Parse(s, Inv);
            if (type == typeof(double))
                return double.Parse(s, Inv);
            if (type == typeof(GameObject))
                return AllObjects().FirstOrDefault(go => go.name == s && go.activeInHierarchy) ?? throw new FormatException("no object " + s);
            if (typeof(Component).IsAssignableFrom(type))
            {
                Type named;
                try { named = FindType(s); }
                catch (ArgumentException) { throw new FormatException(s); }
                if (!type.IsAssignableFrom(named))
                    throw new FormatException(s);
                return Live(named);
            }
            throw new FormatException("cannot read " + type.Name);
        }
    }
}
