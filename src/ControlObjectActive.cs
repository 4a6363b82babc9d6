/*
 * Activates every listed object when this component is enabled and deactivates them when it is
 * disabled, so they mirror its state.
 */
using UnityEngine;

public class ControlObjectActive : MonoBehaviour
{
    public GameObject[]  objects;

    void OnEnable()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(true);
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(false);
        }
    }
}
