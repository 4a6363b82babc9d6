using UnityEngine;

/// <summary>
/// The privacy policy dialog of the start menu; once accepted it is not shown again.
/// </summary>
public class PrivacyDlg : MonoBehaviour
{
    public static bool AlreadyShowed
    {
        get
        {
            return CryptoPrefs.GetBool("PrivacyDlgShowed", false);
        }
    }

    public void OnAcceptBtn()
    {
        CryptoPrefs.SetBool("PrivacyDlgShowed", true);
        CryptoPrefs.Save();
        gameObject.SetActive(false);
    }
}
