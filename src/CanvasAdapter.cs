/*
 * On start, sets an attached CanvasScaler to match height on screens wider than 2:3, and width
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasAdapter : MonoBehaviour
{
	void Start ()
    {
        CanvasScaler scaler = GetComponent<CanvasScaler>();
        if(scaler != null )
        {
            if(IsWiderThanStandard())
            {
                scaler.matchWidthOrHeight = 1;
            }
            else
            {
                scaler.matchWidthOrHeight = 0;
            }
        }
	}

	public static bool IsWiderThanStandard ()
	{
		// For example, 1080x1920 gives 0.5625, which is below 0.667, so width is matched.
		if ((float)Screen.width / (float)Screen.height > 2f / 3f) {
			return true;
		}
		return false;
	}
}
