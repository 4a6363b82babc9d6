/*
 * Deactivates its GameObject at start and on every enable unless the running platform is listed in
 * `mEnablePlatforms`.
 */
using UnityEngine;

public class EnableForPlatform : MonoBehaviour
{
    public RuntimePlatform[] mEnablePlatforms;

    void Start()
    {
        if(IsEnabled == false)
            this.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        if(IsEnabled == false)
            this.gameObject.SetActive(false);
    }

    public bool IsEnabled
    {
        get {
            RuntimePlatform platform = Application.platform;
            bool enabled = false;
            // An empty array matches no platform, so the object is always hidden.
            foreach (RuntimePlatform p in mEnablePlatforms)
            {
                if(p == platform)
                {
                    enabled = true;
                    break;
                }
            }
            return enabled;
        }
    }
}
