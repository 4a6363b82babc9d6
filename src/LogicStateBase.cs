using UnityEngine;

/// <summary>
/// A state of a LogicStateMachine: an object under the machine, named by the state. The machine
/// activates the object on entering the state and deactivates it on leaving.
/// </summary>
public class LogicStateBase : MonoBehaviour
{
    [HideInInspector]
    public LogicStateMachine mStateMachine;

    /// <summary>
    /// Called after the state's object has been activated.
    /// </summary>
    public virtual void OnStateEnter(string param)
    {
    }

    /// <summary>
    /// Called before the state's object is deactivated.
    /// </summary>
    public virtual void OnStateExit(string param)
    {
    }
}
