/*
 * Runs a step-by-step move tutorial over a Board. Init takes a board, scales the arrow and frame
 * sprites to its block size and starts from the board's first recorded move. For each move,
 * ShowGuide simulates the move and keeps a snapshot of the expected result. It limits picking to
 * that block and destination, loops an arrow along the move and places a frame of the block's
 * shape at the target. Every "OnBlockPutDown" event compares the live board with that snapshot,
 * and only an exact match advances to the next move. Listening happens only while the component is
 * enabled.
 */
using UnityEngine;

public class MoveGuide : MonoBehaviour {

    /// <summary>
    /// Non-null only between OnEnable and OnDisable; the static Init and IsActive rely on it.
    /// </summary>
    static MoveGuide mInstance = null;
    Board mBoard = null;
    /// <summary>
    /// The board state the current move should produce; null until a guide has been shown.
    /// </summary>
    DataOfBoard.BoardSnapshot mMoveDestBoardDataSnapshot;
    /// <summary>
    /// Index of the next entry of mBlockMoveDataList to show, not of the one shown now.
    /// </summary>
    int mCurMoveIndex = 0;

    public GameObject m_Frame_H2;
    public GameObject m_Frame_H3;
    public GameObject m_Frame_H4;
    public GameObject m_Frame_V2;
    public GameObject m_Frame_V3;
    public GameObject m_Frame_V4;
    public GameObject m_Frame_SQ2;
    public GameObject m_Arrow_Up;
    public GameObject m_Arrow_Down;
    public GameObject m_Arrow_Left;
    public GameObject m_Arrow_Right;

    void OnEnable()
    {
        mInstance = this;
        HideAllUIItems();

        EventMgr.AddEventHandler("OnBlockPutDown",OnBlockPutDown);
    }

    void OnDisable()
    {
        mInstance = null;

        EventMgr.RemoveEventHandler("OnBlockPutDown", OnBlockPutDown);
    }

    public static bool IsActive()
    {
        return mInstance != null;
    }

    void HideAllUIItems()
    {
        m_Frame_H2.SetActive(false);
        m_Frame_H3.SetActive(false);
        m_Frame_H4.SetActive(false);
        m_Frame_V2.SetActive(false);
        m_Frame_V3.SetActive(false);
        m_Frame_V4.SetActive(false);
        m_Frame_SQ2.SetActive(false);
        m_Arrow_Up.SetActive(false);
        m_Arrow_Down.SetActive(false);
        m_Arrow_Left.SetActive(false);
        m_Arrow_Right.SetActive(false);
    }

    /// <summary>
    /// Applies one uniform scale to every frame and arrow, so that they match the size of blocks on
    /// screen.
    /// </summary>
    static void SetUIItemsScale(float scale)
    {
        if (mInstance == null)
            return;

        mInstance.m_Frame_H2.transform.localScale = Vector3.one * scale;
        mInstance.m_Frame_H3.transform.localScale = Vector3.one * scale;
        mInstance.m_Frame_H4.transform.localScale = Vector3.one * scale;
        mInstance.m_Frame_V2.transform.localScale = Vector3.one * scale;
        mInstance.m_Frame_V4.transform.localScale = Vector3.one * scale;
        mInstance.m_Frame_V3.transform.localScale = Vector3.one * scale;
        mInstance.m_Frame_SQ2.transform.localScale = Vector3.one * scale;
        mInstance.m_Arrow_Up.transform.localScale = Vector3.one * scale;
        mInstance.m_Arrow_Down.transform.localScale = Vector3.one * scale;
        mInstance.m_Arrow_Left.transform.localScale = Vector3.one * scale;
        mInstance.m_Arrow_Right.transform.localScale = Vector3.one * scale;
    }

    public static void Init(Board board)
    {
        if (mInstance == null)
            return;

        mInstance.mBoard = board;

        float gridScale = 1f;
        // With blocks present, the red block's x scale is taken as the cell scale. For example, a
        // board scaled 0.5 with blocks scaled 2 gives the guide items scale 1. An empty board uses
        // 1.
        if(board.m_BlockRoot.childCount > 0)
        {
            gridScale = board.GetRedBlock().transform.localScale.x;
        }

        SetUIItemsScale(board.transform.localScale.x * gridScale);

        // Restarts the tutorial from the first recorded move of the newly given board; the guide of
        // the board before is taken down first.
        mInstance.HideGuide();
        mInstance.mMoveDestBoardDataSnapshot = null;
        mInstance.mCurMoveIndex = 0;
        mInstance.ShowNextGuide();
    }

    void ShowNextGuide()
    {
        if (mInstance == null)
            return;
        if (mBoard == null)
            return;
        // After the last recorded move, nothing more is shown and the guide stays hidden.
        if (mInstance.mCurMoveIndex < mBoard.mBoardData.mBoardMoves.mBlockMoveDataList.Count)
        {
            ShowGuide(mBoard.mBoardData.mBoardMoves.mBlockMoveDataList[mInstance.mCurMoveIndex]);
            ++mInstance.mCurMoveIndex;
        }
    }

    void HideGuide()
    {
        if (mInstance == null)
            return;
        mInstance.HideAllUIItems();
        BlockPicker.RemovePickRistriction();
    }

    /// <summary>
    /// Returns early when the block is unknown or the simulated move gives null. No arrow, frame or
    /// pick restriction is set then, and no snapshot is stored, so put-down events cannot advance.
    /// </summary>
    void ShowGuide(DataOfBoard.BoardMoves.BlockMoveData move)
    {
        if (mInstance == null)
            return;
        if (mBoard == null)
            return;
        var block = mBoard.GetBlock(move.mBlockID);
        if (block == null)
            return;

        var simulateBoard = mBoard.mBoardData.SimulateMove(move);
        if (simulateBoard == null)
            return;
        // Taken from the simulated board, not the live one, so OnBlockPutDown can tell when the
        // player has made exactly this move.
        mMoveDestBoardDataSnapshot = simulateBoard.CreateSnapshot();

        // The destination is the block's top-left cell shifted by the step. For example, with the
        // top-left at row 3 and a Down move of 2, destRow is 5 and the arrow travels 2 block units
        // down.
        var leftTopCell = block.mBlockData.GetLeftTopCell();
        byte destRow = leftTopCell.mRow;
        byte destCol = leftTopCell.mCol;

        GameObject arrowObj = null;
        Vector3 deltaVec = Vector3.zero;
        switch (move.mMoveDir)
        {
            case GlobalDefine.EMoveDir.Up:
                // Rows count downward on screen, so an Up move lowers the row while raising world
                // y.
                destRow -= move.mStep;
                arrowObj = m_Arrow_Up;
                deltaVec.y = +move.mStep * Block.mBlockWorldUnitSize;
                break;
            case GlobalDefine.EMoveDir.Down:
                destRow += move.mStep;
                arrowObj = m_Arrow_Down;
                deltaVec.y = -move.mStep * Block.mBlockWorldUnitSize;
                break;
            case GlobalDefine.EMoveDir.Left:
                destCol -= move.mStep;
                arrowObj = m_Arrow_Left;
                deltaVec.x = -move.mStep * Block.mBlockWorldUnitSize;
                break;
            case GlobalDefine.EMoveDir.Right:
                destCol += move.mStep;
                arrowObj = m_Arrow_Right;
                deltaVec.x = +move.mStep * Block.mBlockWorldUnitSize;
                break;
        }

        //let this block only can be put in right place
        BlockPicker.SetPickRestriction(move.mBlockID,destRow,destCol);

        Vector3 startPos = block.transform.position;
        Vector3 endPos = startPos + deltaVec;
        // The arrow starts at the block's world position and keeps its own z, so it is drawn on
        // its own layer.
        arrowObj.SetActive(true);
        Vector3 arrowPos = arrowObj.transform.position;
        arrowPos.x = startPos.x;
        arrowPos.y = startPos.y;
        arrowObj.transform.position = arrowPos;
        // The tween target takes the arrow's z, so the looping motion stays in the arrow's plane.
        endPos.z = arrowPos.z;
        iTween.MoveTo(arrowObj, iTween.Hash("position", endPos, "time", 1.3f, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.easeInOutCirc));
        
        GameObject frameObj = null;
        // The frame has the block's shape and goes where the block's position will be after the
        // move, marking the landing spot.
        switch (block.mBlockData.mType)
        {
            case GlobalDefine.EBlockType.H_2:
                frameObj = m_Frame_H2;
                break;
            case GlobalDefine.EBlockType.H_3:
                frameObj = m_Frame_H3;
                break;
            case GlobalDefine.EBlockType.H_4:
                frameObj = m_Frame_H4;
                break;
            case GlobalDefine.EBlockType.V_2:
                frameObj = m_Frame_V2;
                break;
            case GlobalDefine.EBlockType.V_3:
                frameObj = m_Frame_V3;
                break;
            case GlobalDefine.EBlockType.V_4:
                frameObj = m_Frame_V4;
                break;
            case GlobalDefine.EBlockType.SQ_2:
                frameObj = m_Frame_SQ2;
                break;
        }

        frameObj.SetActive(true);
        Vector3 framePos = frameObj.transform.position;
        framePos.x = endPos.x;
        framePos.y = endPos.y;
        frameObj.transform.position = framePos;
    }

    /// <summary>
    /// Only a board identical to the expected snapshot moves the tutorial on. Any other put-down
    /// leaves the current arrow, frame and restriction in place.
    /// </summary>
    void OnBlockPutDown(object param)
    {
        if (mMoveDestBoardDataSnapshot != null)
        {
            if (mMoveDestBoardDataSnapshot.IsEqual(mBoard.mBoardData.CreateSnapshot()))
            {
                HideGuide();
                BlockPicker.RemovePickRistriction();

                ShowNextGuide();
            }
        }

    }
}
