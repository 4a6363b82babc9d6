namespace StaticData.Data
{
    /// <summary>
    /// One row of StaticData/Level.xml: a level's board size, the solution length its board is
    /// built for, and the block types the builder may place ("h2,v2,v3" or "all").
    /// </summary>
    public class LevelData
    {
        public ushort mID;
        public GlobalDefine.EBoardType mBoardType;
        public int mRow;
        public int mCol;
        public int mUnlockMoveCnt;
        public string mUseBlockTyps = "";
    }
}
