// Stand-in for the Unity engine (for the player): scenes, built by the player's registered builders.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// GetSceneByName gives null for a name no scene has, where Unity returns an invalid Scene
    /// struct; UnloadSceneAsync unloads at once and returns a finished operation, unlike Unity's
    /// asynchronous unload.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    public class Scene
    {
        internal List<GameObject> roots = new List<GameObject>();
        internal bool awake;
        public string name { get; }
        public bool isLoaded { get; internal set; }
        internal Scene(string name, bool loaded = false) { this.name = name; awake = isLoaded = loaded; }
        public GameObject[] GetRootGameObjects() => roots.ToArray();
    }

    public static class SceneManager
    {
        public static int sceneCount => Engine.scenes.Count;
        public static Scene GetSceneAt(int index) => Engine.scenes[index];
        public static Scene GetActiveScene() => Engine.active;
        public static Scene GetSceneByName(string name) => Engine.scenes.Find(s => s.name == name);
        public static bool SetActiveScene(Scene scene)
        {
            if (scene == null || !scene.isLoaded || !Engine.scenes.Contains(scene)) return false;
            Engine.active = scene;
            return true;
        }
        // Loads happen at the start of the next frame.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.loads.Add((sceneName, mode, null));
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            Engine.loads.Add((sceneName, mode, op));
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            Engine.Unload(scene);
            return new AsyncOperation { done = true, progress = 1f };
        }
    }
}
