/*
 * Runs a tip-item shop with two alternative canvases, picking the GP one when
 * VersionInfo.IapEnabled is false and the AppStore one when it is true. While enabled, the
 * component is the static instance that Show reaches, and it listens for purchase success and
 * failure events; OnDisable undoes both. Show opens one canvas only if neither is already visible,
 * then refreshes the tip count label. Purchases and rewarded ads refresh the label again. The
 * return button plays a 0.25-second close animation and hides the canvas after the same delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopMgr : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so Show does nothing while this component is
    /// disabled.
    /// </summary>
    private static ShopMgr mInstance;

    public GameObject m_ShopCanvasAppStore;     //iOS或Android的购物界面
    public Text m_TipCountText_AppStore;

    public GameObject m_ShopCanvasGP;       //GooglePlay的购物界面
    [HideInInspector]
    public Text m_TipCountText_GP;
    public Button m_WatchAdBtn_GP;

    #region 生命周期方法

    void OnEnable()
    {
        mInstance = this;
        EventMgr.AddEventHandler("IapSuccess", OnBuyItemSuccess);
        EventMgr.AddEventHandler("IapFailed", OnBuyItemFailed);

        // Ad button availability is checked only here on enable and is not rechecked after an ad
        // plays.
        if (AdManager.IsAwardedAdValid())
        {
            m_WatchAdBtn_GP.interactable = true;
        }
        else
        {
            m_WatchAdBtn_GP.interactable = false;
        }
    }

    void OnDisable()
    {
        mInstance = null;
        EventMgr.RemoveEventHandler("IapSuccess", OnBuyItemSuccess);
        EventMgr.RemoveEventHandler("IapFailed", OnBuyItemFailed);
    }

    void Start()
    {
        // Both canvases start hidden, so the active check in _Show lets the first Show open one.
        m_ShopCanvasAppStore.SetActive(false);
        m_ShopCanvasGP.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    #endregion 

    public static void Show()
    {
        if (mInstance == null)
        {
            return;
        }
        mInstance._Show();
    }

    void _Show()
    {
        // Stops a second Show from reopening a canvas or switching to the other one while a canvas
        // is visible.
        if (m_ShopCanvasAppStore.activeInHierarchy || m_ShopCanvasGP.activeInHierarchy)
        {
            return;
        }

        if (VersionInfo.IapEnabled == false)
        {
            m_ShopCanvasGP.SetActive(true);
        } else
        {
            m_ShopCanvasAppStore.SetActive(true);
        }

        UpdateItemCount();
    }

    #region 按钮事件

    public void OnWatchAdBtn()
    {
        AdManager.ShowAwardedAd(() =>
        {
            // Grants two tip items tagged with the ad source, then refreshes the visible label.
            GlobalData.AddTipItem(2, GlobalDefine.EItemSource.WatchAd);
            UpdateItemCount();
        }, null, true);
    }

    #endregion 按钮事件

    #region 事件回调

    void UpdateItemCount()
    {
        if (VersionInfo.IapEnabled == false)
        {
            m_TipCountText_GP.text = GlobalData.TipItemCount.ToString();
        } else
        {
            m_TipCountText_AppStore.text = GlobalData.TipItemCount.ToString();
        }
    }

    public void OnBuyItemSuccess(object param)
    {
        // Events that arrive while the shop is closed are ignored, because _Show refreshes the
        // label the next time it opens.
        if (m_ShopCanvasAppStore.activeInHierarchy == false && m_ShopCanvasGP.activeInHierarchy == false)
        {
            return;
        }

        UpdateItemCount();

        Debug.Log("OnBuyItemSucess:" + param);
    }

    public void OnBuyItemFailed(object param)
    {
        if (m_ShopCanvasAppStore.activeInHierarchy == false && m_ShopCanvasGP.activeInHierarchy == false)
        {
            return;
        }

        Debug.Log("OnBuyItemFailed:" + param);
    }

    public void OnReturnBtn()
    {
        if (m_ShopCanvasAppStore.activeInHierarchy)
        {
            m_ShopCanvasAppStore.GetComponentInChildren<ShopPanel>().PlayCloseAnimation(0.25f);
            // The delay matches the animation length, so the canvas is deactivated only after the
            // animation has finished.
            EventMgr.DelayAction(() =>
            {
                m_ShopCanvasAppStore.SetActive(false);
            }, 0.25f);
        }
        else if (m_ShopCanvasGP.activeInHierarchy)
        {
            m_ShopCanvasGP.GetComponentInChildren<ShopPanel>().PlayCloseAnimation(0.25f);
            EventMgr.DelayAction(() =>
            {
                m_ShopCanvasGP.SetActive(false);
            }, 0.25f);
        }
    }

    #endregion 事件回调
}
