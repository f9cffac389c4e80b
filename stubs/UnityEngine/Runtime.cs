// Stand-in for Unity's UnityEngine Time, Input, Cursor, Screen, Debug and Application: only what
// the game calls, plus the host calls (Engine, Input.Set*, the persistentDataPath setter).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

/// <summary>
/// Unity keeps fixedDeltaTime as its own settable step; this stub makes it the scaled frame delta,
/// and keeps the last value while timeScale is 0.
/// </summary>
public static class Time
{
    internal static double s_Time;
    private static double s_Unscaled;
    private static float s_Scale = 1f;

    public static float time => (float)s_Time;
    public static float fixedTime => (float)s_Time;
    public static float unscaledTime => (float)s_Unscaled;
    public static float deltaTime { get; private set; } = 0.02f;
    public static float unscaledDeltaTime { get; private set; } = 0.02f;
    public static float fixedDeltaTime { get; private set; } = 0.02f;
    public static int frameCount => Engine.s_Frame;

    public static float timeScale
    {
        get => s_Scale;
        set => s_Scale = Math.Max(0f, value);
    }

    internal static void BeginFrame(float dt)
    {
        unscaledDeltaTime = dt;
        deltaTime = dt * s_Scale;
        fixedDeltaTime = s_Scale > 0f ? deltaTime : fixedDeltaTime;
        s_Unscaled += dt;
        s_Time += deltaTime;
    }

    internal static void Reset()
    {
        s_Time = s_Unscaled = 0;
        s_Scale = 1f;
        deltaTime = unscaledDeltaTime = fixedDeltaTime = 0.02f;
    }
}

public static class Input
{
    private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
    private static readonly Dictionary<string, (bool down, int downFrame, int upFrame)> s_Buttons = new Dictionary<string, (bool, int, int)>();
    private static string[] s_Joysticks = new string[0];

    public static Vector3 mousePosition { get; private set; }

    /// <summary>
    /// Returns the raw value with no smoothing, unlike Unity's GetAxis.
    /// </summary>
    public static float GetAxis(string axisName) => GetAxisRaw(axisName);
    /// <summary>
    /// An axis that is not defined gives 0 here, where Unity throws an ArgumentException.
    /// </summary>
    public static float GetAxisRaw(string axisName) => s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
    public static bool GetButton(string buttonName) => s_Buttons.TryGetValue(buttonName, out var b) && b.down;
    public static bool GetButtonDown(string buttonName) => s_Buttons.TryGetValue(buttonName, out var b) && b.downFrame == Engine.s_Frame;
    public static bool GetButtonUp(string buttonName) => s_Buttons.TryGetValue(buttonName, out var b) && b.upFrame == Engine.s_Frame;
    public static string[] GetJoystickNames() => (string[])s_Joysticks.Clone();

    public static void SetAxis(string name, float value) => s_Axes[name] = value;
    public static void SetJoystickNames(params string[] names) => s_Joysticks = (string[])(names ?? new string[0]).Clone();
    public static void SetMousePosition(Vector3 position) => mousePosition = position;

    // A press or release shows in GetButtonDown/GetButtonUp during the next frame only.
    public static void SetButton(string name, bool down)
    {
        (bool down, int downFrame, int upFrame) b = s_Buttons.TryGetValue(name, out var old) ? old : (false, -1, -1);
        if (b.down != down)
        {
            s_Buttons[name] = down ? (true, Engine.s_Frame + 1, b.upFrame) : (false, b.downFrame, Engine.s_Frame + 1);
        }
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
    /// <summary>
    /// The size is fixed whatever the window is, where Unity reports the real screen size.
    /// </summary>
    public static int width => 1920;
    public static int height => 1080;
}

public static class Debug
{
    public static void Log(object message) => Console.Out.WriteLine(message);
    public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
    public static void LogException(Exception exception) => Console.Out.WriteLine("Error: " + exception);

    /// <summary>
    /// Draws nothing, unlike Unity, which shows the line in the Scene view.
    /// </summary>
    public static void DrawRay(Vector3 start, Vector3 dir, Color color)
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
            s_PersistentDataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "RalbeTec", "SMC");
            Directory.CreateDirectory(s_PersistentDataPath);
            return s_PersistentDataPath;
        }
        set => s_PersistentDataPath = value;
    }
}
