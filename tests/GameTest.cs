using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh engine with the example's scenes, as the start does.</summary>
public abstract class GameTest
{
    protected readonly List<string> Log = new List<string>();

    protected GameTest()
    {
        Example.Setup();
        Host.Output = Log.Add;
        // Statics of the scripts that outlive a scene, as they outlive it in one run of the game.
        SetStatic(typeof(MoreGamesButton), "isBN", false);
        SetStatic(typeof(MusicManager), "isMusicOff", false);
    }

    protected static void SetStatic(System.Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }

    protected static T Private<T>(object target, string field)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new System.ArgumentException(field);
    }

    protected static void Load(string scene) { Host.LoadScene(scene); }

    /// <summary>Runs start commands, one a line.</summary>
    protected static void Do(string script) { foreach (string line in script.Split('\n')) Example.Execute(line); }

    protected static GameObject Find(string name) { return Host.FindAny(name); }
    protected static T Get<T>(string name) where T : class { return Find(name).GetComponent<T>(); }
    protected static string Scene { get { return Application.loadedLevelName; } }
    protected IEnumerable<string> Errors { get { return Log.Where(l => l.StartsWith("error:")); } }
}
