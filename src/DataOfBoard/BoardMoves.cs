/*
 * Records a solution as an ordered list of block moves, each a block ID, a direction and a step
 * count. The list is read and written in a binary form that BoardData embeds after its cells.
 * CreateFromSnapshotList builds the list by comparing each pair of consecutive board snapshots and
 * recording the block that moved between them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using static GlobalDefine;

namespace DataOfBoard
{
    //棋盘移动记录的数据
    public class BoardMoves : IO.ISerializable
    {
        public List<BlockMoveData> mBlockMoveDataList = new List<BlockMoveData>();

        /// <summary>
        /// One move takes three bytes on the stream: block ID, direction as a byte, then step
        /// count.
        /// </summary>
        public class BlockMoveData : IO.ISerializable
        {
            public byte mBlockID;
            public EMoveDir mMoveDir = EMoveDir.None;
            public byte mStep;
            public void WriteToStream(BinaryWriter bw)
            {
                bw.Write(mBlockID);
                bw.Write((byte)mMoveDir);
                bw.Write(mStep);

            }

            public void ReadFromStream(BinaryReader br)
            {
                mBlockID = br.ReadByte();
                mMoveDir = (EMoveDir) br.ReadByte();
                mStep = br.ReadByte();
            }

            public void Log()
            {
                Debug.Log("MoveData:block "+mBlockID+" moves "+mMoveDir.ToString()+" for "+mStep+ " steps");
            }
        }
        
        public void WriteToStream(BinaryWriter bw)
        {
            // The count goes out as a 32-bit int ahead of the entries, and ReadFromStream reads it
            // back the same way.
            bw.Write(mBlockMoveDataList.Count);
            foreach (var moveData in mBlockMoveDataList)
            {
                moveData.WriteToStream(bw);
            }
        }

        public void ReadFromStream(BinaryReader br)
        {
            var listCount = br.ReadInt32();
            // Earlier entries are cleared, so reading replaces the list rather than appending to
            // it.
            mBlockMoveDataList.Clear();
            for (int i = 0; i < listCount; i++)
            {
                BlockMoveData moveData = new BlockMoveData();
                moveData.ReadFromStream(br);
                mBlockMoveDataList.Add(moveData);
            }
        }


        //比较两个boardSnapshot，确定方块移动情况
        public static BoardMoves CreateFromSnapshotList(List<BoardSnapshot> snapshotList)
        {
            BoardMoves ret = new BoardMoves();
            // Each consecutive pair yields at most one move, so n snapshots give at most n - 1
            // moves.
            for (int index = 0; index < snapshotList.Count - 1; index++)
            {
                var currentData = BoardData.CreateFromSnapshot(snapshotList[index]);
                var nextData = BoardData.CreateFromSnapshot(snapshotList[index + 1]);

                foreach (var kvp in currentData.mBlockDic)
                {
                    var currentBlock = kvp.Value;
                    // Every block ID in the earlier board must also exist in the later one, or the
                    // dictionary lookup throws.
                    var nextBlock = nextData.mBlockDic[currentBlock.BlockID];
                    // Only the block's first listed cell is compared, and a column change wins
                    // over a row change. Example: column 1 to 3 gives Right with 2 steps; row 4 to
                    // 2 gives Up with 2 steps.
                    if (currentBlock.Cells[0].mCol != nextBlock.Cells[0].mCol)
                    {
                        BlockMoveData moveData = new BlockMoveData();
                        moveData.mBlockID = currentBlock.BlockID;
                        int colDiff = nextBlock.Cells[0].mCol - currentBlock.Cells[0].mCol;
                        if (colDiff > 0)
                        {
                            moveData.mMoveDir = EMoveDir.Right;
                        }
                        else
                        {
                            moveData.mMoveDir = EMoveDir.Left;
                        }

                        moveData.mStep = (byte) Mathf.Abs(colDiff);
                        ret.mBlockMoveDataList.Add(moveData);
                        // Only the first moved block found in dictionary order is recorded for
                        // this pair.
                        break;
                    }
                    else if (currentBlock.Cells[0].mRow != nextBlock.Cells[0].mRow)
                    {
                        BlockMoveData moveData = new BlockMoveData();
                        moveData.mBlockID = currentBlock.BlockID;
                        int rowDiff = nextBlock.Cells[0].mRow - currentBlock.Cells[0].mRow;
                        if (rowDiff > 0)
                        {
                            moveData.mMoveDir = EMoveDir.Down;
                        }
                        else
                        {
                            moveData.mMoveDir = EMoveDir.Up;
                        }
                        moveData.mStep = (byte) Mathf.Abs(rowDiff);
                        ret.mBlockMoveDataList.Add(moveData);
                        break;

                    }
                }
                
            }

            return ret;
        }


    }

}
