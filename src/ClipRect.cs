/*
 * Measures this object's on-screen area from a GUITexture, or else from the projected bounds of
 * its sprite. It divides that area by the screen size and passes the resulting 0–1 rectangle to
 * clipRootObj. The sprite is made fully transparent, so it serves only as an invisible clip frame.
 */
using UnityEngine;


public class ClipRect : MonoBehaviour {
    public ClipObj clipRootObj;//设置被剪切物体总的MeshClipObj，其Mesh组件引用shader为MeshClip
    private bool disableUpdateFromStart = false;

    void Start()
    {
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.color = new Color(1, 1, 1, 0);
        }
        
        // UpdateClipRect sets this flag when it runs, so Start skips the measurement if it has
        // already happened.
        if(!disableUpdateFromStart)
        {
            UpdateClipRect();
        }
    }
    void UpdateClipRect()
    {
        disableUpdateFromStart = true;
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        
        GUITexture guiTex = gameObject.GetComponent<GUITexture>();
        if (guiTex != null)
        {
            Rect screenRect = guiTex.GetScreenRect();
            Rect finalRect = new Rect(screenRect.x / screenWidth, screenRect.y / screenHeight, screenRect.width / screenWidth, screenRect.height / screenHeight);
            if (clipRootObj != null)
            {
                clipRootObj.SetClipScreenRect(finalRect);
            }
        }
        else
        {
            SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            { // (0,0)-(1,1)
                Vector3 max = Camera.main.WorldToScreenPoint(spriteRenderer.bounds.max);
                Vector3 min = Camera.main.WorldToScreenPoint(spriteRenderer.bounds.min);
                // Example: on a 1080×1920 screen, bounds projected to min (108, 192) and max (540,
                // 960) give the rect (0.1, 0.1, 0.4, 0.4).
                Rect finalRect = new Rect(min.x / screenWidth, min.y / screenHeight, (max.x - min.x) / screenWidth, (max.y - min.y) / screenHeight);
                if (clipRootObj != null)
                {
                    clipRootObj.SetClipScreenRect(finalRect);
                }
            }
        }

        

    }
}
