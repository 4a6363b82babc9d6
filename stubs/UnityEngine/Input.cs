// Stand-in for Unity's Input and Time (the engine is not available here): fed by EngineHost, one-frame flags.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    /// <summary>One pointer (mouse button 0 and touch 0), keys and virtual buttons pressed for one frame.</summary>
    public static partial class Input
    {
        internal static Vector3 sMousePosition;
        internal static bool sHeld;
        internal static bool sDown;
        internal static bool sUp;
        internal static readonly HashSet<KeyCode> sKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<string> sButtons = new HashSet<string>();
        internal static string sInputString = "";
        static GameObject sMouseTarget;

        public static Vector3 mousePosition => sMousePosition;
        public static string inputString => sInputString;

        public static bool GetMouseButtonDown(int button) => button == 0 && sDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && sUp;

        public static bool GetKeyDown(KeyCode key) => sKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => sKeys.Contains(key);

        public static bool GetButtonUp(string name) => sButtons.Contains(name);

        /// <summary>OnMouseDown / OnMouseUp / OnMouseUpAsButton on the collider under the pointer, as Unity sends them.</summary>
        internal static void SendMouseEvents()
        {
            if (sDown)
            {
                sMouseTarget = HitUnderPointer();
                sMouseTarget?.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
            }
            if (sUp && sMouseTarget != null)
            {
                GameObject target = sMouseTarget;
                sMouseTarget = null;
                target.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
                if (target != null && HitUnderPointer() == target)
                {
                    target.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        static GameObject HitUnderPointer()
        {
            Camera cam = Camera.main;
            if (cam == null)
            {
                return null;
            }
            RaycastHit[] hits = Physics.RaycastAll(cam.ScreenPointToRay(sMousePosition), float.PositiveInfinity, ~(1 << 2));
            return hits.Length > 0 ? hits[0].collider.gameObject : null;
        }

        internal static void EndFrame()
        {
            sDown = false;
            sUp = false;
            sKeys.Clear();
            sButtons.Clear();
            sInputString = "";
        }

        internal static void Reset()
        {
            EndFrame();
            sHeld = false;
            sMousePosition = Vector3.zero;
            sMouseTarget = null;
        }
    }

    public static partial class Time
    {
        internal static double sTime;

        public static float deltaTime { get; private set; }
        public static float time => (float)sTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            sTime += deltaTime;
        }

        internal static void Reset()
        {
            sTime = 0;
            deltaTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
