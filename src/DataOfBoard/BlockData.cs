/*
 * Models a sliding block on the board as an ID, a red flag, a shape type and the list of cells it
 * occupies, and builds canonical shapes for each type. AddCell stamps the block's ID onto each
 * cell it takes, and RemoveAllCells resets those IDs, so cells and block agree only while changes
 * go through these two methods. The corner lookups scan the cell list. CreateNormalizedTemplate
 * uses the left-top cell to shift a placed block back to offsets from (0,0), the same form
 * BlockTemplate builds from a type alone.
 */
using System.Collections.Generic;
using UnityEngine;
using static GlobalDefine;
namespace DataOfBoard
{
    /// <summary>
    /// The block's cell list records where it sits, and each stored cell carries the block's ID as
    /// a back-reference.
    /// </summary>
    public class BlockData
    {
        /// <summary>
        /// 是否红色滑块
        /// </summary>
        private byte mIsRed = 0x00;
        /// <summary>
        /// 块上有哪些格子
        /// </summary>
        private List<CellData> mCells = new List<CellData>();
        /// <summary>
        /// 块的ID号
        /// </summary>
        private byte mBlockID = 1;
        /// <summary>
        /// 块的类型
        /// </summary>
        public EBlockType mType = EBlockType.H_2;

        public List<CellData> Cells { get { return mCells; } }
        public byte BlockID { get { return mBlockID; } }
        /// <summary>
        /// True only for exactly 0x01, while CreateNormalizedTemplate treats any nonzero byte as
        /// red; the constructor only ever stores 0x00 or 0x01.
        /// </summary>
        public bool IsRed { get { return mIsRed == 0X01; } }

        public BlockData(byte blockID, bool isRed, EBlockType type)
        {
            mBlockID = blockID;
            mIsRed = (byte)(isRed ? 0x01 : 0x00);
            mType = type;
            mCells.Clear();
        }

        public void AddCell(CellData cell)
        {
            // Duplicate detection uses List.Contains, so it follows CellData's equality; a
            // duplicate is logged and leaves both the list and that cell's ID unchanged.
            if (!mCells.Contains(cell))
            {
                // The cell is claimed for this block before it is stored, so the cell itself
                // records which block holds it.
                cell.mBlockID = mBlockID;
                mCells.Add(cell);
            }
            else
            {
                Debug.LogError("BlockData.AddCell : Already contains this cell : " + cell.mRow + "," + cell.mCol);
            }
        }

        public void RemoveAllCells()
        {
            // Each cell is released to CellData.EmptyCellID before the list is cleared; clearing
            // first would drop the references needed to reset them.
            foreach (var cell in mCells)
            {
                cell.mBlockID = CellData.EmptyCellID;
            }
            mCells.Clear();
        }

        public bool HasCell(CellData cell)
        {
            return mCells.Contains(cell);
        }
        /// <summary>
        /// Matches by coordinates rather than by instance, so a CellData that is not the stored
        /// object still finds the cell.
        /// </summary>
        public bool HasCell(byte row, byte col)
        {
            foreach (var cell in mCells)
            {
                if (cell.mRow == row && cell.mCol == col)
                {
                    return true;
                }
            }
            return false;
        }

        public CellData GetLeftTopCell()
        {
            CellData cell = null;
            if (mCells.Count > 0)
            {
                // The first cell is the starting candidate and is replaced whenever a later cell
                // has a smaller row or a smaller column. For an SQ_2 at (2,3),(2,4),(3,3),(3,4) in
                // that order, no later cell beats (2,3), so (2,3) is returned.
                foreach (var e in mCells)
                {
                    if (cell == null)
                    {
                        cell = e;
                    }
                    else
                    {
                        if (e.mRow < cell.mRow || e.mCol < cell.mCol)
                        {
                            cell = e;
                        }
                    }
                }
            }
            // An empty block logs an error and returns null; CreateNormalizedTemplate reads mRow
            // from this result directly and would fail on such a block.
            if (cell == null)
            {
                Debug.LogError("BlockData.GetLeftTopCell : No cell in this block: " + mBlockID);
            }
            return cell;
        }

        public CellData GetLeftBottomCell()
        {
            CellData cell = null;
            if (mCells.Count > 0)
            {
                // The candidate is replaced when a later cell has a larger row or a smaller
                // column. For the SQ_2 at (2,3),(2,4),(3,3),(3,4), (3,3) replaces (2,3) by its
                // larger row and (3,4) does not, giving (3,3).
                foreach (var e in mCells)
                {
                    if (cell == null)
                    {
                        cell = e;
                    }
                    else
                    {
                        if (e.mRow > cell.mRow || e.mCol < cell.mCol)
                        {
                            cell = e;
                        }
                    }
                }
            }
            if (cell == null)
            {
                Debug.LogError("BlockData.GetLeftBottomCell : No cell in this block: " + mBlockID);
            }
            return cell;
        }

        /// <summary>
        /// SQ_2 appears here and in CanMoveVertically, so a square may slide either way; H_ types
        /// pass only this check, V_ types only the vertical one, and any other value fails both.
        /// </summary>
        public static bool CanMoveHorizontally(EBlockType type)
        {
            if (type == EBlockType.H_2 || type == EBlockType.H_3 || type == EBlockType.H_4 ||
                type == EBlockType.SQ_2)
            {
                return true;
            }
            return false;
        }

        public static bool CanMoveVertically(EBlockType type)
        {
            if (type == EBlockType.V_2 || type == EBlockType.V_3 || type == EBlockType.V_4 ||
                type == EBlockType.SQ_2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebases each cell to offsets from the left-top cell, keeping ID, red flag and type. For
        /// an H_2 at (4,1),(4,2) the template cells are (0,0),(0,1), matching BlockTemplate's H_2.
        /// The template holds new CellData objects, so the original cells keep their block IDs.
        /// </summary>
        public BlockData CreateNormalizedTemplate()
        {
            CellData leftTop = GetLeftTopCell();
            byte startRow = leftTop.mRow, startCol = leftTop.mCol;

            BlockData template = new BlockData(mBlockID, mIsRed > 0, mType);

            foreach (var cell in mCells)
            {
                template.AddCell(new CellData((byte)(cell.mRow - startRow), (byte)(cell.mCol - startCol)));
            }

            return template;
        }
    }

    public class BlockTemplate
    {
        /// <summary>
        /// Builds a shape anchored at (0,0) with block ID 0: cells run rightward for H_ types,
        /// downward for V_ types, and form a 2x2 square for SQ_2. A type the switch does not handle
        /// logs an error and returns null.
        /// </summary>
        public static BlockData GetTemplateBlock(EBlockType type, bool isRed = false)
        {
            BlockData block = null;
            byte id = 0;
            switch (type)
            {
                case EBlockType.H_2:
                    block = new BlockData(id, isRed, type);
                    block.AddCell(new CellData(0, 0));
                    block.AddCell(new CellData(0, 1));
                    break;
                case EBlockType.H_3:
                    block = new BlockData(id, isRed, type);
                    block.AddCell(new CellData(0, 0));
                    block.AddCell(new CellData(0, 1));
                    block.AddCell(new CellData(0, 2));
                    break;
                case EBlockType.H_4:
                    block = new BlockData(id, isRed, type);
                    block.AddCell(new CellData(0, 0));
                    block.AddCell(new CellData(0, 1));
                    block.AddCell(new CellData(0, 2));
                    block.AddCell(new CellData(0, 3));
                    break;
                case EBlockType.V_2:
                    block = new BlockData(id, isRed, type);
                    block.AddCell(new CellData(0, 0));
                    block.AddCell(new CellData(1, 0));
                    break;
                case EBlockType.V_3:
                    block = new BlockData(id, isRed, type);
                    block.AddCell(new CellData(0, 0));
                    block.AddCell(new CellData(1, 0));
                    block.AddCell(new CellData(2, 0));
                    break;
                case EBlockType.V_4:
                    block = new BlockData(id, isRed, type);
                    block.AddCell(new CellData(0, 0));
                    block.AddCell(new CellData(1, 0));
                    block.AddCell(new CellData(2, 0));
                    block.AddCell(new CellData(3, 0));
                    break;
                case EBlockType.SQ_2:
                    block = new BlockData(id, isRed, type);
                    block.AddCell(new CellData(0, 0));
                    block.AddCell(new CellData(0, 1));
                    block.AddCell(new CellData(1, 0));
                    block.AddCell(new CellData(1, 1));
                    break;
            }
            if (block == null)
            {
                Debug.LogError("Create Block Failed:" + type.ToString());
            }
            return block;
        }
    }
}
