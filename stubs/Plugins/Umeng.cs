// Stand-in for the Umeng analytics plugin's C# side (Umeng.Analytics, not available here): each call is logged.
using UnityEngine;

namespace Umeng
{
    public static partial class Analytics
    {
        public static void Start()
        {
            Debug.Log("[Umeng] Analytics.Start()");
        }

        public static void SetLogEnabled(bool value)
        {
            Debug.Log("[Umeng] Analytics.SetLogEnabled(" + value + ")");
        }

        public static void onPause()
        {
            Debug.Log("[Umeng] Analytics.onPause()");
        }

        public static void onResume()
        {
            Debug.Log("[Umeng] Analytics.onResume()");
        }

        public static void onKillProcess()
        {
            Debug.Log("[Umeng] Analytics.onKillProcess()");
        }
    }
}
