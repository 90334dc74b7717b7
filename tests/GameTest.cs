using System;
using System.Collections;
using System.Collections.Generic;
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
        Restart();
    }

    // A fresh start of the game on the same save folder, as after quitting it.
    protected void Restart()
    {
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

    protected static scRocket Rocket { get { return Find<scRocket>(); } }

    protected static scGameData Data { get { return scController.GameDataInstance; } }

    // A tap on the screen: the finger down for two frames, then released; a landed ship launches.
    protected static void Launch() { Run("touch 540 960", "frames 2", "release", "frames 1"); }

    // Runs frames until the landed ship faces the target (it turns with its planet).
    protected static void AimAt(Vector3 target)
    {
        for (int i = 0; i < 900 && Vector3.Angle(Rocket.transform.up, target - Rocket.transform.position) > 2f; i++) Run("frames 1");
        Assert.True(Vector3.Angle(Rocket.transform.up, target - Rocket.transform.position) <= 2f, "the ship never faced the target");
    }

    // From a level scene's start planet: a launch once the camera has panned to it goes up to the plain planet.
    protected static void LandOnThePlainPlanet()
    {
        Run("frames 30");
        Launch();
        Run("frames 90");
        Assert.Equal("Planet", Rocket.getAttachedAsteroid().name);
    }

    // In LevelDeathScene: launches at the death planet and runs frames until the crash.
    protected static void Crash()
    {
        AimAt(LevelScenes.DeathPlanetPos);
        Launch();
        scController controller = Find<scController>();
        for (int i = 0; i < 240 && !controller.getIsDead(); i++) Run("frames 1");
        Assert.True(controller.getIsDead(), "the ship never crashed");
    }

    static readonly Dictionary<FieldInfo, object> s_initialStatics = new Dictionary<FieldInfo, object>();

    // Static fields go back to the values their types started with (taken once, before any test ran);
    // a collection starts again as a copy of its first contents.
    static void ResetStatics(Assembly assembly)
    {
        foreach (Type type in assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsLiteral || f.IsInitOnly) continue;
                if (!s_initialStatics.ContainsKey(f)) s_initialStatics[f] = f.GetValue(null);
                object value = s_initialStatics[f];
                if (value is Array array) value = array.Clone();
                else if (value is IList || value is IDictionary) value = Activator.CreateInstance(value.GetType(), value);
                f.SetValue(null, value);
            }
    }
}
