/*
 * Sends play to the Start scene whenever no object named GlobalObjs exists yet.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoReturnStartScene : MonoBehaviour {
	

	void Start () {
        if (GameObject.Find("GlobalObjs") == null) {
            SceneManager.LoadScene("Start");
        }
	}
	

}
