/*
 * Slides the panel in from 10 units above its recorded start position on Start and on every later
 * enable, and slides it back up when PlayCloseAnimation is called.
 */
using UnityEngine;

public class RatePanel : MonoBehaviour {

    /// <summary>
    /// Vector3.zero means the position is not yet recorded, so an OnEnable before Start, or any
    /// close call before then, does nothing.
    /// </summary>
    private Vector3 mInitPos = Vector3.zero;


    void Start() {
        mInitPos = this.transform.position;
        PlayShowAnimation();
    }

    void OnEnable() {
        if (mInitPos != Vector3.zero) {
            PlayShowAnimation();
        }
    }

    private void PlayShowAnimation() {
        if (mInitPos == Vector3.zero) {
            return;
        }
        this.transform.position = mInitPos + new Vector3(0, 10f);
        iTween.MoveTo(this.gameObject, iTween.Hash("position", mInitPos, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));

    }

    public void PlayCloseAnimation(float animTime) {
        if (mInitPos == Vector3.zero) {
            return;
        }
        iTween.MoveTo(this.gameObject, iTween.Hash("position", mInitPos + new Vector3(0, 10f), "time", animTime, "easetype", iTween.EaseType.easeInQuad));
    }
}
