// Stand-in for UnityEngine.SceneManagement (UnityEngine.CoreModule): one scene is loaded at a time;
// loading one raises sceneLoaded and the scene-change events. Scene contents are the game's.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal int _handle;
        internal string _name, _path;
        public string name => _name ?? "";
        public string path => _path ?? "";
        public int handle => _handle;
        public int buildIndex { get; internal set; }
        public bool isLoaded => _handle != 0;
        public bool IsValid() => _handle != 0;
        public GameObject[] GetRootGameObjects() => GameObject._all.Where(g => Object.IsAlive(g) && g.transform.parent == null && !g._dontDestroyOnLoad).ToArray();

        public bool Equals(Scene other) => _handle == other._handle;
        public override bool Equals(object? obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => _handle;
        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;
        public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;
    }

    public static class SceneManager
    {
        private static int _nextHandle = 1;
        private static Scene _active = new() { _handle = _nextHandle++, _name = "", _path = "" };

        public static event UnityAction<Scene, LoadSceneMode>? sceneLoaded;
        public static event UnityAction<Scene>? sceneUnloaded;
        public static event UnityAction<Scene, Scene>? activeSceneChanged;

        public static int sceneCount => 1;
        public static Scene GetActiveScene() => _active;
        public static bool SetActiveScene(Scene scene) => scene == _active;

        /// <summary>Loads a scene by name: with Single, objects not kept by DontDestroyOnLoad are destroyed first.</summary>
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Scene old = _active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in old.GetRootGameObjects()) g.DestroyNow();
                sceneUnloaded?.Invoke(old);
            }
            var scene = new Scene { _handle = _nextHandle++, _name = sceneName, _path = $"Assets/Scenes/{sceneName}.unity" };
            if (mode == LoadSceneMode.Single) _active = scene;
            sceneLoaded?.Invoke(scene, mode);
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, scene);
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            EngineHost.Post(() => { LoadScene(sceneName, mode); op.Complete(); });
            return op;
        }
    }
}
