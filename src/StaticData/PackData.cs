namespace StaticData.Data
{
    /// <summary>
    /// One row of StaticData/Pack.xml: a pack of levels mLevelStartID..mLevelEndID in a category
    /// and group type. The names are StringMgr keys. The first pack's mUnlockStarCount is the
    /// star count that unlocks its category.
    /// </summary>
    public class PackData
    {
        public ushort mCategoryID;
        public string mCategoryName = "";
        public ushort mGroupTypeID;
        public string mGroupTypeName = "";
        public string mPackName = "";
        public ushort mLevelStartID;
        public ushort mLevelEndID;
        public int mUnlockStarCount;
    }
}
