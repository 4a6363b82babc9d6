/*
 * Shows a modal for unlocking a locked category. It fades in a dark background, slides the panel
 * into place, shows owned versus required stars, and lets the player unlock by watching a rewarded
 * ad. Start records the panel's resting position and plays the show animation. Later enables
 * replay it only once that position has been recorded, because the first enable comes before
 * Start. LoadCategoryData sets mCategoryID, which the ad button later unlocks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class UnlockPanel : MonoBehaviour
{
    public Image m_BlackBg;
    public Button m_WatchAdBtn;
    public GameObject m_Panel;

    public Text m_OwenedStarCountText;
    public Text m_NeedStarCountText;

    ushort mCategoryID;
    
    Vector3 mPanelInitPos = Vector3.zero;
    // Use this for initialization
    void Start()
    {
        mPanelInitPos = m_Panel.transform.position;
        StartCoroutine(PlayShowAnimation());
    }

    void OnEnable()
    {
        if (mPanelInitPos != Vector3.zero)
        {
            StartCoroutine(PlayShowAnimation());
        }

        // In the editor the button is always usable; on a device it depends on whether a rewarded
        // ad is currently valid.
        if (Application.isEditor)
            m_WatchAdBtn.interactable = true;
        else
            m_WatchAdBtn.interactable = AdManager.IsAwardedAdValid();
    }

    /// <summary>
    /// Hides the panel and makes the background transparent, waits one frame, then raises the alpha
    /// by 2 per second up to 0.7 (about 0.35 s). The panel then appears 8 units above its rest
    /// position and eases down over 0.25 s.
    /// </summary>
    IEnumerator PlayShowAnimation()
    {
        Color c = m_BlackBg.color;
        c.a = 0;
        m_BlackBg.color = c;

        m_Panel.SetActive(false);

        yield return null;

        m_BlackBg.gameObject.SetActive(true);
        c = m_BlackBg.color;
        while (c.a < 0.7f)           
        {
            c.a += Time.deltaTime * 2.0f;
            m_BlackBg.color = c;
            yield return null;
        }

        m_Panel.SetActive(true);

        m_Panel.transform.position = mPanelInitPos + new Vector3(0, 8, 0);
        iTween.MoveTo(m_Panel, iTween.Hash("position", mPanelInitPos, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
    }

    /// <summary>
    /// The background clears instantly and the panel moves back up 8 units. The object is
    /// deactivated after 0.2 s, before the 0.25 s move finishes.
    /// </summary>
    public void OnCloseBtn()
    {       
        Color c = m_BlackBg.color;
        c.a = 0;
        m_BlackBg.color = c;

        iTween.MoveTo(m_Panel, iTween.Hash("position", mPanelInitPos + new Vector3(0, 8, 0), "time", 0.25, "easetype", iTween.EaseType.easeInQuad));

        EventMgr.DelayAction(() =>
        {
            gameObject.SetActive(false);
        }, 0.2f);
    }

    public void LoadCategoryData(ushort categoryID)
    {
        mCategoryID = categoryID;

        DataOfCategory.Category category = DataOfCategory.LevelCategoryPackMgr.GetCategory(categoryID);
        int needStarCount = category.mFirstPack.mData.mUnlockStarCount;
        int ownedStarCount = DataOfCategory.LevelCategoryPackMgr.TotalStars;

        // Needing 30 stars with 12 owned shows "12/30" and 18; owning 40 gives a negative result,
        // which is clamped to 0.
        int leftStarCount = needStarCount - ownedStarCount;
        if (leftStarCount < 0)
            leftStarCount = 0;

        m_OwenedStarCountText.text = ownedStarCount + "/" + needStarCount;
        m_NeedStarCountText.text = leftStarCount.ToString();
    }

    public void OnWatchAdBtn()
    {
        // In the editor the category unlocks at once without an ad.
        if (Application.isEditor)
        {
            DataOfCategory.LevelCategoryPackMgr.UnlockCategory(mCategoryID);

            EventMgr.DelayAction(() =>
            {
                OnCloseBtn();
            }, 0.2f);

            return;
        }

        AdManager.ShowAwardedAd(
            () =>
            {
                // Runs when the rewarded ad reports success; the panel closes 0.2 s after the
                // unlock.
                DataOfCategory.LevelCategoryPackMgr.UnlockCategory(mCategoryID);

                EventMgr.DelayAction(() =>
                {
                    OnCloseBtn();
                }, 0.2f);
            },
            null,
            false);
    }
}
