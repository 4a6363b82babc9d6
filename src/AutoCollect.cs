/*
 * Forces a full garbage collection every interval (one second) from a coroutine that Start
 * launches and that loops without end.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System;

public class AutoCollect : MonoBehaviour
{

    float interval = 1f;
    void Start()
    {
        StartCoroutine(Collect());
    }

    public IEnumerator Collect()
    {
        while (true)
        {
            yield return new WaitForSeconds(interval);
            GC.Collect();
        }
    }
}
