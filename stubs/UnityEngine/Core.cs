// Stand-in for the Unity engine's object model (written for this project, not Unity's code): objects,
// GameObjects with components, the messages found by name (Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable, OnDestroy), coroutines, Instantiate/Destroy and Unity's `== null` for destroyed objects.
// It renders nothing. EngineHost is the host-facing part: it runs frames, builds scenes and prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        public string name { get; set; }

        public override string ToString() { return name; }
        public override bool Equals(object other) { return other is Object o ? this == o : false; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_destroyed;
            bool bNull = b is null || b.m_destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_persistent = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Clone(original, null); }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (Component c in go.m_components)
                    if (type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken, m_started, m_onEnableSent;
        internal List<Coroutine> m_coroutines = new List<Coroutine>();

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public new string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

        internal virtual bool IsEnabledForMessages { get { return true; } }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_gameObject != null && m_gameObject.activeInHierarchy && m_awoken && !m_gameObject.IsAsset)
                    EngineHost.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
        internal override bool IsEnabledForMessages { get { return m_enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// A routine started on an inactive object ends in its first Step with nothing logged.
        /// Unity instead logs an error and refuses to start the coroutine.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            m_coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_done = true; }
    }

    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal bool m_done;
        private object m_waitingOn;
        private float m_resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_routine = routine; }

        // Resumes the routine when what it waits on is over; endOfFrame tells the end-of-frame pass.
        internal void Tick(bool endOfFrame)
        {
            if (m_done) return;
            if (m_waitingOn is WaitForEndOfFrame) { if (endOfFrame) Step(); return; }
            if (endOfFrame) return;
            if (m_waitingOn is WaitForSeconds && Time.time < m_resumeTime) return;
            if (m_waitingOn is Coroutine inner && !inner.m_done) return;
            if (m_waitingOn is IEnumerator) return;
            Step();
        }

        internal void Step()
        {
            if (m_done) return;
            if (m_owner == null || !m_owner.gameObject.activeInHierarchy) { m_done = true; return; }
            m_waitingOn = null;
            bool more;
            try { more = m_routine.MoveNext(); }
            catch (Exception e) { m_done = true; Debug.LogException(e); return; }
            if (!more) { m_done = true; return; }
            object current = m_routine.Current;
            if (current is IEnumerator nested) current = m_owner.StartCoroutine(nested);
            if (current is WaitForSeconds wait) m_resumeTime = Time.time + wait.m_seconds;
            m_waitingOn = current;
        }
    }

    // The host's part of the stand-in: it runs frames, loads scenes through builders and makes prefabs.
    public static class EngineHost
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly Dictionary<string, Action> s_sceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Func<GameObject>> s_prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> s_prefabAssets = new Dictionary<string, GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<Component> s_pendingAwake = new List<Component>();
        private static int s_buildDepth;
        internal static string s_sceneToLoad;

        public static void RegisterScene(string name, Action builder) { s_sceneBuilders[name] = builder; }
        public static void RegisterPrefab(string path, Func<GameObject> builder) { s_prefabBuilders[path] = builder; s_prefabAssets.Remove(path); }

        // Destroys every object, persistent ones too, and forgets the time: a fresh start for tests.
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
            s_objects.Clear();
            s_destroyQueue.Clear();
            s_pendingAwake.Clear();
            s_prefabAssets.Clear();
            s_sceneToLoad = null;
            SceneManagement.SceneManager.s_activeScene = new SceneManagement.Scene("");
            Time.Reset();
            Input.Reset();
            Physics.s_touching.Clear();
            Animator.s_pendingEnds.Clear();
        }

        // Loads a scene now: what SceneManager.LoadScene does at the end of the frame.
        public static void LoadSceneNow(string name)
        {
            s_sceneToLoad = null;
            if (!s_sceneBuilders.TryGetValue(name, out Action builder)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
            foreach (GameObject go in s_objects.ToList())
                if (go.transform.parent == null && !go.m_persistent && !go.IsAsset) DestroyNow(go);
            SceneManagement.SceneManager.s_activeScene = new SceneManagement.Scene(name);
            Build(builder);
            SceneManagement.SceneManager.RaiseSceneLoaded();
        }

        // Runs a builder with Awake/OnEnable held back until it has ended, as a scene's objects are all in place before Awake.
        public static void Build(Action builder)
        {
            s_buildDepth++;
            try { builder(); }
            finally { s_buildDepth--; }
            if (s_buildDepth == 0) FlushAwake();
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (s_prefabAssets.TryGetValue(path, out GameObject asset) && asset != null) return asset;
            if (!s_prefabBuilders.TryGetValue(path, out Func<GameObject> builder)) return null;
            GameObject root = null;
            s_buildDepth++;
            try { root = builder(); }
            finally { s_buildDepth--; }
            MarkAsset(root.transform, path);
            s_pendingAwake.RemoveAll(c => c.gameObject.IsAsset);
            if (s_buildDepth == 0) FlushAwake();
            s_prefabAssets[path] = root;
            return root;
        }

        private static void MarkAsset(Transform t, string path)
        {
            t.gameObject.m_assetPath = path;
            foreach (Transform child in t.m_children) MarkAsset(child, path);
        }

        public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

        public static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            Physics.UpdateTriggers();
            List<Component> all = Behaviours();
            foreach (Component c in all)
                if (Alive(c) && !c.m_started && c.m_awoken) { c.m_started = true; Send(c, "Start"); }
            foreach (Component c in all) if (Alive(c) && c.m_started) Send(c, "Update");
            // Coroutines run on while their behaviour is disabled, as in Unity; only an inactive object stops them.
            foreach (Component c in all) if (!c.m_destroyed && c.gameObject.activeInHierarchy) TickCoroutines(c, false);
            foreach (Component c in all) if (Alive(c) && c.m_started) Send(c, "LateUpdate");
            foreach (Component c in Behaviours()) TickCoroutines(c, true);
            Animator.ApplyStateEnds();
            FlushDestroy();
            if (s_sceneToLoad != null) LoadSceneNow(s_sceneToLoad);
        }

        private static bool Alive(Component c) { return !c.m_destroyed && c.IsEnabledForMessages && c.gameObject.activeInHierarchy; }

        private static List<Component> Behaviours()
        {
            var list = new List<Component>();
            foreach (GameObject go in s_objects)
                if (!go.m_destroyed && !go.IsAsset && go.activeInHierarchy)
                    foreach (Component c in go.m_components) if (c is MonoBehaviour) list.Add(c);
            return list;
        }

        private static void TickCoroutines(Component c, bool endOfFrame)
        {
            foreach (Coroutine co in c.m_coroutines.ToList()) co.Tick(endOfFrame);
            c.m_coroutines.RemoveAll(co => co.m_done);
        }

        internal static IEnumerable<GameObject> LiveObjects() { return s_objects.Where(go => !go.m_destroyed && !go.IsAsset).ToList(); }

        internal static void Register(GameObject go) { s_objects.Add(go); }

        // Sends a message found by name (public or private), as Unity does; returns false when there is none.
        public static bool Send(Component c, string message, params object[] args)
        {
            Type type = c.GetType();
            if (!s_methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                s_methods[(type, message)] = method;
            }
            if (method == null) return false;
            object result;
            try { result = method.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); throw e.InnerException; }
            if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            return true;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.IsAsset) return;
            if (s_buildDepth > 0) { s_pendingAwake.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Wake(c);
        }

        private static void FlushAwake()
        {
            List<Component> pending = s_pendingAwake.ToList();
            s_pendingAwake.Clear();
            foreach (Component c in pending)
                if (!c.m_destroyed && !c.gameObject.IsAsset && c.gameObject.activeInHierarchy) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                Send(c, "Awake");
            }
            if (!c.m_destroyed && c.IsEnabledForMessages && c.gameObject.activeInHierarchy && !c.m_onEnableSent)
            {
                c.m_onEnableSent = true;
                Send(c, "OnEnable");
            }
        }

        // Called when a GameObject's activeInHierarchy changes.
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.IsAsset) return;
            foreach (Component c in go.m_components.ToList())
            {
                if (nowActive)
                {
                    if (s_buildDepth > 0) { if (!s_pendingAwake.Contains(c)) s_pendingAwake.Add(c); }
                    else Wake(c);
                }
                else
                {
                    foreach (Coroutine co in c.m_coroutines) co.m_done = true;
                    c.m_coroutines.Clear();
                    if (c.m_onEnableSent) { c.m_onEnableSent = false; if (c.IsEnabledForMessages) Send(c, "OnDisable"); }
                }
            }
            foreach (Transform child in go.transform.m_children.ToList())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj is null) return;
            s_destroyQueue.Add(obj);
        }

        private static void FlushDestroy()
        {
            var due = s_destroyQueue.ToList();
            s_destroyQueue.Clear();
            foreach (Object obj in due) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_children.ToList()) DestroyNow(child.gameObject);
                bool wasActive = go.activeInHierarchy;
                foreach (Component c in go.m_components.ToList()) DestroyComponent(c, wasActive);
                go.m_destroyed = true;
                if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
                s_objects.Remove(go);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.m_components.Remove(comp);
            }
            else obj.m_destroyed = true;
        }

        private static void DestroyComponent(Component c, bool wasActive)
        {
            foreach (Coroutine co in c.m_coroutines) co.m_done = true;
            if (wasActive && c.m_onEnableSent && c.IsEnabledForMessages && !c.gameObject.IsAsset) Send(c, "OnDisable");
            if (c.m_awoken) Send(c, "OnDestroy");
            c.m_destroyed = true;
        }

        // Instantiate: a registered prefab is built afresh; any other object is copied with its children.
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // For an Object that is not a GameObject or Component, this is a shallow
                // memberwise copy, so list, array and class fields are shared with the original.
                // Unity's Instantiate gives the copy its own serialized data.
                Object copy = (Object)original.MemberwiseCloneObject();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject result;
            s_buildDepth++;
            try
            {
                // A registered prefab root is rebuilt by its builder rather than copied, so
                // changes made to the loaded prefab asset at run time don't reach the clone.
                // Unity's Instantiate copies the asset's current state.
                if (source.m_assetPath != null && s_prefabBuilders.TryGetValue(source.m_assetPath, out Func<GameObject> builder) && source.transform.parent == null)
                    result = builder();
                else
                    result = CopyHierarchy(source);
                result.name = source.name + "(Clone)";
                result.m_assetPath = null;
                if (parent != null) result.transform.SetParent(parent, false);
            }
            finally { s_buildDepth--; }
            if (s_buildDepth == 0) FlushAwake();
            // This returns the first component of that type on the new root. When the root has two
            // components of one type and the second is passed, Unity returns the matching copy,
            // but this gives the first.
            if (original is Component comp) return result.GetComponent(comp.GetType());
            return result;
        }

        private static GameObject CopyHierarchy(GameObject source)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObject(source, null, map);
            foreach (Object o in map.Values)
                if (o is Component c && !(c is Transform)) Remap(c, map);
            return copy;
        }

        private static GameObject CopyObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_activeSelf = source.m_activeSelf;
            map[source] = go;
            Transform t = source.transform;
            if (t is RectTransform rt) go.MakeRectTransform().CopyLayout(rt);
            map[t] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = t.localPosition;
            go.transform.localRotation = t.localRotation;
            go.transform.localScale = t.localScale;
            foreach (Component c in source.m_components)
            {
                if (c is Transform) continue;
                // Every field is copied, private and non-serialized ones included. Unity's
                // Instantiate copies only serialized fields, and the others keep the values their
                // initializers give.
                var copy = (Component)c.MemberwiseCloneObject();
                copy.m_gameObject = go;
                copy.m_awoken = copy.m_started = copy.m_onEnableSent = false;
                copy.m_coroutines = new List<Coroutine>();
                map[c] = copy;
                go.m_components.Add(copy);
                ComponentAdded(copy);
            }
            foreach (Transform child in t.m_children) CopyObject(child.gameObject, go.transform, map);
            return go;
        }

        private static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
                        f.SetValue(c, copy);
                    }
                    else if (value is IList list && value.GetType().IsGenericType && !f.IsInitOnly)
                    {
                        var copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
                        f.SetValue(c, copy);
                    }
                }
        }

        private static object MemberwiseCloneObject(this Object o)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        }
    }
}
