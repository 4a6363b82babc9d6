/*
 * Holds a sliding-block puzzle board as a row-major grid of cells plus a dictionary of blocks
 * keyed by ID, where each non-empty cell stores the ID of the block covering it. CellToUShortValue
 * packs each cell into 16 bits: the block ID in the high byte, and the red flag plus type in the
 * low byte. CellFromIntvalue unpacks that value and rebuilds blocks from the cell IDs, and both
 * the binary stream format and BoardSnapshot use this packing. A move first checks its target
 * cells against other blocks, then DoBlockMoveWithoutCheck re-homes the block's cells.
 * SimulateMove works on a snapshot copy, so the source board is left as it was. The exit,
 * red-block and move-range queries all expect the cell grid and the block dictionary to agree.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;
using static GlobalDefine;

namespace DataOfBoard
{
    

    public class BoardData : IO.ISerializable
    {
        //格子表格式:mBoardCells.row ,mBoardCells.col
        public List<List<CellData>> mBoardCells;
        /// <summary>
        /// Maps block IDs to blocks. The paths in this class add only IDs from 1 upward:
        /// CellFromIntvalue creates blocks only for IDs above zero, and NextBlockID starts at 1.
        /// </summary>
        public Dictionary<byte, BlockData> mBlockDic;
        /// <summary>
        /// Set on read to the number of recorded moves, cast to a byte, or 0 when the stream
        /// carries no moves.
        /// </summary>
        public ushort mUseSteps;
        /// <summary>
        /// Optional move record. It is written behind a one-byte flag and cleared whenever a
        /// snapshot is loaded.
        /// </summary>
        public BoardMoves mBoardMoves;

        //the first 1 byte is row,2nd is col, 2 bytes for every cell
        public byte Row
        {
            get { return (byte)mBoardCells.Count; }
        }

        public byte Col
        {
            // Reads the first row, so it needs a board with at least one row.
            get { return (byte)mBoardCells[0].Count; }
        }

        /// <summary>
        /// Builds a row x col grid of empty cells, each knowing its own position. No blocks exist
        /// yet.
        /// </summary>
        public BoardData(byte row, byte col)
        {
            mBoardCells = new List<List<CellData>>();
            mBlockDic = new Dictionary<byte, BlockData>();
            for (byte rowI = 0; rowI < row; rowI++)
            {
                var rowCellList = new List<CellData>();
                mBoardCells.Add(rowCellList);
                for (byte colI = 0; colI < col; colI++)
                {
                    rowCellList.Add(new CellData(rowI, colI));
                }
            }
        }

        /// <summary>
        /// Leaves the grid empty. It is filled later through ReadFromStream or LoadFromSnapshot, as
        /// CreateFromSnapshot does.
        /// </summary>
        public BoardData()
        {
            mBoardCells = new List<List<CellData>>();
            mBlockDic = new Dictionary<byte, BlockData>();
        }

        //get the ushort data of this cell,from high to low: 1byte for blockID,1 byte: the highest bit for IsRed
        // the lowest 7 bits for type 
        private ushort CellToUShortValue(CellData cell)
        {
            byte type = 0;
            bool isRed = false;
            // A cell whose ID has no block in the dictionary packs as type 0 and not red, so only
            // its ID byte is kept.
            if (mBlockDic.ContainsKey(cell.mBlockID))
            {
                var blockData = mBlockDic[cell.mBlockID];
                type = (byte) blockData.mType;
                isRed = blockData.IsRed;
            }

            byte isRedFlag = 128;
            byte isNotRedFlag = 0;
            
            type |= isRed ? isRedFlag : isNotRedFlag;
            // Example: a red block 5 of type 3 gives (5 << 8) | (3 | 128) = 0x0583 = 1411. An
            // empty cell with no dictionary entry gives 0.
            return (ushort) ((cell.mBlockID << 8) | type);
        }
        
        /// <summary>
        /// Unpacks a 16-bit cell value. With autoAddToBoard false it only returns a detached cell
        /// holding the ID. With true it writes the ID into the existing cell at (row, col), creates
        /// the block the first time its ID is seen, and attaches the cell to it. It logs and
        /// returns null when the position is outside the grid.
        /// </summary>
        private CellData CellFromIntvalue(ushort value, bool autoAddToBoard, byte row, byte col)
        {
            byte blockID = (byte)(value >> 8);
            // The cast to byte keeps the low 8 bits. Example: 0x0583 gives block ID 5 and low byte
            // 0x83, which means red true and type 3.
            byte type = (byte)(value << 8 >> 8);
            bool isRed = (type & 128) > 0;
            type = (byte)(type & 127);
            
            if (!autoAddToBoard)
            {
                return new CellData(row, col)
                {
                    mBlockID = blockID,
                };
            }

            // The column bound is checked against the first row. Callers must therefore append a
            // cell before unpacking into it, as ReadFromStream and LoadFromSnapshot do.
            if (row < mBoardCells.Count && col < mBoardCells[0].Count)
            {
                var cell = mBoardCells[row][col];
                cell.mRow = row;
                cell.mCol = col;
                cell.mBlockID = blockID;

                // ID 0 marks an empty cell and gets no block.
                if (blockID > 0)
                {
                    // Only the first cell seen for an ID decides the block's red flag and type;
                    // later cells of the same block reuse that block.
                    if (!mBlockDic.ContainsKey(blockID))
                    {
                        BlockData block = new BlockData(blockID, isRed, (EBlockType) type);
                        mBlockDic.Add(blockID, block);
                    }

                    BlockData blockData = mBlockDic[blockID];
                    // The HasCell check keeps a cell from being listed twice when the same
                    // position is unpacked again.
                    if (!blockData.HasCell(cell))
                    {
                        blockData.AddCell(cell);
                    }
                }

                return cell;
            }
            else
            {
                Debug.LogError("Board.CellFromIntvalue : input value's row or col is biger than the board's");
            }


            return null;
        }


        public void WriteToStream(BinaryWriter bw)
        {
            // Stream layout: row byte, column byte, one ushort per cell in row-major order, then a
            // byte flag (1 when moves follow) and the move record. ReadFromStream reads the same
            // sequence.
            bw.Write(Row);
            bw.Write(Col);
            //because red blocks always lie in the same row with row and col starting from 0,just calculate exitCell
            //position at game runtime

            //only write the blocks map data
            foreach (var rowList in mBoardCells)
            {
                foreach (var cellData in rowList)
                {
                    bw.Write(CellToUShortValue(cellData));
                }
            }
            
            bw.Write((byte)(mBoardMoves == null ? 0 :1));
            if (mBoardMoves != null)
            {
                mBoardMoves.WriteToStream(bw);
            }
        }

        public void ReadFromStream(BinaryReader br)
        {
            // Rebuilds the grid and the block dictionary from scratch in the order WriteToStream
            // wrote them, dropping all previous cells and blocks.
            byte row = br.ReadByte();
            byte col = br.ReadByte();
            mBoardCells.Clear();
            mBlockDic.Clear();

            for (byte rowIndex = 0; rowIndex < row; rowIndex++)
            {
                var rowList = new List<CellData>();
                mBoardCells.Add(rowList);
                for (byte colIndex = 0; colIndex < col; colIndex++)
                {
                    // The cell is appended before it is unpacked, because CellFromIntvalue fills
                    // the cell already at that position and rejects positions beyond the current
                    // grid.
                    rowList.Add(new CellData(rowIndex, colIndex));

                    ushort cellValue = br.ReadUInt16();
                    CellFromIntvalue(cellValue, true, rowIndex, colIndex);
                }
            }

            // Any flag value other than 1 is read as no move data.
            var hasMoveData = br.ReadByte() == 1;
            mBoardMoves = null;
            if (hasMoveData)
            {
                mBoardMoves = new BoardMoves();
                mBoardMoves.ReadFromStream(br);
            }
            
            mUseSteps = (byte) (mBoardMoves == null ? 0 : mBoardMoves.mBlockMoveDataList.Count);
        }


        //===========================
        //快照接口
        //===========================

        public BoardSnapshot CreateSnapshot()
        {
            // Packs the cells row by row into the snapshot's flat array, so cell (r, c) lands at
            // index r * Col + c.
            BoardSnapshot snapshot = new BoardSnapshot(Row, Col);
            int index = 0;
            foreach (List<CellData> rowList in mBoardCells)
            {
                foreach (var cell in rowList)
                {
                    snapshot.mData[index] = CellToUShortValue(cell);
                    index++;
                }
            }

            return snapshot;
        }

        public void LoadFromSnapshot(BoardSnapshot snapshot)
        {
            // Every block is rebuilt as a new object. BlockData references taken before the load
            // therefore no longer reflect the board.
            byte row = snapshot.mRow;
            byte col = snapshot.mCol;
            //board size changed,recreate all the empty cells
            if (mBoardCells.Count != row || (mBoardCells[0].Count != col))
            {
                // Size differs, so the grid is rebuilt. A freshly constructed board with no rows
                // takes this path whenever the snapshot has rows.
                mBoardCells.Clear();
                mBlockDic.Clear();
                int dataIndex = 0;
                for (byte rowIndex = 0; rowIndex < row; rowIndex++)
                {
                    var rowList = new List<CellData>();
                    mBoardCells.Add(rowList);
                    for (byte colIndex = 0; colIndex < col; colIndex++)
                    {
                        rowList.Add(new CellData(rowIndex, colIndex));

                        ushort cellValue = snapshot.mData[dataIndex];
                        dataIndex++;
                        CellFromIntvalue(cellValue, true, rowIndex, colIndex);
                    }
                }
            }
            else
            {
                //clear the blockDic only,use the existed cells
                mBlockDic.Clear();
                // Same size, so the cell objects are kept; CellFromIntvalue overwrites every
                // cell's block ID in the loop below.
                int dataIndex = 0;
                for (byte rowIndex = 0; rowIndex < row; rowIndex++)
                {
                    var rowList = mBoardCells[rowIndex];
                    for (byte colIndex = 0; colIndex < col; colIndex++)
                    {
                        ushort cellValue = snapshot.mData[dataIndex];
                        dataIndex++;
                        CellFromIntvalue(cellValue, true, rowIndex, colIndex);
                    }
                }
            }
            
            //after snapshot's data,need to clear old board moves
            mBoardMoves = null;
        }

        public static BoardData CreateFromSnapshot(BoardSnapshot snapshot)
        {
            // Copying a board as CreateFromSnapshot(board.CreateSnapshot()) gives an independent
            // board with the same cells and blocks but no move record.
            BoardData boardData = new BoardData();
            boardData.LoadFromSnapshot(snapshot);
            return boardData;
        }

        //===========================
        //基本数据接口
        //===========================
        
        //got the block data at the specified cell pos
        //return null if no block in the cell or input param is wrong
        public BlockData GetBlockContainsCell(byte row, byte col)
        {
            var blockID = GetBlockIDContainsCell(row, col);
            if (blockID == 0)
            {
                return null;
            }

            // A non-zero cell ID with no dictionary entry means the grid and dictionary disagree.
            // It is logged and treated as no block.
            if (!mBlockDic.ContainsKey(blockID))
            {
                Debug.LogError("BoardData.GetBlockContainsCell : mBlockDic doesn't contain a block with id:" + blockID);
                return null;
            }

            return mBlockDic[blockID];
        }

        public BlockData GetRedBlock()
        {
            // Returns the first red block in dictionary enumeration order, or null when no block
            // is red.
            BlockData ret = null;
            foreach (KeyValuePair<byte, BlockData> kvp in mBlockDic)
            {
                if (kvp.Value.IsRed)
                {
                    ret = kvp.Value;
                    break;
                }
            }
            
            return ret;
        }

        //get block index id at the specified cell pos
        //return 0 if no block in the cell or input param is wrong
        public byte GetBlockIDContainsCell(byte row, byte col)
        {
            byte blockID = 0;
            // Off-board positions return 0, the same as an empty cell.
            if (row < Row && col < Col)
            {
                blockID = mBoardCells[row][col].mBlockID;
            }

            return blockID;
        }

        public bool IsCellAvailableAndEmpty(byte row, byte col)
        {
            bool isEmpty = false;
            // True only for an in-range cell with ID 0, so placement fails on off-board positions.
            if (row < Row && col < Col && mBoardCells[row][col].mBlockID == CellData.EmptyCellID)
            {
                isEmpty = true;
            }

            return isEmpty;
        }

        public CellData GetCell(byte row, byte col)
        {
            CellData cell = null;
            // Off-board positions give null. This includes positions that wrapped past 255 through
            // byte arithmetic in callers.
            if (row < Row && col < Col)
            {
                cell = mBoardCells[row][col];
            }

            return cell;
        }

        private byte NextBlockID
        {
            get
            {
                // Returns the lowest ID from 1 to 254 that is not in the dictionary. Example: with
                // IDs 1, 2 and 4 in use it returns 3.
                byte nextID = 0;
                byte maxValue = 0;
                //BlockID增长至255，再次增长即回到1
                for (byte i = 1; i < 255; i++)
                {
                    maxValue = (byte)Mathf.Max(maxValue, i);
                    if (!mBlockDic.ContainsKey(i))
                    {
                        nextID = i;
                        break;
                    }
                }

                if (nextID == 0)
                {
                    // Reached only when 1 to 254 are all taken. The post-increment assigns
                    // maxValue (254) before increasing it, so the result is 254.
                    nextID = maxValue++;
                }

                if (nextID >= 255)
                {
                    Debug.LogError("Block ID Value too large:" + nextID);
                }

                return nextID;
            }
        }

        //试图在指定地点添加一个方块模板,当前如果指定位置空就会添加成功，成功则返回true，失败返回false
        public bool TryAddBlockFromTemplate(BlockData templateBlock, 
            byte atRow, byte atCol, bool isRed)
        {
            // Every template cell, offset by (atRow, atCol), must be on the board and empty before
            // anything changes, so a failed attempt leaves the board untouched.
            bool canDoIt = true;

            foreach (var cell in templateBlock.Cells)
            {
                if (!IsCellAvailableAndEmpty((byte) (cell.mRow + atRow), (byte) (cell.mCol + atCol)))
                {
                    canDoIt = false;
                    break;
                }
            }

            if (canDoIt)
            {
                // The new block takes the template's type but gets a fresh ID and the given red
                // flag. Its cells are the board's own cell objects at the offset positions.
                var newBlock = new BlockData(NextBlockID, isRed, templateBlock.mType);
                foreach (CellData cell in templateBlock.Cells)
                {
                    var newCell = GetCell((byte) (cell.mRow + atRow), (byte) (cell.mCol + atCol));
                    if (newCell != null)
                    {
                        newBlock.AddCell(newCell);
                    }
                }

                mBlockDic.Add(newBlock.BlockID, newBlock);
            }

            return canDoIt;
        }
        
        //删除一个方块
        public void DeleteBlock(byte blockId)
        {
            // Unknown IDs are ignored. The block's cells are reset to empty before it leaves the
            // dictionary, keeping grid and dictionary in step.
            if (mBlockDic.ContainsKey(blockId))
            {
                var blockCells = mBlockDic[blockId].Cells;
                foreach (var cell in blockCells)
                {
                    cell.mBlockID = CellData.EmptyCellID;
                }

                mBlockDic.Remove(blockId);
            }
        }

        //取出当前板块上所有的方块的类型字符串，格式例子：h2v2sq2
        public string GetUsedBlockTypeString()
        {
            // Duplicate types are dropped. The output order is set by the checks below, not by
            // dictionary order, so two V_3 blocks and one H_2 give h2v3.
            var usedTypes = new List<EBlockType>();
            foreach (var kvp in mBlockDic)
            {
                if (!usedTypes.Contains(kvp.Value.mType))
                {
                    usedTypes.Add(kvp.Value.mType);
                }
            }

            string ret = "";
            if (usedTypes.Contains(EBlockType.H_2))
            {
                ret += "h2";
            }

            if (usedTypes.Contains(EBlockType.H_3))
            {
                ret += "h3";
            }

            if (usedTypes.Contains(EBlockType.H_4))
            {
                ret += "h4";
            }

            if (usedTypes.Contains(EBlockType.V_2))
            {
                ret += "v2";
            }

            if (usedTypes.Contains(EBlockType.V_3))
            {
                ret += "v3";
            }

            if (usedTypes.Contains(EBlockType.V_4))
            {
                ret += "v4";
            }

            if (usedTypes.Contains(EBlockType.SQ_2))
            {
                ret += "sq2";
            }

            return ret;
        }
        
        //获取允许玩家在编辑时摆放的方块的类型字符串，比如sq2h2v2h3v3表示可以摆放sq2类型\h2类型\v2类型\h3\v3类型的方块
        public static string GetCanUseBlockTypeStringFromLevelData(string typeStrFromLevelData)
        {
            // Matching is a case-insensitive substring test and the output order is fixed, so
            // SQ2H3 gives h3sq2. Any text containing all returns every type.
            var lowerValue = typeStrFromLevelData.ToLower();
            string ret = "";
            if (lowerValue.Contains("h2"))
            {
                ret += "h2";
            }

            if (lowerValue.Contains("h3"))
            {
                ret += "h3";
            }

            if (lowerValue.Contains("h4"))
            {
                ret += "h4";
            }

            if (lowerValue.Contains("v2"))
            {
                ret += "v2";
            }

            if (lowerValue.Contains("v3"))
            {
                ret += "v3";
            }

            if (lowerValue.Contains("v4"))
            {
                ret += "v4";
            }

            if (lowerValue.Contains("sq2"))
            {
                ret += "sq2";
            }

            //all的话就代表全部类型的方块都允许
            if (lowerValue.Contains("all"))
            {
                ret = "h2h3h4v2v3v4sq2";
            }

            return ret;
        }

        //==============
        //方块操作接口
        //==============

        //尝试移动一个方块到指定cell,仅检查目标cell中除去方块自身的cell是否为空（或者越界）
        public bool TryPutBlockTo(byte blockID, byte toRow, byte toCol)
        {
            if (!mBlockDic.ContainsKey(blockID))
            {
                return false;
            }

            var block = mBlockDic[blockID];
            // The normalized template supplies the block's cell offsets, which are added to
            // (toRow, toCol) to find each destination.
            var atLeftTop = block.CreateNormalizedTemplate();

            bool canMove = true;
            foreach (var cell in atLeftTop.Cells)
            {
                var destCell = GetCell((byte) (cell.mRow + toRow), (byte) (cell.mCol + toCol));
                // Destination cells still held by this block count as free, so a block may be
                // placed overlapping its own current position.
                if (destCell == null || (destCell.mBlockID != CellData.EmptyCellID && destCell.mBlockID != block.BlockID))
                {
                    canMove = false;
                    break;
                }
            }

            if (canMove)
            {
                DoBlockMoveWithoutCheck(block.BlockID, toRow, toCol);
            }

            return canMove;
        }

        //直接将一个方块放置到指定位置
        private void DoBlockMoveWithoutCheck(byte blockID, byte toRow, byte toCol)
        {
            if (!mBlockDic.ContainsKey(blockID))
            {
                return;
            }

            var block = mBlockDic[blockID];
            var atLeftTop = block.CreateNormalizedTemplate();

            // The block first releases its current cells, because the destination may overlap
            // them; those cells are then taken again by this same block.
            block.RemoveAllCells();

            foreach (var cell in atLeftTop.Cells)
            {
                var destCell = GetCell((byte) (cell.mRow + toRow), (byte) (cell.mCol + toCol));
                // On meeting another block's cell it logs and returns, with only the cells added
                // so far attached.
                if (destCell.mBlockID != CellData.EmptyCellID && destCell.mBlockID != block.BlockID)
                {
                    Debug.LogError("BoardData.DoBlockMoveWithoutCheck: Dest cell is not empty !!! Cells are corrupted");
                    return;
                }

                block.AddCell(destCell);
            }
        }

        //让一个block尝试向左侧移动一步，返回是否移动成功
        public bool TryBlockMoveLeft(byte blockID)
        {
            if (!mBlockDic.ContainsKey(blockID))
            {
                return false;
            }

            var block = mBlockDic[blockID];
            // Sideways moves depend only on the block's type; a type that cannot move horizontally
            // fails here whatever its surroundings.
            if (!BlockData.CanMoveHorizontally(block.mType))
            {
                return false;
            }

            bool canMove = true;
            foreach (var cell in block.Cells)
            {
                // Checked before GetCell, so column 0 minus 1 never wraps to 255 and GetCell is
                // not asked for it.
                if (cell.mCol == 0)
                {
                    canMove = false;
                    break;
                }

                var leftCell = GetCell(cell.mRow, (byte) (cell.mCol - 1));
                // Cells of this block count as free, so for a horizontal block only the leftmost
                // cell's neighbour can stop the move.
                if (leftCell.mBlockID != CellData.EmptyCellID && leftCell.mBlockID != blockID)
                {
                    canMove = false;
                    break;
                }
            }

            if (canMove)
            {
                var leftTop = block.GetLeftTopCell();
                // The whole block is re-placed one column left of its top-left cell, keeping its
                // shape.
                DoBlockMoveWithoutCheck(blockID, leftTop.mRow, (byte) (leftTop.mCol - 1));
            }

            return canMove;
        }

        public bool TryBlockMoveRight(byte blockID)
        {
            if (!mBlockDic.ContainsKey(blockID))
            {
                return false;
            }

            var block = mBlockDic[blockID];
            if (!BlockData.CanMoveHorizontally(block.mType))
            {
                return false;
            }

            bool canMove = true;
            foreach (var cell in block.Cells)
            {
                // Col - 1 is the last column, and any cell there stops the move.
                if (cell.mCol >= Col - 1)
                {
                    canMove = false;
                    break;
                }

                var rightCell = GetCell(cell.mRow, (byte) (cell.mCol + 1));
                if (rightCell.mBlockID != CellData.EmptyCellID && rightCell.mBlockID != blockID)
                {
                    canMove = false;
                    break;
                }
            }

            if (canMove)
            {
                var leftTop = block.GetLeftTopCell();
                DoBlockMoveWithoutCheck(blockID, leftTop.mRow, (byte) (leftTop.mCol + 1));
            }

            return canMove;
        }

        public bool TryBlockMoveUp(byte blockID)
        {
            if (!mBlockDic.ContainsKey(blockID))
            {
                return false;
            }

            var block = mBlockDic[blockID];
            if (!BlockData.CanMoveVertically(block.mType))
            {
                return false;
            }

            bool canMove = true;
            foreach (var cell in block.Cells)
            {
                // Any cell in row 0 stops the move, and the check comes before GetCell so row - 1
                // never wraps.
                if (cell.mRow <= 0)
                {
                    canMove = false;
                    break;
                }

                var topCell = GetCell((byte) (cell.mRow - 1), cell.mCol);
                if (topCell.mBlockID != CellData.EmptyCellID && topCell.mBlockID != blockID)
                {
                    canMove = false;
                    break;
                }
            }

            if (canMove)
            {
                var leftTop = block.GetLeftTopCell();
                DoBlockMoveWithoutCheck(blockID, (byte) (leftTop.mRow - 1), leftTop.mCol);
            }

            return canMove;
        }

        public bool TryBlockMoveDown(byte blockID)
        {
            if (!mBlockDic.ContainsKey(blockID))
            {
                return false;
            }

            var block = mBlockDic[blockID];
            if (!BlockData.CanMoveVertically(block.mType))
            {
                return false;
            }

            bool canMove = true;
            foreach (var cell in block.Cells)
            {
                // Row - 1 is the bottom row, and any cell there stops the move.
                if (cell.mRow >= Row - 1)
                {
                    canMove = false;
                    break;
                }

                var bottomDownCell = GetCell((byte) (cell.mRow + 1), cell.mCol);
                if (bottomDownCell.mBlockID != CellData.EmptyCellID && bottomDownCell.mBlockID != blockID)
                {
                    canMove = false;
                    break;
                }
            }

            if (canMove)
            {
                var leftTop = block.GetLeftTopCell();
                DoBlockMoveWithoutCheck(blockID, (byte) (leftTop.mRow + 1), leftTop.mCol);
            }

            return canMove;
        }
        
        //模拟执行一个move操作，满足固定步数的移动方块返回移动之后的boardData，不满足返回空
        public BoardData SimulateMove(BoardMoves.BlockMoveData move)
        {
            // The move runs on a copy made by a snapshot round trip, so this board never changes;
            // the copy has no move record.
            BoardData boardData = CreateFromSnapshot(CreateSnapshot());
            // The block moves one cell at a time, mStep times, and a step count of 0 returns an
            // unchanged copy. Example: Right with mStep 3 succeeds only if all three single steps
            // succeed.
            for (int i = 0; i < move.mStep; i++)
            {
                if (boardData == null)
                {
                    break;
                }

                switch (move.mMoveDir)
                {
                    
                    case EMoveDir.Up:
                    {
                        if (!boardData.TryBlockMoveUp(move.mBlockID))
                        {
                            // A failed step discards the copy, which ends the loop on the next
                            // pass and makes the method return null.
                            boardData = null;
                        }

                        break;
                    }
                    case EMoveDir.Down:
                    {
                        if (!boardData.TryBlockMoveDown(move.mBlockID))
                        {
                            boardData = null;
                        }

                        break;
                    }
                    case EMoveDir.Left:
                    {
                        if (!boardData.TryBlockMoveLeft(move.mBlockID))
                        {
                            boardData = null;
                        }

                        break;
                    }
                    case EMoveDir.Right:
                    {
                        if (!boardData.TryBlockMoveRight(move.mBlockID))
                        {
                            boardData = null;
                        }

                        break;
                    }
                }
            }

            if (boardData == null)
            {
                // On failure it logs this board, without moves, and then the move itself.
                Debug.LogError("SimulateMove Error:");
                Log();
                move.Log();
            }

            return boardData;
        }



        //直接返回board数据的最右侧,v6=v3，v5=v2,v4_0=v2,v4_1=v3,v3_2=v2,v3_3=v1,v2=v1
        public CellData GetExitCell()
        {
            // An empty board has no exit.
            if (Row <= 0 || Col <= 0)
            {
                return null;
            }

            byte rowCount = Row;
            byte redBlockRow = 0;
            // Picks the middle row, the upper one when the count is even: 6 rows give row 2, 5
            // give row 2, 4 give 1 and 2 give 0.
            if (rowCount % 2 == 0)
            {
                redBlockRow = (byte) (rowCount / 2 - 1);
            }
            else
            {
                redBlockRow = (byte) ((rowCount - 1) / 2);
            }

            // The exit is in the last column of that row.
            byte colIndex = (byte) (Col - 1);

            if (redBlockRow >= mBoardCells.Count || colIndex >= mBoardCells[0].Count)
            {
                return null;
            }

            return mBoardCells[redBlockRow][colIndex];
        }


        public List<CellData> GetAllEmptyCells()
        {
            // Scans row by row, so the list comes out in row-major order.
            List<CellData> ret = new List<CellData>();
            foreach (var row in mBoardCells)
            {
                foreach (CellData cell in row)
                {
                    if (cell.IsEmpty)
                    {
                        ret.Add(cell);
                    }
                }
            }

            return ret;
        }
        
        //检查游戏板块上是否已经清空从红色方块到出口之间的路径
        public bool IsClearToExit()
        {
             // Needs both an exit cell and a red block. The scan runs along the exit row from the
             // column of the red block's first listed cell to the exit column, and any cell there
             // held by another block means the path is blocked.
             var exitCell = GetExitCell();
             byte redBlockRow = exitCell.mRow;
             var redBlock = GetRedBlock();
             for (byte i = redBlock.Cells[0].mCol; i <= exitCell.mCol; i++)
             {
                 var cell = GetCell(redBlockRow, i);
                 if (cell != null && cell.mBlockID != CellData.EmptyCellID &&
                     cell.mBlockID != redBlock.BlockID)
                 {
                     return false;
                 }
             }

             return true;
        }

        //取得当前board上所有的方块的可移动数据
        public Dictionary<byte, BlockMoveableData> GetAllBlockMoveData()
        {
            // For each block, counts how many whole cells it can slide in each direction before
            // hitting the edge or another block. Directions its type cannot move in stay 0.
            var blockMoveDatas = new Dictionary<byte, BlockMoveableData>(mBlockDic.Count);
            foreach (KeyValuePair<byte, BlockData> kvp in mBlockDic)
            {
                var block = kvp.Value;
                var blockID = block.BlockID;
                var moveableData = new BlockMoveableData(blockID);
                // The four passes are left, right, up and down, in that order.
                for (int i = 0; i < 4; i++)
                {
                    if (i == 0)
                    {
                        if (BlockData.CanMoveHorizontally(block.mType))
                        {
                            // testDistance grows while every cell of the block can move one more
                            // step, and the block's own cells do not block it. Example: a
                            // horizontal block on columns 2 and 3 of row 1, with columns 0 and 1
                            // empty, gets 2 left steps.
                            byte testDistance = 0;
                            while (true)
                            {
                                bool breakFlag = false;
                                foreach (var cellData in block.Cells)
                                {
                                    // Stopping once a cell would pass column 0 keeps the
                                    // subtraction below from wrapping.
                                    if (cellData.mCol - testDistance <= 0)
                                    {
                                        breakFlag = true;
                                        break;
                                    }

                                    var leftCell = GetCell(cellData.mRow, (byte) (cellData.mCol - testDistance - 1));
                                    if (leftCell.mBlockID != CellData.EmptyCellID && leftCell.mBlockID != blockID)
                                    {
                                        breakFlag = true;
                                        break;
                                    }
                                }

                                if (breakFlag)
                                {
                                    break;
                                }

                                testDistance++;
                            }

                            moveableData.mLeftSteps = testDistance;
                        }
                    }
                    else if (i == 1)
                    {
                        if (BlockData.CanMoveHorizontally(block.mType))
                        {
                            byte testDistance = 0;
                            while (true)
                            {
                                bool breakFlag = false;
                                foreach (var cellData in block.Cells)
                                {
                                    // Stops once any cell would pass the last column, Col - 1.
                                    if (cellData.mCol + testDistance >= Col - 1)
                                    {
                                        breakFlag = true;
                                        break;
                                    }

                                    var rightCell = GetCell(cellData.mRow, (byte) (cellData.mCol + testDistance + 1));
                                    if (rightCell.mBlockID != CellData.EmptyCellID && rightCell.mBlockID != blockID)
                                    {
                                        breakFlag = true;
                                        break;
                                    }
                                }

                                if (breakFlag)
                                {
                                    break;
                                }

                                testDistance++;
                            }

                            moveableData.mRightSteps = testDistance;
                        }
                    }
                    else if (i == 2)
                    {
                        if (BlockData.CanMoveVertically(block.mType))
                        {
                            byte testDistance = 0;
                            while (true)
                            {
                                bool breakFlag = false;
                                foreach (var cellData in block.Cells)
                                {
                                    // Up mirrors left, using rows and stopping at row 0.
                                    if (cellData.mRow - testDistance <= 0)
                                    {
                                        breakFlag = true;
                                        break;
                                    }

                                    var topCell = GetCell((byte) (cellData.mRow - testDistance - 1), cellData.mCol);
                                    if (topCell.mBlockID != CellData.EmptyCellID && topCell.mBlockID != blockID)
                                    {
                                        breakFlag = true;
                                        break;
                                    }
                                }

                                if (breakFlag)
                                {
                                    break;
                                }

                                testDistance++;
                            }

                            moveableData.mUpSteps = testDistance;
                        }
                    }
                    else if (i == 3)
                    {
                        if (BlockData.CanMoveVertically(block.mType))
                        {
                            byte testDistance = 0;
                            while (true)
                            {
                                bool breakFlag = false;
                                foreach (var cellData in block.Cells)
                                {
                                    // Down mirrors right, bounded by the bottom row, Row - 1.
                                    if (cellData.mRow + testDistance >= Row - 1)
                                    {
                                        breakFlag = true;
                                        break;
                                    }

                                    var bottomCell = GetCell((byte) (cellData.mRow + testDistance + 1), cellData.mCol);
                                    if (bottomCell.mBlockID != CellData.EmptyCellID && bottomCell.mBlockID != blockID)
                                    {
                                        breakFlag = true;
                                        break;
                                    }
                                }

                                if (breakFlag)
                                {
                                    break;
                                }

                                testDistance++;
                            }

                            moveableData.mDownSteps = testDistance;
                        }
                    }
                }

                // Keys come from the block dictionary, so each ID is added once.
                blockMoveDatas.Add(moveableData.mBlockID, moveableData);
            }

            return blockMoveDatas;
        }

        
        //打印棋盘数据
        public void Log(bool logMoves=false)
        {
            // Prints the grid of block IDs, each padded to width 3, one board row per line. With
            // logMoves it also lists the recorded moves numbered from 1, which needs mBoardMoves
            // to be set.
            StringBuilder builder = new StringBuilder();
            builder.Append("BoardData:\n");
            foreach (var rowList in mBoardCells)
            {
                foreach (var cellData in rowList)
                {
                    builder.AppendFormat("{0,3} ", cellData.mBlockID);
                }

                builder.Append("\n");
            }

            if (logMoves)
            {
                builder.Append("BoardMoves:"+mBoardMoves.mBlockMoveDataList.Count+"\n");
                int mi = 0;
                foreach (var move in mBoardMoves.mBlockMoveDataList)
                {
                    builder.AppendFormat("{0}) block {1} moves {2} for {3} steps. \n", mi+1,move.mBlockID,move.mMoveDir.ToString(),move.mStep);
                    mi++;
                }

                
            }

            Debug.Log(builder.ToString());

        }
    }
}
