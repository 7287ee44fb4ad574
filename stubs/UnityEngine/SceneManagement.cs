// Stand-in for UnityEngine.SceneManagement (CoreModule): scenes holding their root objects, loaded by name or path.
using System;
using System.Collections.Generic;
using System.IO;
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
        public bool isLoaded => SceneManager._loaded.Contains(this);
        public bool IsValid() => _handle != 0;
        public GameObject[] GetRootGameObjects()
        {
            Scene self = this;
            return GameObject._all.Where(g => Object.IsAlive(g) && g.transform.parent == null && g.scene == self).ToArray();
        }

        public bool Equals(Scene other) => _handle == other._handle;
        public override bool Equals(object? obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => _handle;
        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;
        public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;
    }

    public static class SceneManager
    {
        private static int _nextHandle = 1;
        internal static readonly List<Scene> _loaded = new() { New("", "") };
        private static Scene _active = _loaded[0];
        internal static readonly Scene _dontDestroyOnLoad = New("DontDestroyOnLoad", "");

        public static event UnityAction<Scene, LoadSceneMode>? sceneLoaded;
        public static event UnityAction<Scene>? sceneUnloaded;
        public static event UnityAction<Scene, Scene>? activeSceneChanged;

        private static Scene New(string name, string path) => new() { _handle = _nextHandle++, _name = name, _path = path };

        public static Scene GetActiveScene() => _active;
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = _active;
            _active = scene;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneByName(string name) => _loaded.FirstOrDefault(s => s.name == name || s.path == name);
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
            go._scene = scene;
            go._dontDestroyOnLoad = false;
        }

        /// <summary>Loads a scene by name or by path ("Assets/.../name.unity"); Single replaces every loaded scene.</summary>
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            bool isPath = sceneName.Contains('/') || sceneName.EndsWith(".unity", StringComparison.OrdinalIgnoreCase);
            // Any name gives a new, empty scene here. Unity loads the scene's saved contents and
            // logs an error if no scene in the build has that name or path.
            Scene scene = New(isPath ? Path.GetFileNameWithoutExtension(sceneName) : sceneName, isPath ? sceneName : $"Assets/Scenes/{sceneName}.unity");
            if (mode == LoadSceneMode.Single)
            {
                foreach (Scene old in _loaded.ToArray())
                {
                    foreach (GameObject g in old.GetRootGameObjects()) g.DestroyNow();
                    _loaded.Remove(old);
                    sceneUnloaded?.Invoke(old);
                }
            }
            _loaded.Add(scene);
            sceneLoaded?.Invoke(scene, mode);
            if (mode == LoadSceneMode.Single) SetActiveScene(scene);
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
