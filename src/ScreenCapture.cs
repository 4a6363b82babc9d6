using UnityEngine;

/// <summary>
/// Screenshots of the game screen.
/// </summary>
public class ScreenCapture
{
    /// <summary>
    /// Saves the screen as name.png in the project (or, on a device, the app's data) folder.
    /// </summary>
    public static void Take(string name)
    {
        UnityEngine.ScreenCapture.CaptureScreenshot(name + ".png");
        Debug.Log("ScreenCapture.Take:" + name + ".png");
    }
}
