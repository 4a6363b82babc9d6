using System.Linq;
using System.Text;

namespace DataOfBoard
{
    //棋盘数据快照
    public class BoardSnapshot
    {
        public ushort[] mData;
        public byte mRow;
        public byte mCol;

        private int mHash = 0;
        public int Hash
        {
            get
            {
                // A cached 0 means "not computed yet". The hash is taken once from the decimal
                // values joined without separators, and later edits to mData do not refresh it.
                if (mHash == 0)
                {
                    var builder = new StringBuilder();
                    foreach (var value in mData)
                    {
                        builder.Append(value);
                    }

                    mHash = builder.ToString().GetHashCode();
                }

                return mHash;
            }
        }

        public BoardSnapshot(byte row, byte col)
        {
            mData = new ushort[row * col];
            mRow = row;
            mCol = col;
        }

        //比较快照的哈希值判断是否一样
        public bool IsEqual(BoardSnapshot other)
        {
            if (mData == null || other.mData == null)
            {
                return false;
            }
            
            // The hash rules out most boards at once; the cells are then compared one by one, since
            // different boards can give the same text. A null array on either side is never equal.
            if (Hash != other.Hash)
            {
                return false;
            }

            return mData.SequenceEqual(other.mData);
        }
    }
}
