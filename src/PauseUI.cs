/*
 * Runs the pause panel. It slides the panel down from 10 units above its resting position on show
 * and back up before leaving. The ad button is enabled only when a rewarded ad is ready. Menu,
 * continue and replay each play a 0.2-second close animation and act once it has ended.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PauseUI : MonoBehaviour {

    public Button m_WatchAdBtn;
    public GameObject m_PausePanel;

    /// <summary>
    /// Zero means the resting position has not been captured yet. Start captures it, so Start plays
    /// the first show and OnEnable plays the later ones.
    /// </summary>
    Vector3 mInitPos = Vector3.zero;

	// Use this for initialization
	void Start () {
        mInitPos = m_PausePanel.transform.position;
        PlayShowAnimation();
    }

    void OnEnable()
    {
        // Checked on every enable, so a rewarded ad that became ready or was used since the last
        // pause is reflected.
        if (AdManager.IsAwardedAdValid())
        {
            m_WatchAdBtn.interactable = true;
        }
        else
        {
            m_WatchAdBtn.interactable = false;
        }
        if (mInitPos != Vector3.zero)
        {
            PlayShowAnimation();
        }
    }

    void PlayShowAnimation()
    {
        if (mInitPos == Vector3.zero)
            return;
        m_PausePanel.transform.position = mInitPos + new Vector3(0,10f,0);
        iTween.MoveTo(m_PausePanel, iTween.Hash("position", mInitPos, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
    }

    public void PlayCloseAnimation(float animTime)
    {
        if (mInitPos == Vector3.zero)
            return;
        iTween.MoveTo(m_PausePanel, iTween.Hash("position", mInitPos+ new Vector3(0, 10f, 0), "time", animTime,"easetype",iTween.EaseType.easeInQuad));
    }

    public void OnWatchAdBtn()
    {
        AdManager.ShowAwardedAd(() => {
            // A finished ad grants 2 tip items; the panel stays open.
            GlobalData.AddTipItem(2, GlobalDefine.EItemSource.WatchAd);
        }, null, false);
    }

    public void OnReturnMenuBtn()
    {
        PlayCloseAnimation(0.2f);
        // The 0.2-second delay equals the close animation time, so the scene changes after the
        // panel has left.
        EventMgr.DelayAction(()=>{
            MenuMgr.mReturnFromGame = true;
            SceneManager.LoadScene("Menu");
        },0.2f);
    }

    public void OnContinueBtn()
    {
        PlayCloseAnimation(0.2f);
        EventMgr.DelayAction(() =>
        {
            gameObject.SetActive(false);
        }, 0.2f);
    }

    public void OnReplayBtn()
    {
        PlayCloseAnimation(0.2f);
        EventMgr.DelayAction(() => {
            SceneManager.LoadScene("Game");
        },0.2f);
    }
    
}
