/*
 * Hides its GameObject `m_DelayTime` seconds after every enable, using an Invoke that finds
 * DisableObj by name.
 */
using UnityEngine;

public class DelayDisactive : MonoBehaviour
{
    public float m_DelayTime = 1.0f;
    void OnEnable ()
    {
        Invoke("DisableObj", m_DelayTime);
    }

    void DisableObj ()
    {
        gameObject.SetActive(false);
    }
}
