// Stand-in for Unity's UnityEngine Time, Input, Cursor, Screen, Debug and Application: only what
// the game calls, plus the host calls (Engine, Input.Set*, Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        private static double s_Unscaled;
        private static float s_Scale = 1f;

        public static float time { get { return (float)s_Time; } }
        public static float fixedTime { get { return (float)s_Time; } }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        public static float deltaTime { get; private set; } = 0.02f;
        public static float unscaledDeltaTime { get; private set; } = 0.02f;
        public static float fixedDeltaTime { get; private set; } = 0.02f;
        public static int frameCount { get { return Engine.s_Frame; } }

        public static float timeScale
        {
            get { return s_Scale; }
            set { s_Scale = Math.Max(0f, value); }
        }

        internal static void BeginFrame(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * s_Scale;
            if (s_Scale > 0f)
            {
                fixedDeltaTime = deltaTime;
            }
            s_Unscaled += dt;
            s_Time += deltaTime;
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_Unscaled = 0;
            s_Scale = 1f;
            deltaTime = unscaledDeltaTime = fixedDeltaTime = 0.02f;
        }
    }

    public static class Input
    {
        private sealed class Button
        {
            public bool down;
            public int downFrame = -1;
            public int upFrame = -1;
        }

        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, Button> s_Buttons = new Dictionary<string, Button>();
        private static string[] s_Joysticks = new string[0];

        public static Vector3 mousePosition { get; private set; }

        public static float GetAxis(string axisName)
        {
            return GetAxisRaw(axisName);
        }

        public static float GetAxisRaw(string axisName)
        {
            return s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        public static bool GetButton(string buttonName)
        {
            return s_Buttons.TryGetValue(buttonName, out Button b) && b.down;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return s_Buttons.TryGetValue(buttonName, out Button b) && b.downFrame == Engine.s_Frame;
        }

        public static bool GetButtonUp(string buttonName)
        {
            return s_Buttons.TryGetValue(buttonName, out Button b) && b.upFrame == Engine.s_Frame;
        }

        public static string[] GetJoystickNames()
        {
            return (string[])s_Joysticks.Clone();
        }

        public static void SetAxis(string name, float value)
        {
            s_Axes[name] = value;
        }

        public static void SetButton(string name, bool down)
        {
            if (!s_Buttons.TryGetValue(name, out Button b))
            {
                s_Buttons[name] = b = new Button();
            }
            if (b.down != down)
            {
                b.down = down;
                if (down)
                {
                    b.downFrame = Engine.s_Frame + 1;
                }
                else
                {
                    b.upFrame = Engine.s_Frame + 1;
                }
            }
        }

        public static void SetJoystickNames(params string[] names)
        {
            s_Joysticks = (string[])(names ?? new string[0]).Clone();
        }

        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        internal static void Reset()
        {
            s_Axes.Clear();
            s_Buttons.Clear();
            s_Joysticks = new string[0];
            mousePosition = Vector3.zero;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Console.Out.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Out.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Out.WriteLine("Error: " + exception);
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class Application
    {
        private static string s_PersistentDataPath;

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
                    s_PersistentDataPath = Path.Combine(local, "RalbeTec", "SMC");
                }
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }
    }
}
