/*
 * Slides a help panel down 10 units into its start position each time it is shown, and back up
 * before its parent is hidden, using iTween.
 */
using UnityEngine;

public class HelpPanel : MonoBehaviour 
{
    Vector3 mInitPos = Vector3.zero;

	// Use this for initialization
	void Start ()
    {
        mInitPos = transform.position;

        PlayShowAnimation();
	}

    void OnEnable()
    {
        // Zero means Start hasn't captured the position yet; on the first enable, Start plays the
        // animation instead.
        if (mInitPos != Vector3.zero)
        {
            PlayShowAnimation();
        }
    }

    void PlayShowAnimation()
    {
        if(mInitPos == Vector3.zero)
        {
            return;
        }

        transform.position = mInitPos + new Vector3(0, 10, 0);

        iTween.MoveTo(gameObject, iTween.Hash("position", mInitPos, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
    }

    public void PlayCloseAnimation(float animTime)
    {
        if (mInitPos == Vector3.zero)
        {
            return;
        }

        iTween.MoveTo(gameObject, iTween.Hash("position", mInitPos + new Vector3(0,10, 0), "time", animTime, "easetype", iTween.EaseType.easeInQuad));
    }

    public void OnCloseBtn()
    {
        PlayCloseAnimation(0.2f);
        // Waits 0.2 s, the same as the close animation, before hiding the parent object.
        EventMgr.DelayAction(() =>
        {
            transform.parent.gameObject.SetActive(false);
        }, 0.2f);
    }
}
