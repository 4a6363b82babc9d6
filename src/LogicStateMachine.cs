using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches between the states placed as child objects under it, each found by its object's name.
/// The state objects start inactive; the first child state is entered one frame after Start, so a
/// subclass's Start finishes first and may pick another state itself.
/// </summary>
public class LogicStateMachine : MonoBehaviour
{
    Dictionary<string, LogicStateBase> mStates = new Dictionary<string, LogicStateBase>();

    LogicStateBase mCurState = null;

    protected virtual void Start()
    {
        LogicStateBase initState = null;
        for (int i = 0; i < transform.childCount; i++)
        {
            LogicStateBase state = transform.GetChild(i).GetComponent<LogicStateBase>();
            if (state == null)
            {
                continue;
            }
            state.mStateMachine = this;
            mStates[state.gameObject.name] = state;
            if (initState == null)
            {
                initState = state;
            }
        }

        if (initState != null)
        {
            StartCoroutine(EnterInitState(initState.gameObject.name));
        }
    }

    IEnumerator EnterInitState(string stateName)
    {
        yield return null;
        if (mCurState == null)
        {
            ChangeState(stateName);
        }
    }

    public void ChangeState(string stateName, string param = "")
    {
        LogicStateBase newState;
        if (!mStates.TryGetValue(stateName, out newState))
        {
            Debug.LogError("LogicStateMachine.ChangeState: no state named " + stateName + " under " + gameObject.name);
            return;
        }

        if (mCurState != null)
        {
            mCurState.OnStateExit(param);
            mCurState.gameObject.SetActive(false);
        }

        mCurState = newState;
        mCurState.gameObject.SetActive(true);
        mCurState.OnStateEnter(param);
    }
}
