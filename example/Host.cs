// The host's part, as Unity's player would do it for these scripts: it loads scenes, runs frames, feeds the
// touch and keys, and calls a button's method. It reads commands, one a line (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    static Vector2 s_touch;

    public static void Start()
    {
        ExampleScenes.Register();
    }

    // Runs commands from a reader until quit or its end; returns false after quit.
    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            if (!Execute(line, output)) return;
        }
    }

    public static bool Execute(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        try
        {
            switch (words[0])
            {
                case "scene": EngineHost.LoadSceneNow(words[1]); break;
                case "frames": EngineHost.Frames(int.Parse(words[1])); break;
                case "touch":
                case "move":
                    s_touch = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
                    Input.SetTouch(true, s_touch);
                    break;
                case "release": Input.SetTouch(false, s_touch); break;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); EngineHost.Frame(); break;
                case "press": Press(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null); break;
                case "show": Show(output); break;
                case "quit": return false;
                default: output.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) when (!(e is OutOfMemoryException))
        {
            output.WriteLine("error: " + e.Message);
        }
        return true;
    }

    // Calls a public method on the live TYPE, as a UI button's OnClick does. With a label: the one whose
    // object shows that text, or, for a method taking a component, that component of the object showing it.
    public static void Press(string typeAndMethod, string label)
    {
        string[] parts = typeAndMethod.Split('.');
        Type type = typeof(scController).Assembly.GetType(parts[0]) ?? throw new ArgumentException("no type " + parts[0]);
        MethodInfo method = type.GetMethod(parts[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            ?? throw new ArgumentException("no method " + typeAndMethod);
        ParameterInfo[] parameters = method.GetParameters();
        object[] args = new object[parameters.Length];
        bool takesComponent = parameters.Length == 1 && typeof(Component).IsAssignableFrom(parameters[0].ParameterType);
        GameObject labelled = label == null ? null
            : ObjectShowing(label, takesComponent ? parameters[0].ParameterType : type) ?? throw new ArgumentException("nothing shows " + label);
        if (takesComponent)
        {
            args[0] = labelled?.GetComponentInParent(parameters[0].ParameterType);
            labelled = null;
        }
        object target = null;
        if (!method.IsStatic)
        {
            IEnumerable<UnityEngine.Object> live = UnityEngine.Object.FindObjectsOfType(type);
            target = labelled == null ? live.FirstOrDefault()
                : live.Cast<Component>().FirstOrDefault(c => labelled.transform.IsChildOf(c.transform) || c.transform.IsChildOf(labelled.transform));
            if (target == null) throw new ArgumentException("no live " + parts[0]);
        }
        method.Invoke(target, args);
    }

    static Component GetComponentInParent(this GameObject go, Type type)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            Component c = t.gameObject.GetComponent(type);
            if (c != null) return c;
        }
        return null;
    }

    // The object showing that text, preferring one with a live `near` component on it, its parents or children.
    static GameObject ObjectShowing(string label, Type near)
    {
        Text[] showing = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text == label).ToArray();
        Component[] live = UnityEngine.Object.FindObjectsOfType(near).Cast<Component>().ToArray();
        Text related = showing.FirstOrDefault(t => live.Any(c => t.transform.IsChildOf(c.transform) || c.transform.IsChildOf(t.transform)));
        return (related ?? showing.FirstOrDefault())?.gameObject;
    }

    public static void Show(TextWriter output)
    {
        output.WriteLine("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            if (!string.IsNullOrEmpty(text.text)) output.WriteLine("text " + text.gameObject.name + ": " + text.text.Replace("\n", "\\n"));
        foreach (Animator animator in UnityEngine.Object.FindObjectsOfType<Animator>())
            if (animator.currentState != null) output.WriteLine("animator " + animator.gameObject.name + ": " + animator.currentState);
        LevelScenes.Show(output);
        MenuScene.Show(output);
        scGameData data = scController.GameDataInstance;
        output.WriteLine("lives " + data.TotalLives + ", tokens " + data.TotalTokens + ", stars " + data.TotalStarsCollected
            + ", boosts " + data.TotalBoosts + ", rewinds " + data.TotalRewinds + ", predictors " + data.TotalTrajectoryPredictors);
    }
}
