/*
 * Starts Umeng analytics with debug logging, then draws an immediate-mode menu whose three buttons
 * each load a scene by name.
 */
using UnityEngine;

public class AnalyticsEntry : MonoBehaviour 
{

    void Start()
    {
        Umeng.Analytics.Start();

        //打开debug
        Umeng.Analytics.SetLogEnabled(true);
    }
    
    void OnGUI()
    {
        // GUI.Button returns true only in the frame it is clicked, so each scene load runs once
        // per click.
        if (GUI.Button(new Rect(150, 100, 500, 100), "Dplus"))
        {
            Application.LoadLevel("Dplus");
        }
        if (GUI.Button(new Rect(150, 300, 500, 100), "Game"))
        {
            Application.LoadLevel("Game");
        }
        if (GUI.Button(new Rect(150, 500, 500, 100), "back"))
        {
            Application.LoadLevel("UmengDemo");
        }
    }

}
