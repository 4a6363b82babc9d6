/*
 * Wraps static methods of an Android Java plugin class so game code can report levels, payments,
 * items, profile sign-in and events. Awake stores the instance and loads the Java class. Each
 * wrapper forwards its arguments by method name only when both the instance and the Java class
 * exist, so calls made before Awake or after a failed load do nothing beyond their log line.
 */
using UnityEngine;
using System;

public class UmengMgr : MonoBehaviour {
    /// <summary>
    /// Set by the latest Awake, and the static wrappers reach the Java handle through it.
    /// </summary>
    private static UmengMgr mInstance;

    private AndroidJavaClass mJavaClass;


    void Awake () 
	{
        mInstance = this;
        Debug.Log("UmengMgr.Awake");

        // A load failure is logged rather than thrown, which leaves mJavaClass null so the game
        // keeps running without these reports.
        try {
            mJavaClass = new AndroidJavaClass("com.garravan.umengplugin.UmengPlugin");
        }catch(Exception e) {
            Debug.LogError(e);
        }

    }

    public static void SetPlayerLevel(int level)
    {
        Debug.Log("UmengMgr.SetPlayerLevel(" + level + ")");
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            // CallStatic builds the Java signature from the runtime argument types, so level
            // arrives as an int and the plugin needs a static SetPlayerLevel taking one int.
            mInstance.mJavaClass.CallStatic("SetPlayerLevel", level);
        }
    }

    public static void StartLevel(string level)
    {
        Debug.Log("UmengMgr.StartLevel(" + level + ")");
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            mInstance.mJavaClass.CallStatic("StartLevel", level);
        }
    }

    public static void FinishLevel(string level)
    {
        Debug.Log("UmengMgr.FinishLevel(" + level + ")");
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            mInstance.mJavaClass.CallStatic("FinishLevel", level);
        }
    }

    public static void FailedLevel(string level)
    {
        Debug.Log("UmengMgr.FailedLevel(" + level + ")");
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            mInstance.mJavaClass.CallStatic("FailedLevel", level);
        }
    }

    public static void Pay(double money, double coin, EUmengPaySource source)
    {
        Debug.Log("UmengMgr.Pay(" + money + "," + coin + ")");
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            // The enum is cast to its int value before crossing to Java, so the plugin needs a Pay
            // taking double, double and int.
            mInstance.mJavaClass.CallStatic("Pay", money, coin, (int)source);
        }
    }

    public static void Pay(double money, string item, int number, double price, EUmengPaySource source)
    {
        Debug.Log("UmengMgr.Pay(" + money + "," + item + ")");
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            // This overload shares the Java name Pay and is told apart only by its five-argument
            // signature of double, String, int, double and int.
            mInstance.mJavaClass.CallStatic("Pay", money, item, number, price, (int)source);
        }
    }

    public static void Buy(string item, int number, double price)
    {
        Debug.Log("UmengMgr.Buy(" + item + "," + number + ")");
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            mInstance.mJavaClass.CallStatic("Buy", item, number, price);
        }
    }

    public static void Use(string item, int number, double price)
    {
        Debug.Log("UmengMgr.Use(" + item + "," + number + ")");
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            mInstance.mJavaClass.CallStatic("Use", item, number, price);
        }
    }

    public static void Bonus(string item, int num, double price, int trigger)
    {
        Debug.Log("UmengMgr.Bonus(" + item + "," + num + ")");
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            mInstance.mJavaClass.CallStatic("Bonus", item, num, price, trigger);
        }
    }

    public static void OnProfileSignIn(string sourceName, string userID)
    {
        Debug.Log("UmengMgr.OnProfileSignIn(" + sourceName + "," + userID + ")");
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            mInstance.mJavaClass.CallStatic("OnProfileSignIn", sourceName, userID);
        }
    }

    public static void OnProfileSignOff()
    {
        Debug.Log("UmengMgr.OnProfileSignOff()");
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            // With no arguments, this call needs a parameterless static OnProfileSignOff on the
            // Java side.
            mInstance.mJavaClass.CallStatic("OnProfileSignOff");
        }
    }


    public static void OnEvent(string eventName, string param)
    {
        Debug.Log("UmengMgr.OnEvent(" + eventName + ", " + param + ")");
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            mInstance.mJavaClass.CallStatic("OnEvent", eventName, param);
        }
    }

    /// <summary>
    /// Unlike the other wrappers, PageBegin and PageEnd write no log line, so page tracking adds
    /// nothing to the console.
    /// </summary>
    public static void PageBegin(string pageName)
    {
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            mInstance.mJavaClass.CallStatic("PageBegin", pageName);
        }
    }

    public static void PageEnd(string pageName)
    {
        if (mInstance != null && mInstance.mJavaClass != null)
        {
            mInstance.mJavaClass.CallStatic("PageEnd", pageName);
        }
    }
}
