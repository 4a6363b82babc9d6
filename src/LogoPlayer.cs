using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the logo of the Start scene for m_PlayTime seconds, then calls back. Without an instance
/// there is no logo to play, and the callback runs at once.
/// </summary>
public class LogoPlayer : MonoBehaviour
{
    static LogoPlayer mInstance = null;

    public float m_PlayTime = 2f;

    void Awake()
    {
        mInstance = this;
    }

    void OnDestroy()
    {
        mInstance = null;
    }

    public static void Play(Action finishAction)
    {
        if (mInstance == null)
        {
            finishAction();
            return;
        }
        mInstance.StartCoroutine(mInstance._Play(finishAction));
    }

    IEnumerator _Play(Action finishAction)
    {
        yield return new WaitForSeconds(m_PlayTime);
        finishAction();
    }
}
