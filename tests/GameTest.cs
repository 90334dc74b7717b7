using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh engine, fresh game statics and an empty save folder of its own, with the
// example's scenes and prefabs registered, and drives the game with the host's commands.
public abstract class GameTest : IDisposable
{
    readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "spacegame-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Debug.enabled = false;
        EngineHost.Reset();
        Application.persistentDataPath = m_dataPath;
        ResetStatics(typeof(scController).Assembly);
        ResetStatics(typeof(Host).Assembly);
        UnityEngine.Purchasing.StandInStore.ResetForTest();
        Application.persistentDataPath = m_dataPath;
        Application.systemLanguage = SystemLanguage.English;
        Resources.folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        Host.Start();
    }

    public void Dispose()
    {
        EngineHost.Reset();
        if (Directory.Exists(m_dataPath)) Directory.Delete(m_dataPath, true);
    }

    // Runs host commands (one a line) and returns what they printed.
    protected static string Run(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string command in commands) Host.Execute(command, output);
        return output.ToString();
    }

    protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    // Static fields go back to their initial values: all are cleared, then the type initializers run again
    // (a second round for those that needed another type's statics first).
    static void ResetStatics(Assembly assembly)
    {
        Type[] types = assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition).ToArray();
        foreach (Type type in types)
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        foreach (Type type in types.Where(t => t.TypeInitializer != null).Where(t => !Initialise(t)).ToList()) type.TypeInitializer.Invoke(null, null);
    }

    static bool Initialise(Type type)
    {
        try { type.TypeInitializer.Invoke(null, null); return true; }
        catch (TargetInvocationException) { return false; }
    }
}
