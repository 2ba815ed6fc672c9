// Stand-in for the Unity engine (not Unity): application settings, time, logging, PlayerPrefs (a file
// under persistentDataPath), input state, resources (prefabs as JSON data), scenes and asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// In Unity each application gets its own lasting folder. Here persistentDataPath is one
        /// fixed folder under the system temp directory, and PlayerPrefs.json is written there as
        /// well.
        /// </summary>
        internal static string dataPath = Path.Combine(Path.GetTempPath(), "app-data");
        internal static string appVersion = "1.0.0";
        public static string persistentDataPath { get { return dataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets"); } }
        public static string version { get { return appVersion; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; }
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// The stackTrace argument is always empty here, while Unity passes the message's call
        /// stack to listeners.
        /// </summary>
        internal static void RaiseLog(string message, LogType type) { logMessageReceived?.Invoke(message, "", type); }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Time
    {
        public static float time { get { return Engine.time; } }
        public static float deltaTime { get { return Engine.deltaTime; } }
        public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(LogType logType, object message);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(LogType logType, object message)
        {
            if (!logEnabled) return;
            string text = message == null ? "Null" : message.ToString();
            if (EngineHost.PrintLog) Console.Error.WriteLine("log: " + text);
            Application.RaiseLog(text, logType);
        }
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        public static void Log(object message) { unityLogger.Log(LogType.Log, message); }
        public static void LogError(object message) { unityLogger.Log(LogType.Error, message); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = System.IO.File.Exists(File) ? (Dictionary<string, object>)Json.Parse(System.IO.File.ReadAllText(File)) : new Dictionary<string, object>();
                return values;
            }
        }
        /// <summary>
        /// Every Set rewrites the whole PlayerPrefs.json at once through Save. Unity keeps changes
        /// in memory until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, Json.Write(Values), Encoding.UTF8);
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        internal static string model = "Stand-in phone";
        public static string deviceModel { get { return model; } }
    }

    public static class Input
    {
        /// <summary>
        /// Only the left button (0) is tracked, so buttons 1 and 2 always give false, unlike Unity.
        /// The result is true only in the frame that Engine recorded in mouseUpFrame.
        /// </summary>
        public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.mouseUpFrame == Engine.frameCount; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>&lt;Resources&gt;/path.json is a prefab, path.wav an AudioClip; anything else is null.</summary>
        public static Object Load(string path)
        {
            Object asset;
            if (loaded.TryGetValue(path, out asset)) return asset;
            string file = Path.Combine(EngineHost.ResourcesPath, path);
            if (System.IO.File.Exists(file + ".json")) asset = Prefabs.Load(System.IO.File.ReadAllText(file + ".json"));
            else if (System.IO.File.Exists(file + ".wav")) { var clip = Wav.Decode(System.IO.File.ReadAllBytes(file + ".wav")); clip.name = Path.GetFileName(path); asset = clip; }
            if (asset != null) loaded[path] = asset;
            return asset;
        }
    }

    /// <summary>A prefab as data: nodes with name, active, pos, size, components and children.</summary>
    internal static class Prefabs
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Load(string text)
        {
            var pending = new List<KeyValuePair<Component, Dictionary<string, object>>>();
            var root = Build((Dictionary<string, object>)Json.Parse(text), null, pending);
            Func<string, GameObject> resolve = path =>
            {
                if (path == "") return root;
                var t = root.transform.Find(path);
                if (t == null) throw new FormatException("prefab " + root.name + ": no node '" + path + "'");
                return t.go;
            };
            foreach (var p in pending) Serialization.SetFields(p.Key, p.Value, resolve);
            return root;
        }

        static GameObject Build(Dictionary<string, object> node, Transform parent, List<KeyValuePair<Component, Dictionary<string, object>>> pending)
        {
            var go = new GameObject((string)node["name"], true, false);
            object v;
            if (node.TryGetValue("active", out v)) go.active = (bool)v;
            var rt = (RectTransform)go.transform;
            if (node.TryGetValue("pos", out v)) rt.localPosition = (Vector2)Serialization.FromJson(v, typeof(Vector2), null);
            if (node.TryGetValue("size", out v)) rt.sizeDelta = (Vector2)Serialization.FromJson(v, typeof(Vector2), null);
            if (parent != null) { rt.parentT = parent; parent.children.Add(rt); }
            if (node.TryGetValue("components", out v))
                foreach (Dictionary<string, object> c in (List<object>)v)
                {
                    var type = TypeOf((string)c["type"]);
                    var comp = typeof(Transform).IsAssignableFrom(type) ? go.transform : Engine.CreateComponent(go, type);
                    pending.Add(new KeyValuePair<Component, Dictionary<string, object>>(comp, c));
                }
            if (node.TryGetValue("children", out v))
                foreach (Dictionary<string, object> child in (List<object>)v) Build(child, rt, pending);
            return go;
        }

        static Type TypeOf(string name)
        {
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { all = e.Types; }
                foreach (var type in all)
                    if (type != null && (type.Name == name || type.FullName == name) && typeof(Component).IsAssignableFrom(type)) t = type;
            }
            if (t == null) throw new FormatException("no component class '" + name + "'");
            return types[name] = t;
        }
    }

    public class AssetBundle : Object
    {
        internal byte[] bytes;
        /// <summary>
        /// Unity loads a bundle in the background and reports done later. Here the request is
        /// already done when it is returned, and the bytes are not checked until LoadAsset parses
        /// them.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            var request = new AssetBundleCreateRequest { bundle = new AssetBundle { bytes = binary } };
            request.done = true;
            return request;
        }
        /// <summary>The stand-in's bundles hold one prefab in the same JSON data as Resources.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            var go = Prefabs.Load(Encoding.UTF8.GetString(bytes));
            return go.name == name ? go as T : null;
        }
        /// <summary>
        /// unloadAllLoadedObjects is ignored, so prefabs already returned by LoadAsset stay alive.
        /// Unity destroys them when the argument is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { bytes = null; destroyed = true; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle bundle;
        public AssetBundle assetBundle { get { return bundle; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Applied at the end of the frame: the old scene's objects go, the named scene is built.</summary>
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
    }
}
