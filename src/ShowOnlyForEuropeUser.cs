/*
 * Shows the listed objects only for users flagged as in Europe: Start applies AdmobMgr's static
 * flag, and while enabled each "IsInEurope" event turns them all on or off.
 */
using System;
using UnityEngine;

public class ShowOnlyForEuropeUser : MonoBehaviour
{
    public GameObject[] m_GameObjects;

    void Start()
    {
        Debug.Log("!!!!!!ShowOnlyForEuropeUser.Start   AdmobMgr.mIsInEurope=" + AdmobMgr.mIsInEurope);
        foreach(var obj in m_GameObjects)
        {
            obj.SetActive(AdmobMgr.mIsInEurope);
        }
    }

    void OnEnable()
    {
        EventMgr.AddEventHandler("IsInEurope", OnIsInEuropeInfo);
    }

    void OnDisable()
    {
        EventMgr.RemoveEventHandler("IsInEurope", OnIsInEuropeInfo);
    }

    public void OnIsInEuropeInfo(System.Object param)
    {
        Debug.Log("!!!!!!ShowOnlyForEuropeUser.OnIsInEuropeInfo   AdmobMgr.mIsInEurope=" + param);

        string msg = param as string;
        // Reads the event's own value with AdmobMgr's "yes"/"true" test, so the result doesn't
        // depend on which handler runs first.
        if (msg == "yes"||msg=="true")
        {
            foreach (var obj in m_GameObjects)
            {
                obj.SetActive(true);
            }
        }
        else
        {
            foreach (var obj in m_GameObjects)
            {
                obj.SetActive(false);
            }
        }
    }
}
