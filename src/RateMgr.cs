/*
 * Hides the rate dialog at Start and opens it 0.3 s later on the third Start in the process,
 * unless a saved IsRated flag is set. Yes stores the flag and opens the channel's share URL.
 */
using UnityEngine;

public class RateMgr : MonoBehaviour {

    public GameObject m_RateUI;

    private bool mIsRated;

    /// <summary>
    /// The count is static, so it survives scene reloads, and only exactly 3 triggers the dialog.
    /// </summary>
    private static int mMenuSceneEnterCount;

	void Start() {
        m_RateUI.SetActive(false);
        mIsRated = CryptoPrefs.GetBool("IsRated", false);
        CheckShouldShow();
	}

    public void ShowRateDialog() {
        m_RateUI.SetActive(true);
    }

    public void OnYesBtn()
    {
        CryptoPrefs.SetBool("IsRated", true);
        CryptoPrefs.Save();
        m_RateUI.SetActive(false);
        Application.OpenURL(VersionInfo.CurChannelInfo().mShareUrl);
    }

    public void OnNoBtn() {
        m_RateUI.GetComponentInChildren<RatePanel>().PlayCloseAnimation(0.2f);

        // Hiding waits the same 0.2 s as the close animation so the slide-out can finish first.
        EventMgr.DelayAction(() => {
            m_RateUI.SetActive(false);
        }, 0.2f);
    }

    private void CheckShouldShow()
    {
        if (mIsRated)
        {
            return;
        }
        mMenuSceneEnterCount++;
        if (mMenuSceneEnterCount == 3)
        {
            Invoke("ShowRateDialog", 0.3f);
        }
    }
}
