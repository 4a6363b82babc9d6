/*
 * Tip-item button that shows the item count and sets whether it can be pressed from the count,
 * MoveGuide and rewarded-ad availability. Count changes refresh it, and a move-count event shows a
 * glow once for 15 s. Subscriptions last from OnEnable to OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipItemIcon : MonoBehaviour {

    public GameObject m_ItemCountBg;
    public GameObject m_AddSign;
    public Text m_ItemCount;
    public Button m_ItemButton;
    public GameObject m_Glow;
    private bool mGlowShowed;

	// Use this for initialization
	void OnEnable () {
        EventMgr.AddEventHandler("TipItemCountChanged", OnTipItemChanged);
        EventMgr.AddEventHandler("MoveCountOverBestMoves", ShowGlow);
        // The refresh runs 0.02 s later through Invoke, which finds the method by name, so
        // renaming UpdateItemCount breaks it.
        Invoke("UpdateItemCount", 0.02f);
        m_Glow.SetActive(false);
	}

    void OnDisable()
    {
        EventMgr.RemoveEventHandler("TipItemCountChanged", OnTipItemChanged);
        EventMgr.RemoveEventHandler("MoveCountOverBestMoves", ShowGlow);
        m_Glow.SetActive(false);
    }

    private void UpdateItemCount()
    {
        int itemCount = GlobalData.TipItemCount;
        m_ItemCount.text = itemCount.ToString();
        // The button starts interactable, and the cases below may then disable it.
        if (m_ItemButton != null)
        {
            m_ItemButton.interactable = true;
        }
        
        if(MoveGuide.IsActive())
        {
            if (m_ItemButton != null)
            {
                m_ItemButton.interactable = false;
            }
            m_AddSign.SetActive(false);       
            m_ItemCountBg.SetActive(true);
        }
        else if (itemCount <= 0)
        {
            // With no items, an available rewarded ad shows the add sign in place of the count and
            // the button stays pressable; otherwise the button is disabled and the sign and count
            // keep their previous state.
            if (AdManager.IsAwardedAdValid())
            {
                m_AddSign.SetActive(true);
                m_ItemCountBg.SetActive(false);
            }
            else
            {                
                if (m_ItemButton != null)
                {
                    m_ItemButton.interactable = false;
                }
            }
        }
        else
        {
            if (m_ItemButton != null)
            {
                m_ItemButton.interactable = true;
            }
            m_AddSign.SetActive(false);       
            m_ItemCountBg.SetActive(true);
        }
    }

    private void OnTipItemChanged(object param)
    {
        UpdateItemCount();
    }

    private void ShowGlow(object param)
    {
        // mGlowShowed is never cleared, so each instance glows at most once.
        if (!mGlowShowed)
        {
            m_Glow.SetActive(true);
            mGlowShowed = true;
            Invoke("HideGlow", 15.0f);
        }
    }

    private void HideGlow()
    {
        m_Glow.SetActive(false);
    }
}
