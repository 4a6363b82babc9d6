/*
 * Pushes a normalized screen-space clip rectangle into the material of this object's sprite or
 * mesh renderer as four edge floats. It then hands the same rectangle to each direct child
 * carrying this component, so one call on a root clips a whole ClipObj hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClipObj : MonoBehaviour {
	
	void Start()
    {
    }

    public void SetClipScreenRect(Rect rect)//设置矩形遮罩
    {
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            // The sprite renderer is used when both renderers exist. Top is y + height, so rect
            // (0.2, 0.1, 0.5, 0.6) sets left 0.2, right 0.7, top 0.7 and bottom 0.1.
            spriteRenderer.material.SetFloat("_ClipLeft", rect.x);
            spriteRenderer.material.SetFloat("_ClipRight", rect.x + rect.width);
            spriteRenderer.material.SetFloat("_ClipTop", rect.y + rect.height);
            spriteRenderer.material.SetFloat("_ClipBottom", rect.y);
        }
        else
        {
            MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                meshRenderer.material.SetFloat("_ClipLeft", rect.x);
                meshRenderer.material.SetFloat("_ClipRight", rect.x + rect.width);
                meshRenderer.material.SetFloat("_ClipTop", rect.y + rect.height);
                meshRenderer.material.SetFloat("_ClipBottom", rect.y);
            }
        }
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {// 设置子物体的遮罩效果
            // Only direct children are checked, so a child without ClipObj ends the recursion on
            // that branch and its descendants keep their old clip values.
            ClipObj child_clipObj = gameObject.transform.GetChild(i).gameObject.GetComponent<ClipObj>();
            if (child_clipObj != null)
            {
                child_clipObj.SetClipScreenRect(rect);
            }
        }
    }
    
}
