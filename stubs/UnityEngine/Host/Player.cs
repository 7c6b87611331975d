// Stand-in for Unity's engine: the player host (runs the scene, takes typed commands on stdin) and asset prefabs.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace UnityEngine;

public static class Prefab
{
    // An asset: no lifecycle, not found, hit or listed; Instantiate makes scene objects of it.
    public static GameObject Create(string name) => new GameObject(name, false, true);
}

// Commands, one a line: wait S, tap X Y, key NAME, axis NAME VALUE, mouse N down|up, click NAME,
// type NAME TEXT, select NAME INDEX, screen, quit. Input commands run the frames they need.
public static class Player
{
    private static readonly ConcurrentQueue<string> _lines = new();
    private static volatile bool _eof;

    // Until quit, Application.Quit or the end of stdin; frames run while no command waits.
    public static void Run(Action buildScene)
    {
        Load(buildScene);
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
                _lines.Enqueue(line);
            _eof = true;
        }) { IsBackground = true }.Start();
        while (!Application._quit && !(_eof && _lines.IsEmpty))
            if (_lines.TryDequeue(out var line))
                Execute(line);
            else
                Frame();
    }

    public static void Load(Action buildScene)
    {
        Application._quit = false;
        Engine.Load(buildScene);
    }

    public static void Frame() => Engine.Frame();

    public static void Wait(float seconds)
    {
        for (var end = Time.Now + seconds; Time.Now < end && !Application._quit;)
            Frame();
    }

    public static void Execute(string command)
    {
        var w = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var last = w.Length > 1 ? string.Join(" ", w[1..^1]) : "";
        switch (w.FirstOrDefault())
        {
            case "wait":
                Wait(Number(w[1]));
                break;
            case "tap":
                Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]));
                Hold(KeyCode.Mouse0);
                break;
            case "key":
                Hold(Enum.Parse<KeyCode>(w[1], true));
                break;
            case "axis":
                Input.SetAxis(last, Number(w[^1]));
                Frame();
                break;
            case "mouse":
                Input.Press(KeyCode.Mouse0 + int.Parse(w[1]), w[2] == "down");
                Frame();
                break;
            case "click":
                var name = string.Join(" ", w[1..]);
                Act("Button", c => (c.name == name || Label(c) == name) && ((dynamic)c).interactable, c => ((dynamic)c).onClick.Invoke());
                break;
            case "type":
                Act("TMP_InputField", c => c.name == w[1], c => ((dynamic)c).text = string.Join(" ", w[2..]));
                break;
            case "select":
                Act("TMP_Dropdown", c => c.name == last, c => ((dynamic)c).value = int.Parse(w[^1]));
                break;
            case "screen":
                Console.Write(Screen());
                break;
            case "quit":
                Application.Quit();
                break;
            case string other:
                Debug.LogWarning("Unknown command: " + other);
                break;
        }
    }

    // `ui NAME ["TEXT"] [button|button(off)|input|dropdown VALUE|image TEXTURE]` per active UI object, then
    // `world NAME (x, y, z) screen (x, y)` per active object with an enabled collider.
    public static string Screen()
    {
        var live = Engine.Objects.Where(g => g.activeInHierarchy).ToArray();
        var camera = Camera.main;
        return string.Concat(live.Where(g => g.transform is RectTransform).Select(g => $"ui {g.name}{string.Concat(g._components.Select(Describe))}\n")
            .Concat(live.Where(g => g._components.OfType<Collider>().Any(c => c.enabled)).Select(g =>
            {
                var p = camera ? camera.WorldToScreenPoint(g.transform.position) : Vector3.zero;
                return $"world {g.name} {g.transform.position} screen " + (p.z > 0f ? FormattableString.Invariant($"({p.x:F0}, {p.y:F0})\n") : "-\n");
            })));
    }

    private static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    private static void Hold(KeyCode key)
    {
        Input.Press(key, true);
        Frame();
        Input.Press(key, false);
        Frame();
    }

    // On the first enabled component of that type on an active object that matches, then a frame.
    private static void Act(string type, Func<Component, bool> match, Action<Component> act)
    {
        var found = Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g._components)
            .FirstOrDefault(c => Is(c, type) && ((Behaviour)c).enabled && match(c));
        if (found == null)
            Debug.LogWarning($"No active {type} for that");
        else
        {
            Engine.Safely(() => act(found));
            Frame();
        }
    }

    private static string Describe(Component c) => (Text(c) is string t ? $" \"{t.Replace("\n", "\\n")}\"" : "")
        + (Is(c, "Button") ? ((dynamic)c).interactable ? " button" : " button(off)"
            : Is(c, "TMP_InputField") ? " input" : Is(c, "TMP_Dropdown") ? " dropdown " + ((dynamic)c).value
            : c is UI.RawImage r && r.texture ? " image " + r.texture.name : "");

    private static string Label(Component c) => c.GetComponentsInChildren<Component>().Select(Text).FirstOrDefault(t => t != null);
    private static string Text(Component c) => c.GetType().GetProperty("text")?.GetValue(c) as string;
    private static bool Is(Component c, string typeName) => c.GetType().Name == typeName || c.GetType().BaseType?.Name == typeName;
}
