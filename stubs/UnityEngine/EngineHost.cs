// Stand-in for Unity's player itself (the engine is not available here): the host's handle on scenes, prefabs, the frame loop and input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static string sProjectRoot;
        static string sPrefsPath;
        static bool sQuitSent;

        static EngineHost()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Quit();
        }

        /// <summary>One builder per scene name; SceneManager.LoadScene runs it at the end of the frame.</summary>
        public static Dictionary<string, Action> SceneBuilders { get; } = new Dictionary<string, Action>();

        /// <summary>Makes the prefab for a Resources path (asked once per path); objects it creates are assets.</summary>
        public static Func<string, GameObject> PrefabProvider { get; set; }

        public static string ProjectRoot
        {
            get { return sProjectRoot ?? Directory.GetCurrentDirectory(); }
            set { sProjectRoot = value; }
        }

        public static string PrefsPath
        {
            get { return sPrefsPath ?? Path.Combine(ProjectRoot, "PlayerPrefs.txt"); }
            set { sPrefsPath = value; }
        }

        public static float FrameTime { get; } = 1f / 30f;

        /// <summary>Builds the first scene at once.</summary>
        public static void Start(string sceneName)
        {
            SceneManager.LoadNow(sceneName);
        }

        /// <summary>One frame: Time.deltaTime = FrameTime.</summary>
        public static void Step()
        {
            Engine.Step();
        }

        /// <summary>Frames for the given game time; paced to the wall clock when realTime.</summary>
        public static void Run(float seconds, bool realTime)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            Stopwatch clock = Stopwatch.StartNew();
            for (int i = 1; i <= frames; i++)
            {
                Step();
                if (realTime)
                {
                    int ahead = (int)(i * FrameTime * 1000 - clock.ElapsedMilliseconds);
                    if (ahead > 0)
                    {
                        Thread.Sleep(ahead);
                    }
                }
            }
        }

        /// <summary>Destroys every object (DontDestroyOnLoad ones too) and clears coroutines, invokes, time and input.</summary>
        public static void Reset()
        {
            Engine.Reset();
            SceneManager.Reset();
            Resources.Reset();
            UnityPlayer.Reset();
            Time.Reset();
            Input.Reset();
            sQuitSent = false;
        }

        /// <summary>What a quitting player sends: OnApplicationFocus(false), OnApplicationPause(true), OnApplicationQuit; then every object is destroyed and PlayerPrefs are written.</summary>
        public static void Quit()
        {
            if (sQuitSent)
            {
                return;
            }
            sQuitSent = true;
            Engine.Broadcast("OnApplicationFocus", false);
            Engine.Broadcast("OnApplicationPause", true);
            Engine.Broadcast("OnApplicationQuit");
            Engine.Reset();
            PlayerPrefs.SaveIfDirty();
        }

        // ---- input feed: kept until changed; down/up flags last one frame ----

        public static void SetPointer(Vector2 screenPos)
        {
            Input.sMousePosition = new Vector3(screenPos.x, screenPos.y, 0);
        }

        public static void PointerDown()
        {
            Input.sDown = true;
        }

        public static void PointerUp()
        {
            Input.sUp = true;
        }

        public static void PressKey(KeyCode key)
        {
            Input.sKeys.Add(key);
        }

        public static void PressButton(string virtualButton)
        {
            Input.sButtons.Add(virtualButton);
        }
    }
}
