using UnityEngine;

/// <summary>
/// Kept on GlobalObjs, where the consent plugin sends its answers (UnitySendMessage); passes them
/// on as the EventMgr events of the same names that AdmobMgr and ShowOnlyForEuropeUser wait for.
/// </summary>
public class ConsentMsgReceiver : MonoBehaviour
{
    public void OnConsentInfo(string msg)
    {
        EventMgr.FireEvent("OnConsentInfo", msg);
    }

    public void IsInEurope(string msg)
    {
        EventMgr.FireEvent("IsInEurope", msg);
    }
}
