/*
 * Hides its own object at Start while the game-open count is at most 1.
 */
using UnityEngine;

public class HideOnFirstRun : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (GlobalData.sOpenGameAppTimes <= 1)
        {
            gameObject.SetActive(false);
        }
	}
}
