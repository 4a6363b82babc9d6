/*
 * Keeps static lists of game objects grouped by a key name, for the whole run of the app. A key's
 * list is made on first add, and removing under an unknown key does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The live objects marked by DynamicObj, by key name.
/// </summary>
public class DynamicObjMgr
{
    /// <summary>
    /// No key is ever taken out, so a key whose objects were all removed keeps an empty list.
    /// </summary>
    static Dictionary<string, List<GameObject>> mDynamicObjs = new Dictionary<string, List<GameObject>>();

    public static void AddDynamicObj(string keyName, GameObject obj)
    {
        if (!mDynamicObjs.ContainsKey(keyName))
        {
            mDynamicObjs.Add(keyName, new List<GameObject>());
        }
        // The same object added twice is stored twice, and each remove takes out only one copy.
        mDynamicObjs[keyName].Add(obj);
    }

    public static void RemoveDynamicObj(string keyName, GameObject obj)
    {
        if (mDynamicObjs.ContainsKey(keyName))
        {
            mDynamicObjs[keyName].Remove(obj);
        }
    }
}
