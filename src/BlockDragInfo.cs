/*
 * Holds the state of one block drag. StartDragFromBoard hides the board block, clones it as the
 * held block and keeps its left-top cell and a movement rectangle; StartDragOfNewCreated builds a
 * held block from a prefab and template data, sized to one world cell. The owner calls Update each
 * frame so the block follows the pointer. It then ends the drag with PutBack or PutDownToBoard,
 * which run the callback, show the hidden block again and destroy the held one.
 */
using UnityEngine;

public class BlockDragInfo
{
    public bool mIsFromBoard = true;
    /// <summary>
    /// Shared by all drags: the world z given to the held block each frame.
    /// </summary>
    public static float mHoldBlockZ;
    /// <summary>
    /// Update subtracts this from the pointer's world position, so the block keeps the grab point
    /// under the pointer.
    /// </summary>
    public Vector3 mMouseToCenterPosDelta = Vector3.zero;
    public Block mFromBlock;
    public byte mFromRow;
    public byte mFromCol;
    public Block mHoldBlock;

    Rect mHoldBlockMoveRestrictRect = Rect.zero;
    /// <summary>
    /// The axis lock in Update measures movement from this start point.
    /// </summary>
    Vector3 mHoldBlockInitPosition = Vector3.zero;

    public static BlockDragInfo StartDragFromBoard(Block fromObj, Vector3 mouseToCenterPosDelta, Rect moveRestrictRect)
    {
        BlockDragInfo info = new BlockDragInfo();
        info.mMouseToCenterPosDelta = mouseToCenterPosDelta;
        info.mHoldBlockMoveRestrictRect = moveRestrictRect;
        //fromObje is an block in board:
        info.mHoldBlockInitPosition = fromObj.transform.position;
        info._StartDragFromBoard(fromObj);
        return info;
    }

    void _StartDragFromBoard(Block fromObj)
    {
        mFromBlock = fromObj;
        DataOfBoard.CellData leftTopCell = mFromBlock.mBlockData.GetLeftTopCell();
        mFromRow = leftTopCell.mRow;
        mFromCol = leftTopCell.mCol;
        mIsFromBoard = true;

        mHoldBlock = mFromBlock.Clone();

        // The block is detached from the board's parent, so it moves in world space.
        mHoldBlock.transform.parent = null;
        mHoldBlock.gameObject.layer = LayerMask.NameToLayer("Default");
        mFromBlock.gameObject.SetActive(false);
    }

    public static BlockDragInfo StartDragOfNewCreated(GlobalDefine.EBlockType type, bool isRed)
    {
        BlockDragInfo info = new BlockDragInfo();
        info._StartDragOfNewCreated(type, isRed);
        return info;
    }

    void _StartDragOfNewCreated(GlobalDefine.EBlockType type, bool isRed)
    {
        mFromBlock = null;
        var newBlockObj = GameObject.Instantiate(Block.GetBlockPrefab(type));
        newBlockObj.name = "HoldingBlock_NewCreated";
        mHoldBlock = newBlockObj.GetComponent<Block>();
        mHoldBlock.LoadBlockData(DataOfBoard.BlockTemplate.GetTemplateBlock(type, isRed));
        mHoldBlock.transform.parent = null;

        SpriteRenderer sprRend = mHoldBlock.GetComponent<SpriteRenderer>();
        // For the bar types, the shorter side of the sprite bounds is one cell. SQ_2 is two cells
        // on each side, so it is halved. The result replaces the instantiated scale: for example,
        // bounds of 2×1 at world unit 0.5 give a scale of 0.5.
        float spriteSize = Mathf.Min(sprRend.bounds.size.x, sprRend.bounds.size.y);
        if(type == GlobalDefine.EBlockType.SQ_2)
        {
            spriteSize /= 2;
        }
        mHoldBlock.transform.localScale = Vector3.one * Block.mBlockWorldUnitSize / spriteSize;

        mHoldBlock.gameObject.layer = LayerMask.NameToLayer("Default");
    }

    public void PutBack(System.Action putBackAction)
    {
        if (putBackAction != null)
        {
            putBackAction();
        }
        if (mFromBlock != null)
        {
            mFromBlock.gameObject.SetActive(true);
        }
        Object.Destroy(mHoldBlock.gameObject);
        mHoldBlock = null;
    }

    public void PutDownToBoard(System.Action putDownAction)
    {
        if (putDownAction != null)
        {
            putDownAction();
        }
        if (mFromBlock != null)
        {
            mFromBlock.gameObject.SetActive(true);
        }
        Object.Destroy(mHoldBlock.gameObject);
        mHoldBlock = null;
    }

    public bool IsDraging
    {
        get
        {
            return mHoldBlock != null;
        }
    }
    public void Update()
    {
        if (mHoldBlock != null)
        {
            if (GlobalData.sIsEditorMode)
            {
                Vector3 position = Camera.main.ScreenToWorldPoint(H.PointerPosition);
                position.z = mHoldBlockZ;
                position -= mMouseToCenterPosDelta;
                mHoldBlock.transform.position = position;
                return;
            }

            // Outside editor mode the position is clamped into the rectangle, which only
            // StartDragFromBoard sets.
            Vector3 holdObjPosition = Camera.main.ScreenToWorldPoint(H.PointerPosition);
            holdObjPosition.z = mHoldBlockZ;
            holdObjPosition -= mMouseToCenterPosDelta;
            //restrict move
            holdObjPosition.x = Mathf.Max(holdObjPosition.x, mHoldBlockMoveRestrictRect.xMin);
            holdObjPosition.x = Mathf.Min(holdObjPosition.x, mHoldBlockMoveRestrictRect.xMax);
            holdObjPosition.y = Mathf.Max(holdObjPosition.y, mHoldBlockMoveRestrictRect.yMin);
            holdObjPosition.y = Mathf.Min(holdObjPosition.y, mHoldBlockMoveRestrictRect.yMax);

            mHoldBlock.transform.position = holdObjPosition;

            // Axis lock: once the block is more than 0.1 from its start, the rectangle collapses
            // to the start y (mostly horizontal move) or the start x. Collapsing makes one side
            // zero, so this check fails afterwards and the axis is chosen once. For example, a
            // move of (0.3, 0.05) locks to horizontal.
            if (mHoldBlockMoveRestrictRect.size.x > 0 && mHoldBlockMoveRestrictRect.size.y > 0)
            {
                Vector3 delta = (holdObjPosition - mHoldBlockInitPosition);
                if (delta.magnitude > 0.1f)
                {
                    if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                    {
                        mHoldBlockMoveRestrictRect.yMin = mHoldBlockInitPosition.y;
                        mHoldBlockMoveRestrictRect.yMax = mHoldBlockInitPosition.y;
                    }
                    else
                    {
                        mHoldBlockMoveRestrictRect.xMin = mHoldBlockInitPosition.x;
                        mHoldBlockMoveRestrictRect.xMax = mHoldBlockInitPosition.x;
                    }
                }
            }
        }
    }

    public Vector3 HoldingBlockLeftTopCellPosInScreenSpace()
    {
        return Camera.main.WorldToScreenPoint(HoldingBlockLeftTopCellPos());
    }
    /// <summary>
    /// Adds the per-type offset from the block's center to its left-top cell, in world units, to
    /// the held block's position.
    /// </summary>
    public Vector3 HoldingBlockLeftTopCellPos()
    {
        return mHoldBlock.transform.position + mHoldBlock.GetLeftTopCellWorldPositionDelta();
    }
}
