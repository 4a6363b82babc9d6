/*
 * Destroys its own GameObject `time` seconds after Start runs.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    //自动回收
    void Start()
    {
        Object.DestroyObject(gameObject, time);
    }

    public float time = 1;
}
