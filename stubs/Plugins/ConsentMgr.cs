// Stand-in for the Java class com.dorriza.Admob.ConsentMgr (Android consent plugin, not available here), reached through
// AndroidJavaClass.CallStatic: it answers as the device plugin does, by messages to the game's GlobalObjs object.
using UnityEngine;

namespace com.dorriza.Admob
{
    public static partial class ConsentMgr
    {
        /// <summary>Whether the stand-in user is in Europe: PLAYER_IN_EUROPE=yes in the environment (settable by the host).</summary>
        public static bool sIsInEurope = System.Environment.GetEnvironmentVariable("PLAYER_IN_EUROPE") == "yes";
        /// <summary>The user's consent: "Personalized", "NonePersonalized" or "Unknown" (settable by the host;
        /// the game asks for non-personalized ads when it contains "None").</summary>
        public static string sConsentStatus = "Personalized";

        const string Receiver = "GlobalObjs";

        /// <summary>Looks up the user's consent: reports whether the user is in Europe, then the consent status.</summary>
        public static void UpdateConsentInfo(string publisherId)
        {
            Debug.Log("[Consent] UpdateConsentInfo(" + publisherId + ")");
            UnityPlayer.UnitySendMessage(Receiver, "IsInEurope", sIsInEurope ? "yes" : "no");
            UnityPlayer.UnitySendMessage(Receiver, "OnConsentInfo", sConsentStatus);
        }

        /// <summary>Shows the consent form; the user's choice (sConsentStatus) comes back as the consent status.</summary>
        public static void ShowConsentForm()
        {
            Debug.Log("[Consent] ShowConsentForm(): the user chooses " + sConsentStatus);
            UnityPlayer.UnitySendMessage(Receiver, "OnConsentInfo", sConsentStatus);
        }
    }
}
