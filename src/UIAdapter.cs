using UnityEngine;

/// <summary>
/// How the screen's shape differs from the 9:16 portrait screen the layouts were made for.
/// </summary>
public class UIAdapter
{
    const float DesignWidth = 720f;
    const float DesignHeight = 1280f;

    /// <summary>
    /// The screen's width/height ratio divided by the design's: 1 on a 9:16 screen, above 1 on
    /// wider screens (e.g. 1.33 on 3:4), below 1 on narrower ones.
    /// </summary>
    public static float ScreenRatioChangedValue
    {
        get
        {
            return ((float)Screen.width / Screen.height) / (DesignWidth / DesignHeight);
        }
    }
}
