// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): play/ registers a builder per
// scene name; an asynchronous load reports progress over a few frames, then replaces the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<(AsyncOperation operation, string scene)> loads = new List<(AsyncOperation, string)>();
        private static string active;

        public static void Register(string sceneName, Action build)
        {
            builders[sceneName] = build;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = active };
        }

        public static void LoadScene(string sceneName)
        {
            Engine.Log("scene load " + sceneName);
            Engine.DestroySceneObjects();
            active = sceneName;
            Engine.Build(builders[sceneName]);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            loads.Add((operation, sceneName));
            return operation;
        }

        // Called at the end of each frame: progress in steps of 0.3, the scene change at 0.9.
        internal static void Process()
        {
            foreach (var load in loads.ToArray())
            {
                load.operation.progress = Math.Min(0.9f, load.operation.progress + 0.3f);
                if (load.operation.progress >= 0.9f)
                {
                    loads.Remove(load);
                    LoadScene(load.scene);
                    load.operation.progress = 1f;
                    load.operation.isDone = true;
                }
            }
        }

        internal static void Reset()
        {
            loads.Clear();
            active = null;
        }
    }
}
