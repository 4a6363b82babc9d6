/*
 * Plays the logo sequence and loads the Award scene once its completion callback fires.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class StartMgr : MonoBehaviour
{
    void Start()
    {
        LogoPlayer.Play(() =>
        {
            GotoNextScene();
        });
    }

    private void GotoNextScene()
    {
        SceneManager.LoadScene("Award");
    }
}
