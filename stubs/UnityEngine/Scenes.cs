// Stand-in for Unity's UnityEngine.SceneManagement (the engine is not available here): scenes are built by EngineHost.SceneBuilders.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public partial struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    /// <summary>LoadScene is carried out at the end of the frame (or at once by EngineHost.Start).</summary>
    public static partial class SceneManager
    {
        static Scene sActive;
        static string sPending;

        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => sActive;

        public static void LoadScene(string sceneName)
        {
            sPending = sceneName;
        }

        internal static void ProcessPending()
        {
            if (sPending != null)
            {
                string name = sPending;
                sPending = null;
                LoadNow(name);
            }
        }

        /// <summary>Destroys the roots not kept by DontDestroyOnLoad, runs the builder with Awake/OnEnable deferred, then fires the events.</summary>
        internal static void LoadNow(string sceneName)
        {
            if (sceneName == null || !EngineHost.SceneBuilders.TryGetValue(sceneName, out Action builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            Scene old = sActive;
            foreach (GameObject go in Engine.sObjects.ToArray())
            {
                if (!go.mDestroyed && go.transform.parent == null && !go.mDontDestroyOnLoad)
                {
                    Engine.DestroyNow(go);
                }
            }
            sActive = new Scene(sceneName);
            Engine.sDeferDepth++;
            try
            {
                builder();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Engine.sDeferDepth--;
            }
            Engine.ActivateAll();
            Fire(activeSceneChanged, old, sActive);
            Fire(sceneLoaded, sActive, LoadSceneMode.Single);
        }

        static void Fire<A, B>(UnityAction<A, B> handlers, A a, B b)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (UnityAction<A, B> h in handlers.GetInvocationList())
            {
                try
                {
                    h(a, b);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void Reset()
        {
            sActive = default;
            sPending = null;
            activeSceneChanged = null;
            sceneLoaded = null;
        }
    }
}
