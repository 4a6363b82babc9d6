/*
 * Turns pointer input into block selection and drag-and-drop on one Board, through a single scene
 * object that Init creates. Each Update moves through three states. A press that hits a block arms
 * a possible drag and records the press position. Moving more than 5 in screen coordinates from
 * that point starts a BlockDragInfo. On release the picker either toggles the pressed block's
 * selection, when no drag began, or drops the held block onto the board, calling PutBack whenever
 * placement fails. SetBoard must supply the board before Update does anything. An optional
 * restriction limits picking to one block ID and steers its drop to one cell.
 */
using UnityEngine;

/// <summary>
/// Receives the drag that just ended and the board cell where the held block was placed; Update
/// calls it only after a placement succeeds.
/// </summary>
public delegate void BlockPickerEventHandler(BlockDragInfo dragInfo, byte atRow, byte atCol);

public class BlockPicker : MonoBehaviour {

    /// <summary>
    /// Set only by Init and cleared in OnDestroy; every static accessor reaches the component
    /// through it.
    /// </summary>
    static BlockPicker mInstance;

    /// <summary>
    /// When false, Update returns at once, so no press, release or drop is handled and a held block
    /// is no longer moved by mBlockDragInfo.Update.
    /// </summary>
    bool mEnabled = true;
    Board mBoard;

    /// <summary>
    /// True from a press that hit an allowed block until the next pointer release, and it is what
    /// allows a drag to start.
    /// </summary>
    bool mIsMouseDown = false;
    /// <summary>
    /// Both the selection toggle and the drag start raycast from this point, so the block picked is
    /// the one under the press, not the one under the current pointer.
    /// </summary>
    Vector3 mMouseDownPos = Vector3.zero;

    /// <summary>
    /// Non-null exactly while a block is being held; every drop path sets it back to null.
    /// </summary>
    BlockDragInfo mBlockDragInfo = null;

    BlockPickerEventHandler mPutdownBlockHandler = null;

    /// <summary>
    /// 拖动方块放手的时候,通知外界方块放下的地方的行列号
    /// </summary>
    /// <param name="onPutdownBlockHandler"></param>
    public static void Init(BlockPickerEventHandler onPutdownBlockHandler)
    {
        // Only the first call creates the object and stores the handler; later calls leave the
        // earlier handler in place, until OnDestroy clears mInstance.
        if (mInstance == null)
        {
            GameObject blockPickerObj = new GameObject("BlockPicker");

            mInstance = blockPickerObj.AddComponent<BlockPicker>();

            mInstance.mPutdownBlockHandler = onPutdownBlockHandler;
        }
    }

    private void Start()
    {

    }

    /// <summary>
    /// An ID of 0 turns the restriction off; the row and column are only read while the ID is
    /// nonzero.
    /// </summary>
    byte mPickOnlyOneBlockID = 0;
    byte mPutOnlyAtRow = 0;
    byte mPutOnlyAtCol = 0;

    /// <summary>
    /// 检测到拖动方块时候，只允许拖动特定的方块
    /// </summary>
    /// <param name="blockID"></param>
    /// <param name="putRow"></param>
    /// <param name="putCol"></param>
    public static void SetPickRestriction(byte blockID,byte putRow,byte putCol)
    {
        // Uses mInstance without a null check, so Init must have created it first; the same holds
        // for RemovePickRistriction.
        mInstance.mPickOnlyOneBlockID = blockID;
        mInstance.mPutOnlyAtRow = putRow;
        mInstance.mPutOnlyAtCol = putCol;
    }

    /// <summary>
    /// 不限制方块拖动
    /// </summary>
    public static void RemovePickRistriction()
    {
        mInstance.mPickOnlyOneBlockID = 0;
        mInstance.mPutOnlyAtRow = 0;
        mInstance.mPutOnlyAtCol = 0;
    }

    public static bool Enabled
    {
        // Reads as false before Init, and setting it before Init has no effect.
        get { return mInstance != null? mInstance.mEnabled : false; }
        set { if (mInstance != null) mInstance.mEnabled = value; }
    }
    public static BlockDragInfo CurDragInfo
    {
        // The setter installs a drag that this picker did not start; such a drag, with mFromBlock
        // null, is later dropped through TryAddBlock instead of TryPutBlockTo.
        get { if (mInstance != null) return mInstance.mBlockDragInfo;
            return null;
        }
        set { if (mInstance != null) mInstance.mBlockDragInfo = value; }
    }

    public static void SetBoard(Board board)
    {
        if (mInstance != null)
        {
            mInstance.mBoard = board;
        }
    }

    private void Update()
    {
        // Both guards also skip the drag update at the end, so a held block freezes while either
        // holds.
        if (!mEnabled)
            return;

        if (mBoard == null)
            return;

        //mouse down now
        if(!mIsMouseDown && H.IsPointerDown() && !H.IsPointerOverUIObject())
        {
            // A press that lands on UI or misses every block leaves mIsMouseDown false, so the
            // release that follows neither selects nor drops anything.
            Block rayCastBlock = GetRayCastBlock(H.PointerPosition);
            if (rayCastBlock != null)
            {
                // Under a restriction, a press on any other block is ignored, so that block can be
                // neither selected nor dragged.
                if (mPickOnlyOneBlockID != 0 &&
                    mPickOnlyOneBlockID != rayCastBlock.mBlockData.BlockID)
                {
                    return;
                }

                mIsMouseDown = true;
                mMouseDownPos = H.PointerPosition;
            }

        }else if(H.IsPointerUp())
        {
            //mouse up now
            if (mIsMouseDown)
            {
                // Cleared first, so the selection toggle below runs at most once per press.
                mIsMouseDown = false;

                //触发一次方块的selected
                if (mBlockDragInfo == null)
                {
                    // No drag began, so the gesture counts as a tap: the block under the press
                    // point flips its mSelected flag.
                    Block rayCastBlock = GetRayCastBlock(mMouseDownPos);
                    if (rayCastBlock != null)
                    {
                        rayCastBlock.mSelected = !rayCastBlock.mSelected;
                    }
                }
            }
            //drop block
            if (mBlockDragInfo != null)
            {
                byte atRow = 0;
                byte atCol = 0;

                // The target cell comes from the held block's top-left cell in screen space, not
                // from the pointer, so a block grabbed by its tail still lands where its top-left
                // cell sits.
                Vector3 leftTopCellPos = mBlockDragInfo.HoldingBlockLeftTopCellPosInScreenSpace();
                if (mBoard.IsScreenPositionOnBoard(leftTopCellPos, out atRow, out atCol))
                {
                    if (mBlockDragInfo.mFromBlock != null)
                    {
                        if (mPickOnlyOneBlockID != 0)
                        {
                            // A restricted drag dropped exactly on the target cell skips this
                            // block and is placed by the general path below.
                            if (atRow != mPutOnlyAtRow || atCol != mPutOnlyAtCol)
                            {
                                bool _legalMove = false;
                                // Because && binds tighter than ||, the move is accepted if, on
                                // either axis, the drop lies on the same side of the start as the
                                // target and the target differs from the start on that axis.
                                // Example: from row 2 with target row 5, a drop on row 4 gives
                                // (4-2)*(5-2)=6>0, so it is accepted; a drop on row 1 gives -3 and
                                // is refused. The byte operands are promoted to int, so negative
                                // differences are kept.
                                if ((atRow - mBlockDragInfo.mFromRow) * (mPutOnlyAtRow- mBlockDragInfo.mFromRow) >0 && 
                                    mPutOnlyAtRow - mBlockDragInfo.mFromRow !=0||
                                    (atCol - mBlockDragInfo.mFromCol) * (mPutOnlyAtCol - mBlockDragInfo.mFromCol) > 0 && 
                                    mPutOnlyAtCol - mBlockDragInfo.mFromCol != 0)
                                {
                                    _legalMove = true;
                                }
                                // An accepted move is placed at the target cell, not at the drop
                                // cell, and the handler is given the target coordinates.
                                if (_legalMove && mBoard.TryPutBlockTo(mBlockDragInfo.mHoldBlock.mBlockData.BlockID, mPutOnlyAtRow, mPutOnlyAtCol))
                                {
                                    mBlockDragInfo.PutDownToBoard(null);
                                    if (mPutdownBlockHandler != null)
                                    {
                                        mPutdownBlockHandler(mBlockDragInfo, mPutOnlyAtRow, mPutOnlyAtCol);
                                    }
                                    SoundMgr.PlaySoundEffect("BlockDown");
                                }else
                                {
                                    mBlockDragInfo.PutBack(null);
                                    SoundMgr.PlaySoundEffect("BlockPutFailed");
                                }
                                // Ends the drag and returns early, so the general placement below
                                // never runs for a restricted drag that missed its target cell.
                                mBlockDragInfo = null;
                                return;
                            }
                        }
                        //put block to another position of the board
                        if (mBoard.TryPutBlockTo(mBlockDragInfo.mHoldBlock.mBlockData.BlockID, atRow, atCol))
                        {
                            // Reached by unrestricted drags and by restricted drags dropped on the
                            // target cell; TryPutBlockTo moves the block already on this board to
                            // the drop cell.
                            mBlockDragInfo.PutDownToBoard(null);
                            if (mPutdownBlockHandler != null)
                            {
                                mPutdownBlockHandler(mBlockDragInfo, atRow, atCol);
                            }
                            SoundMgr.PlaySoundEffect("BlockDown");
                        }
                        else
                        {
                            //if put failed put the block back to its original position
                            mBlockDragInfo.PutBack(null);
                            SoundMgr.PlaySoundEffect("BlockPutFailed");
                        }
                        mBlockDragInfo = null;
                    }else
                    {
                        //put a block from other board  to this board
                        if(mBoard.TryAddBlock(mBlockDragInfo.mHoldBlock.mBlockData.mType, atRow, atCol, mBlockDragInfo.mHoldBlock.mBlockData.IsRed) != null)
                        {
                            // TryAddBlock has created a new block of the held block's type and red
                            // flag at the drop cell, and the held object is then put down.
                            mBlockDragInfo.PutDownToBoard(null);
                            if (mPutdownBlockHandler != null)
                            {
                                mPutdownBlockHandler(mBlockDragInfo, atRow, atCol);
                            }
                            mBlockDragInfo = null;
                        }
                        else
                        {
                            //if adding failed, the new block is put back as a moved one is
                            mBlockDragInfo.PutBack(null);
                            SoundMgr.PlaySoundEffect("BlockPutFailed");
                            mBlockDragInfo = null;
                        }
                    }

                }
                else
                {
                    //if block is out of board, put back original postion
                    mBlockDragInfo.PutBack(null);
                    // A drop off the board returns the block with PutBack, and no sound is played
                    // on this path.
                    mBlockDragInfo = null;
                }
            }

            
        }
        else if (mIsMouseDown && mBlockDragInfo == null)      //mouse is still down
        {
            //drag a block
            if ((H.PointerPosition - mMouseDownPos).magnitude > 5)
            {
                // A drag starts only once the pointer has moved more than 5 from the press point,
                // so small jitter during a tap still counts as a selection.
                Block rayCastBlock = GetRayCastBlock(mMouseDownPos);
                if(rayCastBlock != null)
                {
                    // Stores the x/y gap between the pointer's world position and the block's
                    // origin; z is zeroed so only the planar offset is passed on.
                    Vector3 offset = Camera.main.ScreenToWorldPoint(H.PointerPosition) - rayCastBlock.transform.position;
                    offset.z = 0;
                    // The board returns the rectangle the block may slide through, which
                    // StartDragFromBoard receives along with the block and the offset.
                    mBlockDragInfo = BlockDragInfo.StartDragFromBoard(rayCastBlock, offset,mBoard.GetBlockMoveRistrictAreaInWordSpace(rayCastBlock.mBlockData.BlockID));
                }
            }
        }

        //update drag block position
        if(mBlockDragInfo != null)
        {
            // Runs every frame while a block is held, including the frame the drag began; after a
            // drop the field is null, so nothing is updated.
            mBlockDragInfo.Update();
        }
    }

    /// <summary>
    /// Casts a ray up to 1000 units against the "Block" layer and returns the Block component of
    /// the object in the first array entry, or null when nothing is hit.
    /// </summary>
    public static Block GetRayCastBlock(Vector3 mousePosition)
    {
        int blockLayer = LayerMask.GetMask("Block");
        RaycastHit[] hitInfos = Physics.RaycastAll(Camera.main.ScreenPointToRay(mousePosition), 1000,blockLayer);
        if (hitInfos.Length > 0)
        {
            return hitInfos[0].collider.gameObject.GetComponent<Block>();
        }

        return null;
    }

    private void OnDestroy()
    {
        // Clearing the static reference lets a later Init create a fresh picker.
        mInstance = null;
    }
}
