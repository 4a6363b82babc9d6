/*
 * Drives the gift-choosing panel: it slides in when shown, refreshes the reward countdown every
 * half second and unlocks the gift buttons once the countdown reaches zero. A click runs a
 * coroutine that hides the other boxes, pulses and centres the chosen one, shows a glow, opens the
 * get-item panel and deactivates this panel. Box positions captured on the first enable are
 * restored on each later enable, which undoes the previous opening animation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class OnlineTimeChooseGiftPanel : MonoBehaviour
{
    public Button[] m_GiftboxList;
    public Text m_CDTime;
    public GameObject m_ChooseText;
    public GameObject m_GetItemPanel;
    public GameObject m_OpenGiftGlow;
    private Vector3[] mGiftboxInitPosList;

    /// <summary>
    /// Vector3.zero doubles as "not yet recorded". OnEnable runs before Start on the first
    /// activation, so the first show animation comes from Start and every later one comes from
    /// OnEnable.
    /// </summary>
    private Vector3 mInitPos = Vector3.zero;

    void Start()
    {
        mInitPos = transform.position;
        PlayShowAnimation();
    }

    private void OnEnable()
    {
        SoundMgr.PlaySoundEffect("SwitchPage");
        m_OpenGiftGlow.SetActive(false);
        if (mGiftboxInitPosList == null)
        {
            mGiftboxInitPosList = new Vector3[m_GiftboxList.Length];
            for (int i = 0; i < m_GiftboxList.Length; ++i)
            {
                Button theGift = m_GiftboxList[i];
                mGiftboxInitPosList[i] = (theGift.transform as RectTransform).anchoredPosition3D;
            }
        }
        else
        {
            this.transform.localScale = Vector3.one;
            for (int i = 0; i < m_GiftboxList.Length; ++i)
            {
                Button theGift = m_GiftboxList[i];
                (theGift.transform as RectTransform).anchoredPosition3D = mGiftboxInitPosList[i];
                theGift.transform.localScale = Vector3.one;
                theGift.gameObject.SetActive(true);
            }
        }

        if (mInitPos!= Vector3.zero)
        {
            PlayShowAnimation();
        }
    }

    private void PlayShowAnimation()
    {
        if (mInitPos == Vector3.zero)
        {
            return;
        }
        // The panel starts 800 units up on y and tweens back to its recorded spot over 0.25 s.
        // PlayCloseAnimation runs the same path in reverse.
        this.transform.position = mInitPos + new Vector3(0, 800, 0);//放到屏幕下面去
        iTween.MoveTo(this.gameObject, iTween.Hash("position", mInitPos, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
    }


    public void PlayCloseAnimation(float animTime)
    {
        if (mInitPos == Vector3.zero)
        {
            return;
        }
        iTween.MoveTo(this.gameObject, iTween.Hash("position", mInitPos + new Vector3(0, 800, 0), "time", animTime, "easetype", iTween.EaseType.easeInQuad));
    }

    void Update()
    {
        mTimeFlies += Time.deltaTime;
        if (mTimeFlies >= 0.5f)
        {
            m_CDTime.text = H.GetTimeString((int)OnlineTimeRewardMgr.NextRewardCountDownTime);
            mTimeFlies = 0;
            this.UpdateTimeState();
        }
    }

    /// <summary>
    /// Starting at 10 makes the first Update pass the 0.5 s threshold at once, so the timer text is
    /// filled on the first frame.
    /// </summary>
    private float mTimeFlies = 10;

    private void UpdateTimeState()
    {
        if(OnlineTimeRewardMgr.NextRewardCountDownTime > 0)
        {
            m_CDTime.gameObject.SetActive(true);
            m_ChooseText.SetActive(false);
            // While the countdown runs, every box is locked. At zero or below, the prompt text
            // replaces the timer and the boxes become clickable.
            foreach(Button theGift in m_GiftboxList)
            {
                theGift.interactable = false;
            }
        }
        else
        {
            m_CDTime.gameObject.SetActive(false);
            m_ChooseText.SetActive(true);
            foreach (Button theGift in m_GiftboxList)
            {
                theGift.interactable = true;
            }
        }
    }

    public void OnGiftboxClicked(int idx)
    {
        StartCoroutine(_GiftboxOpenAnimProcess(idx));
    }

    IEnumerator _GiftboxOpenAnimProcess(int idx)
    {
        // An index outside the button array ends the coroutine without changing anything.
        if (idx >= m_GiftboxList.Length || idx < 0)
        {
            yield break;
        }

        float scaleSpeed = 8;
        Button theGift = m_GiftboxList[idx];
        foreach(Button gift in m_GiftboxList)
        {
            if(gift != theGift)
            {
                gift.gameObject.SetActive(false);
            }
        }
        float scale = 1;
        // At 8 units per second the box overshoots to about 1.7 and then shrinks back to about
        // 1.4. At 60 fps, each frame changes the scale by roughly 0.13.
        while(scale<1.7)
        {
            scale = scale + Time.deltaTime * scaleSpeed;
            theGift.transform.localScale = Vector3.one * scale;
            yield return null;
        }

        while (scale >1.4f)
        {
            scale = scale - Time.deltaTime * scaleSpeed;
            theGift.transform.localScale = Vector3.one * scale;
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        RectTransform rectTrans = theGift.transform as RectTransform;
        Vector3 pos = rectTrans.anchoredPosition3D;
        float moveSpeed = 900;
        // The box slides horizontally toward x = 0 at 900 units per second and is then snapped
        // exactly to 0. A box already within 0.1 of the centre does not move.
        if (pos.x > 0.1f)
        {
            while (pos.x > 0)
            {
                pos.x = pos.x - Time.deltaTime * moveSpeed;
                rectTrans.anchoredPosition3D = pos;
                yield return null;
            }
            pos.x = 0;
            rectTrans.anchoredPosition3D = pos;
        }
        else if (pos.x < -0.1f)
        {
            while (pos.x < 0)
            {
                pos.x = pos.x + Time.deltaTime * moveSpeed;
                rectTrans.anchoredPosition3D = pos;
                yield return null;
            }
            pos.x = 0;
            rectTrans.anchoredPosition3D = pos;
        }

        yield return new WaitForSeconds(0.1f);

        m_OpenGiftGlow.SetActive(true);

        yield return new WaitForSeconds(0.3f);

        m_GetItemPanel.SetActive(true);

        yield return null;

        // Deactivating the panel ends this coroutine. The boxes keep their altered scale, position
        // and visibility until the next OnEnable restores them.
        this.gameObject.SetActive(false);

    }

   
}
