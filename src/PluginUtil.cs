using UnityEngine;

/// <summary>
/// Device functions reached through the platform.
/// </summary>
public class PluginUtil
{
    /// <summary>
    /// A short vibration as feedback to a touch.
    /// </summary>
    public static void TouchFeedBack()
    {
        Handheld.Vibrate();
    }
}
