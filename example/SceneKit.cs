// Small helpers for building scenes and prefabs the way the Unity editor's assets would: objects with
// components, and each still-empty public field that names an engine type or a game component filled
// with a placeholder object, as a scene would have it wired.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public static class SceneKit
{
    // A new object with the given components, under parent when given.
    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    // A label as the scene holds it. A fixed one names its row of Localisations.csv: its UI_LocalisationText,
    // whose ID is set here while the scene's Awake is held back (as a serialised field is), shows that row in
    // the machine's language. One the code fills gets a UI_FontChanger, for the language's font; one given
    // its text (a stand-in for an image) gets neither.
    public static Text Label(string name, Transform parent, string text = "", string localisationID = null)
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        if (localisationID != null) label.gameObject.AddComponent<UI_LocalisationText>().m_localisationID = localisationID;
        else if (text == "") label.gameObject.AddComponent<UI_FontChanger>();
        return label;
    }

    // Fills each null public field of every component under root (inactive ones too) with a placeholder.
    public static void Fill(GameObject root)
    {
        foreach (Component c in root.GetComponentsInChildren<Component>(true).ToList())
            FillComponent(c);
    }

    public static void FillComponent(Component c)
    {
        if (c.GetType().Assembly != typeof(scController).Assembly) return;
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.GetValue(c) != null) continue;
            object value = Placeholder(f.FieldType, f.Name, c.transform);
            if (value != null) f.SetValue(c, value);
        }
    }

    static object Placeholder(Type type, string name, Transform parent)
    {
        if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
        if (type == typeof(GameObject)) return Make(name, parent);
        if (type == typeof(Transform)) return Make(name, parent).transform;
        if (type == typeof(RectTransform)) return Make(name, parent).AddComponent<RectTransform>();
        if (type == typeof(Text)) return Label(name, parent);
        if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
        {
            if (type == typeof(scController)) return null;
            Component added = Make(name, parent).AddComponent(type);
            FillComponent(added);
            return added;
        }
        if (type == typeof(AudioClip) || type == typeof(Sprite) || type == typeof(Material) || type == typeof(Font))
        {
            var asset = (UnityEngine.Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
        return null;
    }

    // Each level entry of the zones' level files (Zones.json, then Levels/<ZoneJson>.json), in file order.
    public static IEnumerable<JSONNode> LevelEntries()
    {
        JSONArray zones = JSON.Parse(((TextAsset)Resources.Load("Zones")).text)["Zones"].AsArray;
        for (int z = 0; z < zones.Count; z++)
        {
            JSONArray entries = JSON.Parse(((TextAsset)Resources.Load("Levels/" + (string)zones[z]["ZoneJson"])).text)["Levels"].AsArray;
            for (int i = 0; i < entries.Count; i++)
                yield return entries[i];
        }
    }
}
