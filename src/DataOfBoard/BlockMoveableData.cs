/*
 * Stores how many cells one block can slide left, right, up and down.
 * BoardData.GetAllBlockMoveData fills these counts.
 */
using UnityEngine;

namespace DataOfBoard
{
    //方块可移动距离
    public class BlockMoveableData
    {
        public byte mBlockID;
        public byte mLeftSteps;
        public byte mRightSteps;
        public byte mUpSteps;
        public byte mDownSteps;

        public BlockMoveableData(byte blockID)
        {
            mBlockID = blockID;
        }

        public bool IsMoveable
        {
            get
            {
                // True when at least one direction allows one or more steps.
                return mLeftSteps + mRightSteps + mUpSteps + mDownSteps > 0;
            }
        }

        public void Log()
        {
            Debug.Log("MoveableData:BlockID=" + mBlockID +" | L"+mLeftSteps+" | R"+mRightSteps+" | U"+mUpSteps+" | D"+mDownSteps);
        }
    }
}
