/*
 * Shows the price and item count of the in-app purchase named by m_IapRefName and starts that
 * purchase when clicked. It can also grey out and disable itself and all its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPItemButton : MonoBehaviour
{
    [Tooltip("Iap引用名称，查询Iap.xml表")]
    public string m_IapRefName;

    public Text m_ItemCountText;
    public Text m_ItemPriceText;

    void Start()
    {
        RefreshInfo();
    }

    void OnEnable()
    {
        EventMgr.AddEventHandler("ItemPriceUpdated", OnItemPriceUpdated);
    }

    void OnDisable()
    {
        EventMgr.RemoveEventHandler("ItemPriceUpdated", OnItemPriceUpdated);
    }

    public void OnClick()
    {
        // Only entries whose function is BuyItem start a purchase; other entries and unknown names
        // do nothing.
        var iapData = IAPManager.GetIAPData(m_IapRefName);
        if (iapData != null)
        {
            if(iapData.mIAPFunction == GlobalDefine.EIAPFunction.BuyItem)
            {
                IAPManager.BuyIAP(iapData.mIAPID);
            }
        }
    }

    public void OnItemPriceUpdated(System.Object param)
    {
    }

    void RefreshInfo()
    {
        var iapData = IAPManager.GetIAPData(m_IapRefName);
        // Leaves both texts unchanged when IAPManager has no entry for the name.
        if (iapData == null)
        {
            return;
        }

        if (m_ItemPriceText != null)
        {
            m_ItemPriceText.text = iapData.mPrice.ToString();
        }

        if (m_ItemCountText != null)
        {
            m_ItemCountText.text = iapData.mParamCount.ToString();
        }
    }

    public void SetEnable(bool enable)
    {
        _SetEnable(gameObject, enable);
        Debug.Log("SetEnable:" + enable);
    }

    void _SetEnable(GameObject obj, bool enable)
    {
        // Multiplying a Color by a float scales all four channels, so disabled becomes (0.8, 0.8,
        // 0.8, 0.8), slightly grey and slightly transparent; enabled stays white.
        Color color = Color.white * (enable ? 1 : 0.8f);

        var button = obj.GetComponent<Button>();
        if (button != null)
        {
            button.interactable = enable;
        }

        var image = obj.GetComponent<Image>();
        if (image != null)
        {
            image.color = color;
        }

        var text = obj.GetComponent<Text>();
        if (text)
        {
            text.color = color;
        }

        // Recurses through every descendant so nested buttons, images and texts get the same
        // state.
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            Transform child = obj.transform.GetChild(i);
            _SetEnable(child.gameObject, enable);
        }
    }
}
