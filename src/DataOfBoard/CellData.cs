/*
 * Holds one board cell: its row, its column and the ID of the block covering it, where ID 0 means
 * empty.
 */
namespace DataOfBoard
{
    //单元格数据
    public class CellData
    {
        public const byte EmptyCellID = 0;
        public byte mRow;
        public byte mCol;
        
        public byte mBlockID;

        public CellData(byte row, byte col)
        {
            mRow = row;
            mCol = col;
        }

        public bool IsEmpty
        {
            get { return mBlockID == EmptyCellID; }
        }
        
        /// <summary>
        /// Copies position as well as block ID.
        /// </summary>
        public void CopyFrom(CellData otherCell)
        {
            mRow = otherCell.mRow;
            mCol = otherCell.mCol;
            mBlockID = otherCell.mBlockID;
        }
    }
}
