/*
 * Deletes all CryptoPrefs entries when the scene starts, then saves so the deletion persists.
 */
using UnityEngine;

public class ClearData : MonoBehaviour {

    void Start () {
        CryptoPrefs.DeleteAll();
        CryptoPrefs.Save();
        Debug.Log("所有存档已清除");
    }
}
