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
        ResetStatics(typeof(scController).Assembly);
        ResetStatics(typeof(Host).Assembly);
        UnityEngine.Purchasing.StandInStore.ResetForTest();
        Application.persistentDataPath = m_dataPath;
        Application.systemLanguage = SystemLanguage.English;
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

    // Static fields go back to their initial values: the type initializer runs again, others are cleared.
    static void ResetStatics(Assembly assembly)
    {
        foreach (Type type in assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            type.TypeInitializer?.Invoke(null, null);
        }
    }
}
