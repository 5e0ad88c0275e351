// Stand-in for UnityEngine.SceneManagement: scenes are builder methods registered by the program that
// plays them (RegisterScene); LoadScene destroys what is not kept on load, runs the builder, wakes the
// new objects and raises sceneLoaded. A load asked for during a frame happens when the frame ends.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }

        public string name { get; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pending;
        static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
            pending = sceneName;
            if (!EngineLoop.InFrame) LoadPending();
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            foreach (GameObject root in GameObject.roots.ToArray())
            {
                if (!root.keepOnLoad) Object.DestroyImmediate(root);
            }
            active = new Scene(name);
            using (EngineLoop.HoldActivation()) builders[name]();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
