// Stand-in for the scene files of the Umeng analytics demo scenes Entry and AnalyticsEntry (Unity scenes are not available here).
namespace Player
{
    /// <summary>Each demo scene is a camera and the script drawing its OnGUI buttons (reached by `click X Y`).</summary>
    public static class DemoScenes
    {
        public static void BuildEntry()
        {
            Kit.Camera();
            Kit.Obj<Entry>("Entry");
        }

        public static void BuildAnalyticsEntry()
        {
            Kit.Camera();
            Kit.Obj<AnalyticsEntry>("AnalyticsEntry");
        }
    }
}
