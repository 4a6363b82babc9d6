/*
 * Shows a TextIconTip with title, text and icon, slides it in, keeps it for a reading time and
 * slides it out. Afterwards it runs the tip's finish action and deactivates the panel, which frees
 * GameTipMgr to show the next tip.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextIconTipPanel : TipPanelBase
{
    private TextIconTip mTip = null;

    public Text m_Title;
    public Text m_Text;
    public Image m_Icon;

    void OnEnable()
    {
        var rectTrans = transform as RectTransform;
        Vector3 initStartPos = rectTrans.anchoredPosition3D;
        initStartPos.y = rectTrans.rect.height;
    }

    void OnDisable()
    {
        mTip = null;
    }

    public override void SetTip(TipBase tip)
    {
        if (tip.mType != ETipType.TextIcon)
        {
            Debug.LogError("TextIconTipPanel.SetTip: Wrong income tip type : " + tip);
            if (tip.mFinishAction != null)
                tip.mFinishAction();
            return;
        }

        mTip = tip as TextIconTip;

        m_Title.text = mTip.mTitle;
        m_Text.text = mTip.mText;

        m_Icon.sprite = mTip.mIconSprite;
        m_Icon.SetNativeSize();

        // The reading time is clamped to 2 to 7 seconds. For example, 10 gives 7 and 1 gives 2.
        float stayTime = Mathf.Min(H.GetGrossTextReadTime(mTip.mText),7f);
        stayTime = Mathf.Max(stayTime, 2f);

        PlayShowAnimation(stayTime, null, () =>
        {
            if (mTip.mFinishAction != null)
                mTip.mFinishAction();
            gameObject.SetActive(false);
        });
    }
}
