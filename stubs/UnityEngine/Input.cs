// Stand-in for Unity's Input and Time (the engine is not available here): fed by EngineHost, one-frame flags.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Return = 13, Escape = 27,
        KeypadEnter = 271,
        RightArrow = 275, LeftArrow = 276,
    }

    /// <summary>One pointer (mouse button 0 and touch 0), keys and virtual buttons pressed for one frame.</summary>
    public static partial class Input
    {
        internal static Vector3 sMousePosition;
        internal static bool sDown;
        internal static bool sUp;
        internal static readonly HashSet<KeyCode> sKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<string> sButtons = new HashSet<string>();
        static GameObject sMouseTarget;

        public static Vector3 mousePosition => sMousePosition;

        public static bool GetMouseButtonDown(int button) => button == 0 && sDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && sUp;

        public static bool GetKeyDown(KeyCode key) => sKeys.Contains(key);
        /// <summary>
        /// This reads the same set as GetKeyDown, so a fed key counts as both pressed and released
        /// in one frame, while Unity reports the release in a later frame.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => sKeys.Contains(key);

        public static bool GetButtonUp(string name) => sButtons.Contains(name);

        /// <summary>OnMouseDown / OnMouseUp on the collider under the pointer, as Unity sends them.</summary>
        internal static void SendMouseEvents()
        {
            // Only OnMouseDown and OnMouseUp go out; Unity also sends OnMouseEnter, OnMouseOver,
            // OnMouseExit, OnMouseDrag and OnMouseUpAsButton.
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
        }

        internal static void Reset()
        {
            EndFrame();
            sMousePosition = Vector3.zero;
            sMouseTarget = null;
        }
    }

    public static partial class Time
    {
        internal static double sTime;

        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            deltaTime = dt;
            sTime += deltaTime;
        }

        internal static void Reset()
        {
            sTime = 0;
            deltaTime = 0;
            frameCount = 0;
        }
    }
}
