// Stand-in for the Java class com.garravan.umengplugin.UmengPlugin (Android plugin, not available here), reached through
// AndroidJavaClass.CallStatic: each call is logged.
using UnityEngine;

namespace com.garravan.umengplugin
{
    public static partial class UmengPlugin
    {
        static void Log(string call)
        {
            Debug.Log("[Umeng] UmengPlugin." + call);
        }

        public static void SetPlayerLevel(int level)
        {
            Log("SetPlayerLevel(" + level + ")");
        }

        public static void StartLevel(string level)
        {
            Log("StartLevel(" + level + ")");
        }

        public static void FinishLevel(string level)
        {
            Log("FinishLevel(" + level + ")");
        }

        public static void FailedLevel(string level)
        {
            Log("FailedLevel(" + level + ")");
        }

        public static void Pay(double money, double coin, int source)
        {
            Log("Pay(" + money + ", " + coin + ", " + source + ")");
        }

        public static void Pay(double money, string item, int number, double price, int source)
        {
            Log("Pay(" + money + ", " + item + ", " + number + ", " + price + ", " + source + ")");
        }

        public static void Buy(string item, int number, double price)
        {
            Log("Buy(" + item + ", " + number + ", " + price + ")");
        }

        public static void Use(string item, int number, double price)
        {
            Log("Use(" + item + ", " + number + ", " + price + ")");
        }

        public static void Bonus(string item, int number, double price, int trigger)
        {
            Log("Bonus(" + item + ", " + number + ", " + price + ", " + trigger + ")");
        }

        public static void OnProfileSignIn(string sourceName, string userID)
        {
            Log("OnProfileSignIn(" + sourceName + ", " + userID + ")");
        }

        public static void OnProfileSignOff()
        {
            Log("OnProfileSignOff()");
        }

        public static void OnEvent(string eventName, string param)
        {
            Log("OnEvent(" + eventName + ", " + param + ")");
        }

        public static void PageBegin(string pageName)
        {
            Log("PageBegin(" + pageName + ")");
        }

        public static void PageEnd(string pageName)
        {
            Log("PageEnd(" + pageName + ")");
        }
    }
}
