/*
 * Keeps a static instance set in Start. When the app is paused into the background, it runs
 * AddPushNotices, which a flag limits to once per component instance.
 */
using UnityEngine;
using System;

public class PushNoticeMgr : MonoBehaviour
{
    static PushNoticeMgr mInstance = null;

	void Start()
	{
        mInstance = this;
    }

    public static void Add(int id, string noticeTitle, string noticeText, DateTime fireDate)
    {
        // Add returns at once while no instance exists.
        if(mInstance == null)
        {
            return;
        }
    }

    public static void Clear(params int[] idlist)
    {
    }


    private bool mPushAdded = false;

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)//进入后台
        {
            AddPushNotices();
        }

    }

    private void AddPushNotices()
    {
        if(mPushAdded)
        {
            return;
        }
        mPushAdded = true;
    }
}
