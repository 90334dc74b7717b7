// Stand-in for Unity's engine services (written for this project, not Unity's code): Time, Input, Screen,
// Application, Debug, Resources, scenes, physics (sphere and box colliders, raycasts, trigger contacts),
// and components that render or play nothing: Camera, Animator, AudioSource, renderers, particles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        // The frame step the host runs at (1/60 s unless the host sets another).
        public static float frameStep = 1f / 60f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Here this is the game clock, which advances by frameStep each frame, unlike Unity, where
        /// it is the real time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        /// <summary>
        /// Each frame lasts exactly frameStep (1/60 s by default) in this stub, unlike Unity, which
        /// measures the real length of each frame.
        /// </summary>
        internal static void BeginFrame() { deltaTime = frameStep; time += deltaTime; }
        internal static void Reset() { time = 0f; deltaTime = 0f; }
    }

    public enum KeyCode { UpArrow, DownArrow }

    public static class Input
    {
        private static bool s_down, s_wasDown, s_downThisFrame, s_upThisFrame;
        private static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_keysThisFrame = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }

        // Host side: the finger (mouse button 0) at a screen point, and a key pressed for the next frame.
        public static void SetTouch(bool down, Vector2 position) { s_down = down; mousePosition = position; }
        public static void PressKey(KeyCode key) { s_keys.Add(key); }

        /// <summary>
        /// Only button 0 is tracked in this stub, so every other button reads as up, unlike Unity,
        /// which reports each mouse button.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_upThisFrame; }
        public static bool GetKeyDown(KeyCode key) { return s_keysThisFrame.Contains(key); }

        internal static void BeginFrame()
        {
            s_downThisFrame = s_down && !s_wasDown;
            s_upThisFrame = !s_down && s_wasDown;
            s_wasDown = s_down;
            s_keysThisFrame.Clear();
            s_keysThisFrame.UnionWith(s_keys);
            s_keys.Clear();
        }
        internal static void Reset() { s_down = s_wasDown = s_downThisFrame = s_upThisFrame = false; s_keys.Clear(); s_keysThisFrame.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed and settable values here (1080 by 1920 by default), unlike
        /// Unity, where they are read-only and report the actual screen.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        private static string s_dataPath;
        private static SystemLanguage? s_language;

        public static RuntimePlatform platform
        {
            get { return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer; }
        }

        // The machine's language, from LANG (fr_FR.UTF-8 gives French); the host or a test may set another.
        public static SystemLanguage systemLanguage
        {
            get { return s_language ?? (s_language = LanguageOf(Environment.GetEnvironmentVariable("LANG"))).Value; }
            // This setter does not exist in Unity, where systemLanguage is read-only.
            set { s_language = value; }
        }
        private static SystemLanguage LanguageOf(string lang)
        {
            string code = string.IsNullOrEmpty(lang) ? "en" : lang.Split('_', '.', '-')[0].ToLowerInvariant();
            if (code == "c" || code == "posix") code = "en";
            var names = new Dictionary<string, SystemLanguage>
            {
                { "en", SystemLanguage.English }, { "fr", SystemLanguage.French }, { "de", SystemLanguage.German }, { "es", SystemLanguage.Spanish },
                { "it", SystemLanguage.Italian }, { "pt", SystemLanguage.Portuguese }, { "nl", SystemLanguage.Dutch }, { "ru", SystemLanguage.Russian },
                { "ja", SystemLanguage.Japanese }, { "ko", SystemLanguage.Korean }, { "zh", SystemLanguage.ChineseSimplified }, { "ar", SystemLanguage.Arabic },
                { "he", SystemLanguage.Hebrew }, { "tr", SystemLanguage.Turkish }, { "pl", SystemLanguage.Polish }, { "sv", SystemLanguage.Swedish },
            };
            return names.TryGetValue(code, out SystemLanguage l) ? l : SystemLanguage.Unknown;
        }

        // The save folder: GAME_DATA_PATH when set, else a folder in the user's local data; tests set their own.
        public static string persistentDataPath
        {
            get
            {
                if (s_dataPath == null)
                    s_dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH")
                        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "spacegame");
                Directory.CreateDirectory(s_dataPath);
                return s_dataPath;
            }
            set { s_dataPath = value; }
        }
    }

    public static class Debug
    {
        // Logs go to standard error, so the host's own output stays readable.
        public static bool enabled = true;
        private static void Write(string kind, object message) { if (enabled) Console.Error.WriteLine(kind + message); }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
    }

    // Art and text assets: blank placeholders named after their path, and TextAssets read from Resources/.
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }
    public class Sprite : Object { }
    public class Font : Object { }
    public class AudioClip : Object { }
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public static class Resources
    {
        private static readonly string[] s_textExtensions = { ".csv", ".json", ".txt" };
        // Where text assets are read from: Resources/ beside the running assembly, unless a test points elsewhere.
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, null); }

        // A TextAsset from Resources/<path>.csv|.json|.txt beside the running assembly, a prefab the host
        // registered, a blank art placeholder of the type asked for (or told by the path), else null.
        public static Object Load(string path, Type type)
        {
            if (type == null || type == typeof(TextAsset) || type == typeof(Object))
                foreach (string ext in s_textExtensions)
                {
                    string file = Path.Combine(folder, path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            if (type == null || type == typeof(GameObject) || type == typeof(Object))
            {
                GameObject prefab = EngineHost.LoadPrefab(path);
                if (prefab != null) return prefab;
            }
            // When no asset is found, this stub may still return a blank Sprite, Material, Font or
            // AudioClip, picked from words in the path. Unity returns null when there is no such
            // asset.
            if (type == null) type = ArtTypeOf(path);
            if (type == null || !(type == typeof(Sprite) || type == typeof(Material) || type == typeof(Font) || type == typeof(AudioClip)))
                return null;
            var art = (Object)Activator.CreateInstance(type);
            art.name = Path.GetFileName(path);
            return art;
        }

        private static Type ArtTypeOf(string path)
        {
            string p = path.ToLowerInvariant();
            if (p.Contains("font")) return typeof(Font);
            if (p.Contains("mat")) return typeof(Material);
            if (p.Contains("audio") || p.Contains("sound") || p.Contains("music") || p.Contains("sfx")) return typeof(AudioClip);
            if (p.Contains("icon") || p.Contains("sprite")) return typeof(Sprite);
            return null;
        }
    }

    public enum FullScreenMovieControlMode { Hidden }
    public enum FullScreenMovieScalingMode { AspectFill }
    public static class Handheld
    {
        /// <summary>
        /// No movie plays in this stub, and the call always returns true, whereas Unity plays the
        /// movie full screen.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return true; }
    }

    public class Camera : Behaviour
    {
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); } }
    }
    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Here isPlaying stays true until Stop is called, unlike Unity, which clears it once a
        /// non-looping clip finishes.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    // An Animator has no clips of its own: it records the state it was last asked to play. The host may say
    // what a state leaves behind once it has played (RegisterStateEnd), because clips are assets.
    public class Animator : Behaviour
    {
        private static readonly Dictionary<string, Action<Animator>> s_stateEnds = new Dictionary<string, Action<Animator>>();
        internal static readonly List<Animator> s_pendingEnds = new List<Animator>();
        public string currentState { get; private set; }

        public static void RegisterStateEnd(string state, Action<Animator> leavesBehind) { s_stateEnds[state] = leavesBehind; }
        public void Play(string state) { Enter(state); }
        public void CrossFade(string state, float duration) { Enter(state); }
        private void Enter(string state)
        {
            currentState = state;
            if (s_stateEnds.ContainsKey(state) && !s_pendingEnds.Contains(this)) s_pendingEnds.Add(this);
        }
        internal static void ApplyStateEnds()
        {
            foreach (Animator a in s_pendingEnds.ToList())
                if (a != null && a.enabled && a.currentState != null && s_stateEnds.TryGetValue(a.currentState, out Action<Animator> end)) end(a);
            s_pendingEnds.Clear();
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        internal override bool IsEnabledForMessages { get { return enabled; } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public void Clear() { }
    }
    public class LineRenderer : Renderer
    {
        private Vector3[] m_positions = new Vector3[0];
        public int positionCount { get { return m_positions.Length; } set { Array.Resize(ref m_positions, value); } }
        public void SetVertexCount(int count) { positionCount = count; }
        /// <summary>
        /// The widths are ignored in this stub, unlike Unity, which uses them to draw the line.
        /// </summary>
        public void SetWidth(float start, float end) { }
        public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_positions[index]; }
    }
    public class ParticleSystem : Component
    {
        /// <summary>
        /// Play and Stop do nothing in this stub, unlike Unity, which starts and stops particle
        /// emission.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        internal static Scene s_activeScene = new Scene("");
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() { return s_activeScene; }
        // At the end of the frame the current scene's objects are destroyed and the host builds the new one.
        public static void LoadScene(string sceneName) { EngineHost.s_sceneToLoad = sceneName; }
        internal static void RaiseSceneLoaded() { sceneLoaded?.Invoke(s_activeScene, LoadSceneMode.Single); }
    }
}
