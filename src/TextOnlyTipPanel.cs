/*
 * Shows a TextOnlyTip's title and text for a reading time, then runs its finish action.
 * Deactivating the panel afterwards lets the queue move on.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextOnlyTipPanel : TipPanelBase
{
    private TextOnlyTip mTip = null;

    public Text m_Title;
    public Text m_Text;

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
        if (tip.mType != ETipType.TextOnly)
        {
            Debug.LogError("TextIconTipPanel.SetTip: Wrong income tip type : " + tip);
            if (tip.mFinishAction!=null)
                tip.mFinishAction();
            return;
        }
        mTip = tip as TextOnlyTip;

        m_Title.text = mTip.mTitle;
        m_Text.text = mTip.mText;

        // Clamped like the icon panel: a read time of 0.5 stays 2 seconds, one of 12 stays 7.
        float stayTime = Mathf.Min(H.GetGrossTextReadTime(mTip.mText),7f);
        stayTime = Mathf.Max(stayTime, 2f);

        PlayShowAnimation(stayTime,null, () => {
            if (mTip.mFinishAction != null)
                mTip.mFinishAction();
            gameObject.SetActive(false);
        });
    }
}
