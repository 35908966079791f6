// A stand-in for Unity's SceneManager; not Unity. There are no scene files: the host registers one builder per
// build index, and loading a scene runs it, then wakes the objects it made, as Unity does after a load.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
        public bool isLoaded { get { int h = handle; return h != 0 && SceneManager.loaded.Any(s => s.handle == h); } }
        public bool IsValid() => handle != 0;
    }

    public static class SceneManager
    {
        internal static readonly List<Scene> loaded = new List<Scene>();
        private static readonly Dictionary<int, (string name, Action build)> builders = new Dictionary<int, (string, Action)>();
        private static Scene? loading;
        private static int nextHandle = 1;

        /// <summary>Registers the builder that makes the objects of the scene at that build index.</summary>
        public static void RegisterBuilder(int buildIndex, string name, Action build) => builders[buildIndex] = (name, build);

        public static Scene GetActiveScene() => loaded.Count > 0 ? loaded[0] : default;

        public static Scene GetSceneByBuildIndex(int buildIndex) => loaded.FirstOrDefault(s => s.buildIndex == buildIndex);

        /// <summary>
        /// This stub builds the scene and wakes its objects before LoadScene returns; in Unity a
        /// LoadScene call finishes loading only in the next frame.
        /// </summary>
        public static void LoadScene(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var scene in loaded.ToList()) Unload(scene);
            var (name, build) = builders[buildIndex];
            var newScene = new Scene { handle = nextHandle++, buildIndex = buildIndex, name = name };
            loaded.Add(newScene);
            var outer = loading;
            loading = newScene;
            bool defer = Host.deferActivation;
            Host.deferActivation = true;
            build();
            Host.deferActivation = defer;
            foreach (var go in GameObject.all.Where(g => g.transform.parent == null && g.ownScene.handle == newScene.handle).ToList())
                Host.ActivateTree(go);
            loading = outer;
        }

        public static AsyncOperation LoadSceneAsync(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(buildIndex, mode);
            // The scene is already fully loaded when this returns, so isDone is true at once;
            // Unity loads it over later frames.
            return new AsyncOperation { isDone = true };
        }

        public static AsyncOperation UnloadSceneAsync(int buildIndex)
        {
            var scene = GetSceneByBuildIndex(buildIndex);
            if (scene.IsValid()) Unload(scene);
            return new AsyncOperation { isDone = true };
        }

        private static void Unload(Scene scene)
        {
            foreach (var go in GameObject.all.Where(g => !g.isAsset && g.transform.parent == null && g.scene.handle == scene.handle).ToList())
                go.DestroyTree();
            loaded.RemoveAll(s => s.handle == scene.handle);
        }

        internal static Scene SceneForNewObjects() => loading ?? GetActiveScene();

        internal static void Reset()
        {
            loaded.Clear();
            builders.Clear();
            loading = null;
        }
    }
}
