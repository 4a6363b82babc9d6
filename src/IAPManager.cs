/*
 * Keeps the in-app purchase entries for the current channel, indexed by reference name, and
 * handles purchase results. A success for a RemoveAd entry turns ads off through AdManager, and
 * each outcome is announced as an "IapSuccess" or "IapFailed" event. Price updates arrive as
 * "UpdateProductPrice" events and change the matching entry's price.
 */
using StaticData;
using System;
using System.Collections.Generic;
using UnityEngine;

public class IAPManager : MonoBehaviour {

    Dictionary<string, StaticData.Data.IAPData> mIapDic = new Dictionary<string, StaticData.Data.IAPData>();
    public static IAPManager mInstance;
    public GameObject m_BlackMask;
	// Use this for initialization
	void Start ()
    {
        mInstance = this;
        m_BlackMask.SetActive(false);
        EventMgr.AddEventHandler("UpdateProductPrice", UpdateProductPrice);

        // The entries are loaded 0.1 s after Start, so lookups made before then return "" or null.
        Invoke("InitIAP", 0.1f);
    }

    void InitIAP()
    {
        foreach (var item in StaticDataMgr.mInstance.mIAPDataMap)
        {
            var iap = item.Value;
            if (iap.mChanel == VersionInfo.mCurChannel)
            {
                // Dictionary.Add throws if two entries of this channel share a reference name.
                mIapDic.Add(iap.mRefName, iap);
            }
        }
    }

    public static string GetIApID(string refName)
    {
        if (mInstance == null)
        {
            return "";
        }

        if(mInstance.mIapDic.ContainsKey(refName))
        {
            return mInstance.mIapDic[refName].mIAPID;
        }

        return "";
    }

    public static StaticData.Data.IAPData GetIAPData(string refName)
    {
        if (mInstance == null)
        {
            return null;
        }

        if (mInstance.mIapDic.ContainsKey(refName))
        {
            return mInstance.mIapDic[refName];
        }

        return null;
    }

    StaticData.Data.IAPData GetIAPDataByID(string iapID)
    {
        foreach (var item in mIapDic)
        {
            var iapData = item.Value;
            if (iapData.mIAPID == iapID)
            {
                return iapData;
            }
        }
        return null;
    }

    public static void BuyIAP(string iapID)
    {
        if (mInstance == null)
        {
            // Fired without a product ID, unlike the failures raised from OnIAPSucceeded and
            // OnIAPFailed.
            EventMgr.FireEvent("IapFailed");
            return;
        }

        mInstance._BuyIAP(iapID);
	}

    void _BuyIAP(string iapID)
    {
    }

    public void OnIAPSucceeded(string iapID)
    {
        // The black mask is hidden for every result, including an unknown ID.
        m_BlackMask.SetActive(false);

        var iapData = GetIAPDataByID(iapID);
        if(iapData == null)
        {
            EventMgr.FireEvent("IapFailed", iapID);
            return;
        }

        var funcType = iapData.mIAPFunction;
        switch (funcType)
        {
            case GlobalDefine.EIAPFunction.RemoveAd:
                AdManager.SetAdOff();
                break;
        }

        EventMgr.FireEvent("IapSuccess", iapID);
    }

    public void OnIAPFailed(string iapID)
    {
        m_BlackMask.SetActive(false);
        EventMgr.FireEvent("IapFailed", iapID);
    }

    public void UpdateProductPrice(System.Object param)
    {
        try
        {
            // Expects "productID|price": for example "a|1.99" gives ID "a" and price 1.99, and
            // float.Parse uses the current culture. A non-string param, a missing "|" or an
            // unparsable price throws and is logged by the catch.
            string[] parts = ((string)param).Split("|".ToCharArray());
            string productID = parts[0];
            float price = float.Parse(parts[1]);
            var iapData = GetIAPDataByID(productID);
            if (iapData != null)
            {
                iapData.mPrice = price;
                EventMgr.FireEvent("ItemPriceUpdated");
            }
            else
            {
                Debug.LogError("UpdateProductPrice: iap id not found:" + productID);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }
}
