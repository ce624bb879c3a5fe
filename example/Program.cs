// The start: this program plays the engine's part. It registers each scene's builder and the prefabs,
// loads the scene named on the command line (TitleScene unless named), then runs the commands read from
// standard input, one a line, on the stand-in engine in stubs/UnityEngine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Example
{
    public static void Main(string[] args)
    {
        // Registration must come before loading, since the scene is looked up by name.
        Setup();
        Host.LoadScene(args.Length > 0 ? args[0] : "TitleScene");
        // Commands run one line at a time until standard input ends.
        string line;
        while ((line = Console.ReadLine()) != null) Execute(line);
    }

    /// <summary>A fresh engine with every scene and prefab registered.</summary>
    public static void Setup()
    {
        // Reset runs first so a second Setup starts from an empty engine. The layers are named
        // before any scene code builds.
        Host.Reset();
        Host.SetLayer("Fighter", 8);
        Host.SetLayer("NoFighterCollisions", 9);
        Scenes.RegisterShared();
        Host.RegisterScene("TitleScene", Scenes.TitleScene);
        Host.RegisterScene("LevelSelect", Scenes.LevelSelect);
        Host.RegisterScene("DialogScene", Scenes.DialogScene);
        Host.RegisterScene("GameScene", GameScene.Build);
        Host.RegisterScene("MapScene", MapScene.Build);
    }

    /// <summary>
    /// Uses invariant culture, so 0.5 parses the same in any locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>The screen point of an object: the centre of its GUITexture, or of its collider seen through the main camera.</summary>
    public static Vector3 ScreenPoint(string name)
    {
        GameObject go = Host.FindAny(name);
        // Thrown as an ArgumentException so Execute reports it as a bad command.
        if (go == null) throw new ArgumentException("no object named " + name);
        // A GUITexture wins over a collider. Otherwise the collider's bounds centre, or the
        // position if there is no collider, is projected and z is dropped.
        if (go.guiTexture) return go.guiTexture.GetScreenRect().center;
        Vector3 p = Camera.main.WorldToScreenPoint(go.collider ? go.collider.bounds.center : go.transform.position);
        return new Vector3(p.x, p.y, 0);
    }

    public static void Execute(string line)
    {
        // Text from # on is a comment; a line left empty does nothing.
        int hash = line.IndexOf('#');
        if (hash >= 0) line = line.Substring(0, hash);
        string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        // The remaining words are joined by single spaces, so names with spaces such as Zone Name
        // Text work, though runs of spaces collapse.
        string rest = string.Join(" ", w.Skip(1));
        // Missing words raise IndexOutOfRangeException, bad numbers raise FormatException and
        // unknown objects raise ArgumentException. Each is printed with the comment-stripped line,
        // and reading goes on.
        try
        {
            switch (w[0])
            {
                case "wait": Host.Run(Number(w[1])); break;
                case "press":
                    KeyCode key;
                    // KeyCode names are matched case-sensitively; anything else is taken as a
                    // button name.
                    if (Enum.TryParse(w[1], out key)) Host.PressKey(key); else Host.PressButton(w[1]);
                    Host.Step();
                    break;
                case "axis": Host.SetAxis(w[1], Number(w[2])); break;
                case "tap": Host.Tap(ScreenPoint(rest)); Host.Step(); break;
                case "hold": Host.SetMousePosition(ScreenPoint(rest)); Host.MouseDown(0); Host.Step(); break;
                case "release": Host.MouseUp(0); Host.Step(); break;
                // Uses the left button unless a sixth word is right.
                case "drag": Drag(new Vector3(Number(w[1]), Number(w[2])), new Vector3(Number(w[3]), Number(w[4])), w.Length > 5 && w[5] == "right" ? 1 : 0); break;
                case "show": Show(rest); break;
                case "prefs": foreach (string p in Prefs()) Console.WriteLine(p); break;
                case "gui": foreach (string l in Host.GuiLabels) Console.WriteLine("gui: " + l.Replace("\n", " | ")); break;
                default: Console.WriteLine("unknown command: " + w[0]); break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
        {
            Console.WriteLine("bad command: " + line.Trim() + " (" + e.Message + ")");
        }
    }

    static void Drag(Vector3 from, Vector3 to, int button)
    {
        // Mouse down, twelve interpolated moves and mouse up are each followed by one step, 14
        // steps in all. From (0,0) to (120,0) the moves land at 10, 20 and so on up to 120.
        const int frames = 12;
        Host.SetMousePosition(from);
        Host.MouseDown(button);
        Host.Step();
        for (int i = 1; i <= frames; i++)
        {
            Host.SetMousePosition(Vector3.Lerp(from, to, (float)i / frames));
            Host.Step();
        }
        Host.MouseUp(button);
        Host.Step();
    }

    public static IEnumerable<string> Prefs()
    {
        // Sorted by key in ordinal order with newlines escaped, so each pref prints on one line in
        // a stable order.
        return Host.Prefs.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + " = " + Format(p.Value).Replace("\n", "\\n"));
    }

    static string Format(object v)
    {
        if (v == null) return "null";
        // Floats use invariant culture; arrays format each element recursively.
        if (v is float) return ((float)v).ToString(CultureInfo.InvariantCulture);
        if (v is Array) return "[" + string.Join(", ", ((Array)v).Cast<object>().Select(Format)) + "]";
        // Material is tested before the general Object case, which it would also match.
        if (v is Material) return "(" + (((Material)v).shader ? ((Material)v).shader.name : "no shader") + " " + ((Material)v).color + ")";
        // A destroyed object compares false and prints null.
        if (v is UnityEngine.Object) return ((UnityEngine.Object)v) ? ((UnityEngine.Object)v).name : "null";
        return v.ToString();
    }

    /// <summary>The object's active state, position, and its components' public fields and properties.</summary>
    public static void Show(string name)
    {
        GameObject go = Host.FindAny(name);
        if (go == null) { Console.WriteLine(name + ": not found"); return; }
        Console.WriteLine(name + ": active " + go.activeSelf + " (in hierarchy " + go.activeInHierarchy + "), position " + go.transform.position + ", tag " + go.tag);
        foreach (Component c in go.GetComponents<Component>())
        {
            // Transform is skipped because its position is already printed above.
            if (c is Transform) continue;
            List<string> parts = new List<string>();
            if (c is MonoBehaviour) parts.Add("enabled=" + ((MonoBehaviour)c).enabled);
            // Walks from the concrete type up to, but not including, Component or MonoBehaviour.
            // It takes only each level's own members, so nothing is listed twice.
            for (Type t = c.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    parts.Add(f.Name + "=" + Format(f.GetValue(c)));
                // The scripts' static state too, as their code keeps it.
                if (t.Namespace == null)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.Name.Contains("<")) parts.Add("static " + f.Name + "=" + Format(f.GetValue(null)));
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
                {
                    // Indexers and write-only properties are skipped. A getter that throws is
                    // dropped silently so the rest still prints.
                    if (p.GetIndexParameters().Length > 0 || !p.CanRead) continue;
                    try { parts.Add(p.Name + "=" + Format(p.GetValue(p.GetGetMethod().IsStatic ? null : c))); } catch (Exception) { }
                }
            }
            Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", parts));
        }
    }
}
