/*
 * Plays one of two reward effects after a delay given by an event. Start marks the object to
 * survive scene loads, hides both effects and subscribes to the two events. Each handler replaces
 * any pending Invoke with a delayed play. The effect is then restarted and both effects are hidden
 * 2.5 seconds later.
 */
using UnityEngine;

public class GetItemEffectMgr : MonoBehaviour {

    public GameObject m_AddTipItemEffect;
    public GameObject m_AddStarEffect;

	// Use this for initialization
	void Start () {
        // The handlers are registered only once, in Start, so the object is kept alive across
        // scene loads to keep receiving the events.
        GameObject.DontDestroyOnLoad(gameObject);
        m_AddTipItemEffect.SetActive(false);
        m_AddStarEffect.SetActive(false);

        EventMgr.AddEventHandler("PlayAddTipItemEffect", OnPlayAddTipItemEffectEvent);
        EventMgr.AddEventHandler("PlayAddStarEffect", OnPlayAddStarEffectEvent);  
    }
   
    void OnPlayAddTipItemEffectEvent(object param)
    {
        // The event parameter must be a boxed float holding the delay in seconds; any other type
        // makes this cast throw.
        float waitTime = (float)param;
        // CancelInvoke clears every pending Invoke on this behaviour, including the other effect's
        // delayed play and a pending HideEffectObject.
        CancelInvoke();
        Invoke("_PlayAddTipItemEffect", waitTime);
    }

    void _PlayAddTipItemEffect()
    {
        // The object is switched off and on again so that a playing effect restarts from the
        // beginning.
        m_AddTipItemEffect.SetActive(false);
        m_AddTipItemEffect.SetActive(true);

        Invoke("HideEffectObject", 2.5f);
    }

    void OnPlayAddStarEffectEvent(object param)
    {
        float waitTime = (float)param;
        CancelInvoke();
        Invoke("_PlayAddStarEffect", waitTime);
    }

    void _PlayAddStarEffect()
    {
        m_AddStarEffect.SetActive(false);
        m_AddStarEffect.SetActive(true);

        Invoke("HideEffectObject", 2.5f);
    }

    /// <summary>
    /// Hides both effects whichever one was played.
    /// </summary>
    void HideEffectObject()
    {
        m_AddStarEffect.SetActive(false);
        m_AddTipItemEffect.SetActive(false);
    }
}
