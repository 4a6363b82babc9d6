namespace StaticData.Data
{
    /// <summary>
    /// One row of StaticData/Iap.xml: a store product of a channel, found by its reference name.
    /// </summary>
    public class IAPData
    {
        public GlobalDefine.EChannel mChanel;
        public string mRefName = "";
        public string mIAPID = "";
        public GlobalDefine.EIAPFunction mIAPFunction;
        public float mPrice;
        public int mParamCount;
    }
}
