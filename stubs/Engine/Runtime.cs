// Stand-in for the Unity engine (for the player): time, input, screen, application, log, random, resources, bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.T;
        /// <summary>
        /// Every frame is 0.02 s here, where Unity's deltaTime varies from frame to frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly List<KeyCode> keys = new List<KeyCode>();
        static Touch[] now = new Touch[0];
        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches => now;
        public static Touch GetTouch(int index) => now[index];
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// A key counts as held only in the frame it was set, so GetKey matches GetKeyDown. In
        /// Unity it stays true for as long as the key is down.
        /// </summary>
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => Mouse(button, TouchPhase.Began);
        public static bool GetMouseButton(int button) => Mouse(button, TouchPhase.Moved) || Mouse(button, TouchPhase.Stationary);
        public static bool GetMouseButtonUp(int button) => Mouse(button, TouchPhase.Ended);
        static bool Mouse(int b, TouchPhase p) => b == 0 && now.Length > 0 && now[0].phase == p;

        // Driver: input for the next frame only.
        public static void SetKeyDown(KeyCode key) => keys.Add(key);
        public static void SetTouch(Vector2 position, TouchPhase phase)
        {
            now = new[] { new Touch { position = position, phase = phase } };
            mousePosition = position;
        }
        internal static void Clear()
        {
            keys.Clear();
            now = new Touch[0];
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed, and SetResolution has no effect.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string data;
        public static string persistentDataPath
        {
            get
            {
                if (data == null)
                {
                    data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "game-player");
                    Directory.CreateDirectory(data);
                }
                return data;
            }
            set { data = value; }
        }
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.SendAll("OnApplicationQuit");
            // Quit only sends OnApplicationQuit and raises a flag for the driver. Unlike in Unity,
            // the game keeps running.
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild => false;
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
    }

    public static class Random
    {
        static System.Random r = new System.Random();
        public static void InitState(int seed) => r = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : r.Next(min, max);
        public static float Range(float min, float max) => min + (max - min) * value;
        public static float value => (float)r.Next(0x1000001) / 0x1000000;
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text => new StreamReader(new MemoryStream(bytes)).ReadToEnd();
        internal TextAsset(string name, byte[] data) { this.name = name; bytes = data; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (Engine.prefabs.TryGetValue(path, out var o) && type.IsInstanceOfType(o)) return o;
            // Any path gives a new empty Sprite, even one with no file behind it, where Unity
            // would return null.
            if (type == typeof(Sprite)) return new Sprite { name = path };
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(f));
            return null;
        }
    }

    // A bundle is a zip file whose entries are text assets, named by their file name without extension.
    public class AssetBundle : Object
    {
        readonly List<TextAsset> assets = new List<TextAsset>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            var b = new AssetBundle { name = Path.GetFileName(path) };
            try
            {
                using (var z = ZipFile.OpenRead(path))
                    foreach (var e in z.Entries)
                    {
                        if (e.Name == "") continue;
                        var m = new MemoryStream();
                        using (var s = e.Open()) s.CopyTo(m);
                        b.assets.Add(new TextAsset(Path.GetFileNameWithoutExtension(e.Name), m.ToArray()));
                    }
            }
            catch (InvalidDataException) { Debug.LogError("Failed to read data for the AssetBundle '" + b.name + "'."); return null; }
            return b;
        }
        public Object LoadAsset(string name) => LoadAsset<Object>(name);
        public T LoadAsset<T>(string name) where T : Object =>
            assets.Find(a => string.Equals(a.name, Path.GetFileNameWithoutExtension(name), StringComparison.OrdinalIgnoreCase)) as T;
        public Object[] LoadAllAssets() => assets.ToArray();
        public T[] LoadAllAssets<T>() where T : Object => assets.FindAll(a => a is T).ConvertAll(a => (T)(Object)a).ToArray();
        /// <summary>
        /// The flag is ignored, so assets already taken from the bundle stay usable even when it is
        /// true. In Unity, true destroys them.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => dead = true;
    }
}
