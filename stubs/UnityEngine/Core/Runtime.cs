// Stand-in for Unity's engine: Time on the real clock, Input as the host sets it, Debug to stdout, Application.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine;

public static class Time
{
    private static readonly Stopwatch _clock = Stopwatch.StartNew();

    public static float time { get; private set; }
    // Capped at a third of a second, as Unity's maximumDeltaTime.
    public static float deltaTime { get; private set; }
    public static int frameCount { get; private set; }
    internal static float Now => (float)_clock.Elapsed.TotalSeconds;

    internal static void NextFrame()
    {
        var now = Now;
        deltaTime = MathF.Min(now - time, 1f / 3f);
        time = now;
        frameCount++;
    }
}

public enum KeyCode
{
    Escape = 27,
    Mouse0 = 323, Mouse1
}

// Mouse button n is KeyCode.Mouse0 + n. Down/up hold for the frame after the host's press/release.
public static class Input
{
    private static readonly HashSet<KeyCode> _held = new(), _down = new();
    private static readonly Dictionary<string, float> _axes = new();

    public static Vector3 mousePosition { get; internal set; }

    public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    public static bool GetKey(KeyCode key) => _held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
    public static float GetAxis(string axisName) => _axes.GetValueOrDefault(axisName);

    internal static void Press(KeyCode key, bool down)
    {
        if (!down)
            _held.Remove(key);
        else if (_held.Add(key))
            _down.Add(key);
    }

    internal static void SetAxis(string axisName, float value) => _axes[axisName] = value;

    internal static void EndFrame()
    {
        _down.Clear();
    }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
}

public static class Application
{
    internal static bool _quit;

    public static string version => "1.0";
    // The game's output folder.
    public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

    public static void Quit() => _quit = true;
}
