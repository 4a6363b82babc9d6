/*
 * Shows a ProgressTip: sets title, icon and slider to the start percent, slides in, then grows the
 * slider to the end percent while it stays. Afterwards it runs the tip's finish action and
 * deactivates.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class ProgressTipPanel : TipPanelBase
{
    private ProgressTip mTip = null;

    public Text m_Title;
    public Image m_Icon;
    public Slider m_Progress;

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

    /// <summary>
    /// A tip of another type still has its finish action called, so whatever waits on it continues.
    /// </summary>
    public override void SetTip(TipBase tip)
    {
        if (tip.mType != ETipType.Progress)
        {
            Debug.LogError("ProgressTipPanel.SetTip: Wrong income tip type : " + tip);
            if (tip.mFinishAction != null)
                tip.mFinishAction();
            return;
        }
        mTip = tip as ProgressTip;

        m_Title.text = mTip.mTitle;

        m_Icon.sprite = mTip.mIconSprite;
        m_Icon.SetNativeSize();


        m_Progress.value = mTip.mFromPercent;

        // The stay counts from the end of the slide-in, while the bar grows alongside it.
        float stayTime = 1.3f;
        PlayShowAnimation(stayTime, () => {
            //progress grow anim
            StartCoroutine(_ProgressGrowAnim(mTip.mFromPercent, mTip.mToPercent));
        }, () => {
            if (mTip.mFinishAction != null)
                mTip.mFinishAction();
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// After 0.2 seconds the value rises 0.8 per second up to the end value. For example, 0.2 to
    /// 0.6 takes 0.5 seconds. If the start is not below the end, the slider is set to the end at
    /// once.
    /// </summary>
    IEnumerator _ProgressGrowAnim(float from, float to)
    {
        yield return new WaitForSeconds(0.2f);
        m_Progress.value = from;
        float value = m_Progress.value;
        while (value < to)
        {
            value += Time.deltaTime * 0.8f;
            if (value > to)
                value = to;
            m_Progress.value = value;
            yield return null;
        }
        m_Progress.value = to;
    }
}
