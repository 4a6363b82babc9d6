/*
 * Keeps this object alive across scene loads once Start has run.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
    //用于保持一个对象在跳转场景时不被删除
    void Start()
    {
        Object.DontDestroyOnLoad(this);
    }
}
