/*
 * Shows one randomly rolled reward each time the panel is enabled and grants it once, either
 * directly or doubled after a rewarded ad. It then slides the panel away and tells
 * OnlineTimeRewardMgr to restart the countdown and close the reward panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineTimeGetGiftPanel : MonoBehaviour
{
    public Image m_ItemIcon;
    public Text m_ItemCountText;
    public Button m_ClaimBtn;
    public Button m_DoubleBtn;

    public Sprite mTipItemSprite;
    public Sprite mStarSprite;


    private int mItemCount = 1;
    private string mItemType = "";

    private Vector3 mInitPos = Vector3.zero;

    void Start()
    {
        mInitPos = transform.position;
    }

    private void OnEnable()
    {
        m_ClaimBtn.interactable = true;

        if(AdManager.IsAwardedAdValid())
        {
            m_DoubleBtn.interactable = true;
        }
        else
        {
            m_DoubleBtn.interactable = false;
        }

        // Random.Range with int arguments excludes the upper bound, so rolls run from 1 to 99.
        // Rolls of 1–25 (25 of the 99 values) give stars; the rest give tip items.
        int typeRoll = UnityEngine.Random.Range(1,100);
        if (typeRoll <= 25)
        {
            mItemType = "star";
            m_ItemIcon.sprite = mStarSprite;
        }
        else
        {
            mItemType = "tip";
            m_ItemIcon.sprite = mTipItemSprite;
        }

        int randomVal = UnityEngine.Random.Range(1, 100);
        // Counts: rolls 1–5 give 3, 6–17 give 2, and 18–99 give 1.
        if (randomVal <= 5)
        {
            mItemCount = 3;
        }
        else if(randomVal < 18)
        {
            mItemCount = 2;
        }
        else
        {
            mItemCount = 1;
        }
        m_ItemCountText.text = "*" + mItemCount.ToString();

        if (mInitPos != Vector3.zero)
        {
            // Destroying a leftover iTween stops the previous slide-out before the panel is put
            // back at its recorded position.
            iTween it = this.gameObject.GetComponent<iTween>();
            if(it != null)
            {
                Destroy(it);
            }
            this.transform.position = mInitPos;
        }
    }

    public void OnClickClaimBtn()
    {
        // Both buttons lock first, so a second press of either one cannot grant the reward again.
        // OnCloseBtn also reads this state.
        m_ClaimBtn.interactable = false;
        m_DoubleBtn.interactable = false;

        if (mItemType=="star")
        {
            DataOfCategory.LevelCategoryPackMgr.AddExtraStars(mItemCount);
        }
        else
        {
            GlobalData.AddTipItem(mItemCount, GlobalDefine.EItemSource.Default);
        }

        Invoke("ClaimItemFinished", 1f);
    }

    public void OnClickDoubleItemBtn()
    {
        m_ClaimBtn.interactable = false;
        m_DoubleBtn.interactable = false;

        AdManager.ShowAwardedAd(()=>{
            if (mItemType == "star")
            {
                DataOfCategory.LevelCategoryPackMgr.AddExtraStars(mItemCount*2);
            }
            else
            {
                GlobalData.AddTipItem(mItemCount*2, GlobalDefine.EItemSource.WatchAd);
            }

            Invoke("ClaimItemFinished", 1f);
        },
        ()=>{
            ClaimItemFinished();
        });
    }

    private void ClaimItemFinished()
    {
        iTween.MoveTo(this.gameObject, iTween.Hash("position", mInitPos + new Vector3(0,800, 0), "time", 0.25f, "easetype", iTween.EaseType.easeInQuad));
        // The 0.25 s delay matches the slide-out time, so the countdown restarts and the panels
        // close once the panel is out of view.
        EventMgr.DelayAction(()=>{
            OnlineTimeRewardMgr.mInstance.StartNextTimeReward();
            OnlineTimeRewardMgr.mInstance.OnCloseGetItemPanelBtn();
        },0.25f);
    }

    public void OnCloseBtn()
    {
        // Closing still grants the base reward, unless claim or double was pressed already.
        if (m_ClaimBtn.interactable)
        {
            OnClickClaimBtn();
        }
    }
}
