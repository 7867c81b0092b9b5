// Stand-in for the Unity engine: scene loading (UnityEngine.SceneManagement). The host registers
// a builder for each scene by name; its index is the order of registration. A load runs at the
// start of the next frame: the scene's root object, named after the scene, is made and handed to
// the builder, and the objects wake once it is built. Single loads destroy everything not kept
// with DontDestroyOnLoad first; Additive loads keep the rest.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<string> names = new List<string>();
        static readonly Dictionary<string, Action<Transform>> builders = new Dictionary<string, Action<Transform>>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> queue = new List<(string, LoadSceneMode, AsyncOperation)>();
        static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void Register(string sceneName, Action<Transform> build)
        {
            if (!builders.ContainsKey(sceneName))
            {
                names.Add(sceneName);
            }
            builders[sceneName] = build;
        }

        internal static void Clear()
        {
            names.Clear();
            builders.Clear();
            queue.Clear();
            sceneLoaded = null;
            active = new Scene();
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadSceneAsync(names[sceneBuildIndex]);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = new AsyncOperation();
            queue.Add((sceneName, mode, op));
            return op;
        }

        internal static void ProcessLoads()
        {
            var loads = queue.ToArray();
            queue.Clear();
            foreach (var load in loads)
            {
                Scene scene = new Scene { name = load.name };
                if (load.mode == LoadSceneMode.Single)
                {
                    foreach (GameObject go in Engine.objects.ToArray())
                    {
                        if (go.transform.parent == null && !go.keepOnLoad)
                        {
                            Engine.DestroyNow(go);
                        }
                    }
                    active = scene;
                }
                Engine.Build(() => builders[load.name](new GameObject(load.name).transform));
                load.op.isDone = true;
                sceneLoaded?.Invoke(scene, load.mode);
            }
        }
    }
}
