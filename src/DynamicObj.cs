/*
 * Registers its GameObject with DynamicObjMgr under `keyName` on Start and removes it on destroy.
 */
using UnityEngine;

public class DynamicObj : MonoBehaviour
{
    public string keyName = "";

    void Start()
    {
        DynamicObjMgr.AddDynamicObj(keyName, gameObject);
    }

    void OnDestroy()
    {
        DynamicObjMgr.RemoveDynamicObj(keyName, gameObject);
    }
}
