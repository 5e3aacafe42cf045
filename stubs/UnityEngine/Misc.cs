// Stand-in for Unity's engine (UnityEngine): Time, Input, Screen, Application, Resources, Debug,
// SystemInfo, GUI and Camera, all driven by Engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's static services through Engine state. Links, quit and level loads are
    /// recorded as requests, and logs go to Engine.LogWriter. Resources checks Engine prefabs
    /// before text files.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool button, buttonDown, buttonUp;

        public static Vector3 mousePosition { get; internal set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int b) => b == 0 && buttonDown;
        public static bool GetMouseButtonUp(int b) => b == 0 && buttonUp;
        /// <summary>
        /// Only button 0 is tracked; Unity also reports other buttons.
        /// </summary>
        public static bool GetMouseButton(int b) => b == 0 && button;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1600;
        public static int height { get; private set; } = 900;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor,
        IPhonePlayer, Android, LinuxPlayer
    }

    public static class Application
    {
        public static RuntimePlatform platform => Engine.Platform;
        public static string persistentDataPath => Engine.PersistentDataPath;
        public static void OpenURL(string url) => Engine.OpenedUrls.Add(url);
        public static void Quit() => Engine.QuitRequested = true;
        public static void LoadLevel(string name) => Engine.RequestLoad(name);
        public static AsyncOperation LoadLevelAsync(string name) => Engine.RequestLoad(name);
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes" };

        public static Object Load(string path)
        {
            GameObject prefab = Engine.Prefab(path);
            if (prefab != null) return prefab;
            foreach (string ext in textExtensions)
            {
                string file = Path.Combine(Engine.ResourcesPath, path + ext);
                if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (Load(path) is T found) return found;
            // A missing clip still yields a 0.2 s AudioClip, where Unity returns null.
            if (typeof(T) == typeof(AudioClip)) return (T)(Object)new AudioClip(Path.GetFileName(path), 0.2f);
            return null;
        }

        public static Object[] LoadAll(string path)
        {
            var list = new List<Object>();
            string folder = path.Trim('/');
            foreach (string prefab in Engine.PrefabPaths())
                if (folder.Length == 0 || prefab.StartsWith(folder + "/", StringComparison.Ordinal))
                    list.Add(Engine.Prefab(prefab));
            string dir = Path.Combine(Engine.ResourcesPath, folder);
            if (Directory.Exists(dir))
            {
                var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                    if (Array.IndexOf(textExtensions, Path.GetExtension(file)) >= 0)
                        list.Add(new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) });
            }
            return list.ToArray();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.LogWriter.WriteLine(message);
        public static void LogError(object message) => Engine.LogWriter.WriteLine("Error: " + message);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Engine.DeviceId;
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) => Engine.GuiLabels.Add(text);
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public bool isOrthoGraphic { get => orthographic; set => orthographic = value; }
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// Gives pixel offsets from the screen centre, ignoring the camera's position and size,
        /// unlike Unity.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v) =>
            new Vector3((v.x - 0.5f) * Screen.width, (v.y - 0.5f) * Screen.height, v.z);

        /// <summary>
        /// Returns the first active, enabled camera without Unity's MainCamera tag check.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects())
                    if (go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }
    }
}
