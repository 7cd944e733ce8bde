// Stand-in for UnityEngine.SceneManagement: scenes by build index. The host registers a builder per index;
// a load unloads the current scene's objects (but those kept with DontDestroyOnLoad) and builds the new one.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static int active = -1;
        static int pending = -1;
        static AsyncOperation pendingAsync;
        /// <summary>How long an asynchronous load takes to reach 0.9, as a large scene would on a phone.</summary>
        public static float AsyncLoadSeconds = 2f;

        public static void Register(int buildIndex, Action builder) => builders[buildIndex] = builder;
        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        /// <summary>As in Unity, the load happens at the end of the current frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            pendingAsync = new AsyncOperation { allowSceneActivation = true };
            asyncIndex = sceneBuildIndex;
            return pendingAsync;
        }
        static int asyncIndex;

        /// <summary>Loads a scene now (the host's first scene).</summary>
        public static void LoadNow(int buildIndex)
        {
            EngineLoop.DestroySceneObjects();
            active = buildIndex;
            EngineLoop.BeginDefer();
            try { builders[buildIndex](); }
            finally { EngineLoop.EndDefer(); }
        }

        internal static void Advance()
        {
            if (pendingAsync != null)
            {
                pendingAsync.progress = Math.Min(0.9f, pendingAsync.progress + 0.9f * Time.deltaTime / AsyncLoadSeconds);
                if (pendingAsync.progress >= 0.9f && pendingAsync.allowSceneActivation)
                {
                    var op = pendingAsync;
                    pendingAsync = null;
                    LoadNow(asyncIndex);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
            if (pending >= 0)
            {
                int index = pending;
                pending = -1;
                LoadNow(index);
            }
        }

        internal static void ResetLoads() { pending = -1; pendingAsync = null; active = -1; }
    }
}
