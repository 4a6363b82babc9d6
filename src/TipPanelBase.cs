/*
 * Base for tip panels. Subclasses fill in SetTip and call PlayShowAnimation, which slides the
 * panel down into view at 350 units per second. The panel waits for the stay time or a click, then
 * slides back up, with callbacks after arriving and after leaving.
 */
using UnityEngine;
using System.Collections;
using System;

public abstract class TipPanelBase : MonoBehaviour
{
    /// <summary>
    /// Cleared at the start of each animation. A click during the slide-in stays set and ends the
    /// stay at once.
    /// </summary>
    private bool mClicked = false;
    public abstract void SetTip(TipBase tip);

    protected void PlayShowAnimation(float stayTime,Action comeOutFinishedAction, Action goAwayFinishAction)
    {
        StartCoroutine(_PlayShowAnimation(stayTime,comeOutFinishedAction, goAwayFinishAction));
    }

    IEnumerator _PlayShowAnimation(float stayTime, Action comeOutFinishedAction,Action goAwayFinishAction)
    {
        mClicked = false;
        float moveSpeed = 350f;
        RectTransform rectTrans = transform as RectTransform;
        // Starts just above the anchor, at half height plus 5, and stops at minus 0.9 heights. For
        // example, with height 200 it goes from 105 to -180, 285 units, about 0.8 seconds.
        float halfPanelheight = rectTrans.rect.height / 2f;
        Vector3 anchoredPos = rectTrans.anchoredPosition3D;
        anchoredPos.y = halfPanelheight+5f;
        rectTrans.anchoredPosition3D = anchoredPos;
        float downPos = -halfPanelheight*1.8f;
        while(anchoredPos.y > downPos)
        {
            anchoredPos.y -= Time.deltaTime * moveSpeed;            
            rectTrans.anchoredPosition3D = anchoredPos;
            yield return null;
        }
        // The last frame can overshoot, so the position is snapped to the exact stop.
        anchoredPos.y = downPos;
        rectTrans.anchoredPosition3D = anchoredPos;

        if (comeOutFinishedAction != null)
            comeOutFinishedAction();

        float pastTime = 0f;
        while(pastTime < stayTime)
        {
            if (mClicked)
                break;
            pastTime+=Time.deltaTime;
            yield return null;
        }

        // Rises back only to half the height, 5 units short of the start, before the leave
        // callback runs.
        while(anchoredPos.y < halfPanelheight)
        {
            anchoredPos.y += Time.deltaTime * moveSpeed;
            rectTrans.anchoredPosition3D = anchoredPos;
            yield return null;
        }

        if (goAwayFinishAction != null)
            goAwayFinishAction();
    }

    public void OnTipPanelClicked()
    {      
        mClicked = true;
    }
}
