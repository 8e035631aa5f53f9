// Stand-in for Unity's engine (not Unity): Time, scenes, Resources, PlayerPrefs (kept in memory,
// saved to a file the host picks), Debug and Application (they print), Input (keys the host holds),
// Screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset() { deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f; timeScale = 1f; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is always 1080 by 1920 here, whatever the display, while Unity reports the
        /// current screen size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return Engine.heldKeys.Contains(key); }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) { Console.WriteLine("[Application.OpenURL] " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[log] " + message); }
        /// <summary>
        /// The context is ignored here, while Unity uses it to highlight that object in the editor
        /// when the message is selected.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("[warning] " + message); }
        public static void LogError(object message) { Console.WriteLine("[error] " + message); }
        /// <summary>
        /// DrawLine and DrawRay draw nothing here, while Unity draws them in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.resources.TryGetValue(path, out Object asset) ? asset : null; }
    }

    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, object> values;

        internal static void Use(string path) { file = path; values = null; }

        // Loaded from the file on first use: one line a key, "i" or "s", the key, the value, tab-separated.
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (file != null && File.Exists(file))
                    foreach (string[] parts in File.ReadAllLines(file).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                        values[parts[1]] = parts[0] == "i" ? (object)int.Parse(parts[2]) : parts[2];
                return values;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static string GetString(string key) { return Values.TryGetValue(key, out object v) && v is string s ? s : string.Empty; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            if (file == null) return;
            File.WriteAllLines(file, Values.Select(p => (p.Value is int ? "i" : "s") + "\t" + p.Key + "\t" + p.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public class AsyncOperation { }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings { get { return Engine.buildSettings.Count; } }
        public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.activeScene }; }

        // As in Unity, the scene is loaded at the start of the next frame.
        public static void LoadScene(int sceneBuildIndex) { Engine.pendingScene = sceneBuildIndex; }
        /// <summary>
        /// This loads exactly as LoadScene does, at the next frame. The returned AsyncOperation has
        /// no progress or completion members, unlike Unity's.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { LoadScene(sceneBuildIndex); return new AsyncOperation(); }
    }
}
