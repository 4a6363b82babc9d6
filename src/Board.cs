/*
 * Builds and maintains the scene view of a BoardData. It sizes four border colliders and a block
 * root for a row and column count, instantiates one Block per BlockData, and keeps mBlockDic in
 * step with the data when blocks are added, moved or deleted. It also converts screen positions to
 * cells and computes, per block, the world-space range it may be dragged through. Order matters:
 * CreateBoard sets the board's scale, and LoadBoardData then runs InitBoarders, whose world unit
 * size reads that scale, before any block is created and scaled. OnBlockPutDown, hooked to an
 * event while the board is enabled, switches the exit light according to the data.
 */
using UnityEngine;
using DataOfBoard;
using DataOfCategory;
using System.Collections.Generic;

/// <summary>
/// Board只是对boardData以及其中的Blocks简单组装
/// </summary>
public class Board : MonoBehaviour
{
    /// <summary>
    /// 四周的boarder是prefab上设置的，这此对象设计为boardRoot和blockRoot的兄弟节点
    /// </summary>
    public GameObject m_Boarder_Up;
    public GameObject m_Boarder_Down;
    public GameObject m_Boarder_Left;
    public GameObject m_Boarder_Right;

    /// <summary>
    /// Created by InitBoarders at the inner bottom-left and top-right corners of the border frame;
    /// IsScreenPositionOnBoard reads their world positions, so it needs a board that has been
    /// loaded.
    /// </summary>
    [HideInInspector]
    public GameObject mBoardRect_Min;
    [HideInInspector]
    public GameObject mBoardRect_Max;

    /// <summary>
    /// Hidden in Start, then shown or hidden by OnBlockPutDown and SetExitLightVisible.
    /// </summary>
    public GameObject m_ExitLight;

    /// <summary>
    /// Board会在Start的时候计算一个值存到BlockDragInfo中
    /// 用于在拖动方块时调整方块的高度，以免被Boarder遮住
    /// 
    /// 需要在编辑器中关联Board上的BlockRoot
    /// </summary>
    public Transform m_BlockRoot;

    /// <summary>
    /// 方块是挂在board上的，添加方块的时候也需要通过board的接口添加
    /// </summary>
    Dictionary<byte, Block> mBlockDic = new Dictionary<byte, Block>();

    /// <summary>
    /// Assigned by LoadBoardData; most members dereference it and so need a loaded board.
    /// </summary>
    [HideInInspector]
    public BoardData  mBoardData;

    /// <summary>
    /// Writes a static shared by all drags, so with several boards the last one to start sets the
    /// hold depth, 0.1 less than the block root's z.
    /// </summary>
    void Start()
    {
        //计算blockRoot的高度，给block用来设置拖动时候的高度，以免被Boarder遮住
        BlockDragInfo.mHoldBlockZ = m_BlockRoot.transform.position.z - 0.1f;

        m_ExitLight.SetActive(false);
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled board stops reacting to put-down
        // events.
        EventMgr.AddEventHandler("OnBlockPutDown", OnBlockPutDown);
    }

    private void OnDisable()
    {
        EventMgr.RemoveEventHandler("OnBlockPutDown", OnBlockPutDown);
    }

    /// <summary>
    /// Set the size of boarders in world space only
    /// Boarder应该尽量放大，占满屏幕但是不出界，车库出口离屏幕的边缘角度上距离在1度
    /// </summary>
    /// <param name="row"></param>
    /// <param name="col"></param>
    void InitBoarders(byte row, byte col)
    {
        // Reloading replaces the corner markers instead of piling up extra children.
        if(mBoardRect_Min != null)
        {
            GameObject.Destroy(mBoardRect_Min);
        }
        if(mBoardRect_Max !=  null)
        {
            GameObject.Destroy(mBoardRect_Max);
        }
        mBoardRect_Min = new GameObject("BoardRect_Min");
        mBoardRect_Min.transform.parent = this.transform;
        mBoardRect_Max = new GameObject("BoardRect_Max");
        mBoardRect_Max.transform.parent = this.transform;

        Vector3 boardRect_MinLocalPos = Vector3.zero;
        Vector3 boardRect_MaxLocalPos = Vector3.one;

        //boarders的碰撞体编辑的时候默认都是：与自身transform绑定的，所以不用去改变boarder的transform
        BoxCollider leftBoartderCollider = m_Boarder_Left.GetComponent<BoxCollider>();
        BoxCollider rightBoartderCollider = m_Boarder_Right.GetComponent<BoxCollider>();
        BoxCollider upBoartderCollider = m_Boarder_Up.GetComponent<BoxCollider>();
        BoxCollider downBoartderCollider = m_Boarder_Down.GetComponent<BoxCollider>();

        // Inner span between the borders' facing collider edges. Example: a right collider centred
        // at x=3.5 with width 1 and a left one at -3.5 with width 1 give 3 - (-3) = 6.
        float boardLocalWidth = (rightBoartderCollider.transform.localPosition + rightBoartderCollider.center).x -
                                rightBoartderCollider.size.x / 2 - 
                                ((leftBoartderCollider.transform.localPosition + leftBoartderCollider.center).x + leftBoartderCollider.size.x / 2);
        float boardLocalHeight = (upBoartderCollider.transform.localPosition + upBoartderCollider.center).y -
                                 upBoartderCollider.size.y / 2 -
                                 ((downBoartderCollider.transform.localPosition + downBoartderCollider.center).y + downBoartderCollider.size.y / 2);

        //在local space中计算block的尺寸
        Block.mBlockLocalUnitSize = Mathf.Max(boardLocalWidth, boardLocalHeight) / Mathf.Min(row, col);

        // The unit size divides the larger inner span by the smaller of rows and columns; with a 6
        // by 6 span on a 6 by 6 board the unit is 1, and at a lossy scale of 0.95 the world unit
        // is 0.95.
        Block.mBlockWorldUnitSize = Block.mBlockLocalUnitSize * transform.lossyScale.y;

        //负责调整boarder位置的代码逻辑相当物理
        boardLocalWidth = Block.mBlockLocalUnitSize * col;
        // The spans are rebuilt from the unit size, so the frame is resized to exactly col by row
        // cells.
        boardLocalHeight = Block.mBlockLocalUnitSize * row;

        Vector3 newPos = leftBoartderCollider.transform.localPosition;
        // Puts the left border's transform half its collider width outside the left edge at
        // -width/2; the three moves below mirror this for the other sides.
        newPos.x = -boardLocalWidth / 2 - leftBoartderCollider.size.x / 2;
        leftBoartderCollider.transform.localPosition = newPos;

        newPos = rightBoartderCollider.transform.localPosition;
        newPos.x = boardLocalWidth / 2 + rightBoartderCollider.size.x / 2;
        rightBoartderCollider.transform.localPosition = newPos;

        Vector3 newPos2 = downBoartderCollider.transform.localPosition;
        newPos2.y = -boardLocalHeight / 2 - downBoartderCollider.size.y / 2;
        downBoartderCollider.transform.localPosition = newPos2;

        newPos2 = upBoartderCollider.transform.localPosition;
        newPos2.y = boardLocalHeight / 2 + upBoartderCollider.size.y / 2;
        upBoartderCollider.transform.localPosition = newPos2;

        Vector3 newBlockRootPos = m_BlockRoot.localPosition;
        // The block root sits at the top-left corner of the cell area and slightly in front of it
        // on z.
        newBlockRootPos.x = -boardLocalWidth / 2;
        newBlockRootPos.y = boardLocalHeight / 2;
        newBlockRootPos.z = -0.01f;//block 都向前提一点
        m_BlockRoot.localPosition = newBlockRootPos;

        /////////////计算出世界空间中boarder范围
        boardRect_MinLocalPos.x = (leftBoartderCollider.transform.localPosition + leftBoartderCollider.center).x + leftBoartderCollider.size.x / 2;
        boardRect_MinLocalPos.y = (downBoartderCollider.transform.localPosition + downBoartderCollider.center).y + downBoartderCollider.size.y / 2;

        boardRect_MaxLocalPos.x = (rightBoartderCollider.transform.localPosition + rightBoartderCollider.center).x - rightBoartderCollider.size.x / 2;
        boardRect_MaxLocalPos.y = (upBoartderCollider.transform.localPosition + upBoartderCollider.center).y - upBoartderCollider.size.y / 2;
        //////////////update board boarder
        mBoardRect_Min.transform.localPosition = boardRect_MinLocalPos;
        mBoardRect_Max.transform.localPosition = boardRect_MaxLocalPos;
    }

    /// <summary>
    /// load a board with empty cells and some formatted blocks
    /// </summary>
    /// <param name="data"></param>
    public void LoadBoardData(BoardData data, bool showWithAnimation = false)
    {
        mBoardData = data;

        // The old block views are destroyed before the new data is built, so ids from the previous
        // board cannot collide in mBlockDic.
        foreach(var item in mBlockDic)
        {
            Destroy(item.Value.gameObject);
        }
        mBlockDic.Clear();

        // Must come before block creation, because CreateBlockItem scales blocks with the unit
        // size set here.
        InitBoarders(mBoardData.Row, mBoardData.Col);

        foreach (var item in mBoardData.mBlockDic)
        {
            Block block = CreateBlockItem(item.Value);

            mBlockDic.Add(item.Value.BlockID, block);

            if (showWithAnimation)
            {
                // Each block gets its own random delay between 0.2 and 0.4, so blocks appear
                // staggered instead of all at once.
                block.DelayShow(Random.Range(0.2f, 0.4f));
            }
        }
    }

    public Block TryAddBlock(GlobalDefine.EBlockType type, byte atRow,byte atCol,bool isRed = false)
    {
        // The data layer does the placement; on success the new block's ID is found through the
        // cell at atRow, atCol, which it now covers.
        if (mBoardData.TryAddBlockFromTemplate(BlockTemplate.GetTemplateBlock(type), atRow, atCol, isRed))
        {
            byte blockID = mBoardData.GetBlockIDContainsCell(atRow, atCol);

            // The Dictionary indexer throws if the ID is absent, so this relies on the cell lookup
            // naming a block that is in the data.
            BlockData blockData = mBoardData.mBlockDic[blockID];

            Block block = null;

            if (blockData != null)
            {
                block = CreateBlockItem(blockData);
                mBlockDic.Add(blockData.BlockID, block);
            }

            return block;
        }

        return null;
    }

    private Block CreateBlockItem(BlockData blockData)
    {
        // A type without a prefab logs an error and returns null.
        GameObject blockPrefab = Block.GetBlockPrefab(blockData.mType);

        if (blockPrefab == null)
        {
            Debug.LogError("Board.CreateBlockItem: prefab not found! ");
            return null;
        }

        GameObject blockGO = Instantiate(blockPrefab);
        blockGO.name = "Block_" + blockData.BlockID;
        Block block = blockGO.GetComponent<Block>();
        block.LoadBlockData(blockData);
        blockGO.transform.parent = m_BlockRoot.transform;
        blockGO.transform.localScale = Vector3.one;

        //缩放方块，适应当前关卡
        SpriteRenderer sr = blockGO.GetComponent<SpriteRenderer>();
        // The sprite's smaller side is measured at local scale one after parenting. SQ_2 halves
        // it, so that block spans two units instead of one.
        float spriteSize = Mathf.Min(sr.bounds.size.x, sr.bounds.size.y);
        if(blockData.mType == GlobalDefine.EBlockType.SQ_2)
        {
            spriteSize /= 2;
        }
        // Example: a sprite 2 across with a world unit of 0.95 gets scale 0.475, so its smaller
        // side becomes one cell.
        blockGO.transform.localScale = Vector3.one * Block.mBlockWorldUnitSize / spriteSize;
        blockGO.transform.localPosition = block.CalculateBlockLocalPosition();

        return block;
    }

    static public Board CreateBoard(GlobalDefine.EBoardType type)
    {
        string prefabName = type.ToString();
        if (prefabName == "")
        {
            Debug.LogError("No prefab name for board type:" + type.ToString());
            return null;
        }

        GameObject boardPrefab;

        // The prefab is named after the enum value and looked up in the Prefabs/Boards folder.
        boardPrefab = (GameObject)H.GetResource(prefabName, "Prefabs/Boards");

        if (boardPrefab == null)
        {
            Debug.LogError("No prefab file named :" + prefabName + "in folder Prefabs/Boards");
            return null;
        }

        GameObject board = Instantiate(boardPrefab);
        // Screens wider than 2:3 cap the scale at 0.95, narrower ones at 1; for example 1080x1920
        // gives 0.5625, so the cap is 1 and UIAdapter's value is used if it is smaller.
        if ((float)Screen.width / Screen.height > 0.6666667f)
        {
            board.transform.localScale = Vector3.one * Mathf.Min(0.95f, UIAdapter.ScreenRatioChangedValue);
        }
        else
        {
            board.transform.localScale = Vector3.one * Mathf.Min(1f, UIAdapter.ScreenRatioChangedValue);
        }

        return board.GetComponent<Board>();
    }

    /// <summary>
    /// Board_5 to Board_8 give 5 to 8; any other type gives 1.
    /// </summary>
    static public byte RowCountOfType(GlobalDefine.EBoardType type)
    {
        switch (type)
        {
            case GlobalDefine.EBoardType.Board_5:
                return 5;
            case GlobalDefine.EBoardType.Board_6:
                return 6;
            case GlobalDefine.EBoardType.Board_7:
                return 7;
            case GlobalDefine.EBoardType.Board_8:
                return 8;
            default:
                return 1;
        }
    }

    static public byte ColCountOfType(GlobalDefine.EBoardType type)
    {
        // Boards are square, so the column count equals the row count.
        return RowCountOfType(type);
    }

    /// <summary>
    /// 场景中的方块都应该是捏在这个board上的，所以利用board自身的四个boarder来确定board当前的状态
    /// 应该是由外部触发调用，而不是board自身的update，因为板比较多的时候，应该统一管理
    /// </summary>
    /// <returns></returns>
    public bool IsScreenPositionOnBoard(Vector3 screenPos, out byte atRow, out byte atCol)
    {
        bool insideBoard = false;

        atRow = 0;
        atCol = 0;

        Vector3 worldBox_Min = mBoardRect_Min.transform.position;
        Vector3 worldBox_Max = mBoardRect_Max.transform.position;

        // The unit is the rectangle's width divided by the row count, which relies on rows and
        // columns being equal.
        float worldUnitSize = (worldBox_Max.x - worldBox_Min.x) / mBoardData.Row;

        Vector3 screenWorldPos = Camera.main.ScreenToWorldPoint(screenPos);

        // The comparisons are strict, so a point exactly on the frame's inner edge counts as off
        // the board.
        if ((worldBox_Min.x < screenWorldPos.x && screenWorldPos.x < worldBox_Max.x &&
            worldBox_Min.y < screenWorldPos.y && screenWorldPos.y < worldBox_Max.y))
        {
            insideBoard = true;

            //screenWorldPos is on the board
            float at_Row = (worldBox_Max.y - screenWorldPos.y) / worldUnitSize;
            // Rows count down from the top edge and columns right from the left edge; example:
            // unit 1, top at y=3, left at x=-3, and a point at (-0.5, 1.2) give row 1.8 and col
            // 2.5, truncated to row 1, col 2.
            float at_Col = (screenWorldPos.x - worldBox_Min.x) / worldUnitSize;

            // Clamping keeps float rounding at the far edges inside 0 to Row-1 before the byte
            // cast.
            at_Row = Mathf.Max(0, at_Row);
            at_Row = Mathf.Min(at_Row, mBoardData.Row - 1);
            atRow = (byte)at_Row;

            at_Col = Mathf.Max(0, at_Col);
            at_Col = Mathf.Min(at_Col, mBoardData.Col - 1);
            atCol = (byte)at_Col;
        }

        return insideBoard;
    }

    public bool TryPutBlockTo(byte blockID, byte toRow, byte toCol)
    {
		// The data decides whether the move is allowed; the view is only repositioned after it
		// succeeds, and the indexer below requires a view registered under blockID.
		bool putSucc = mBoardData.TryPutBlockTo(blockID, toRow, toCol);

		if (putSucc) 
		{
			//refresh block position
			mBlockDic [blockID].RefreshBlockPosition ();
		}

		return putSucc;
    }

    public Block GetRedBlock()
    {
        // Returns the first red block in dictionary enumeration order, or null if none is red.
        foreach(var item in mBlockDic)
        {
            if (item.Value.mBlockData.IsRed)
            {
                return item.Value;
            }
        }

        return null;
    }

    public List<Block> GetSelectedBlock()
    {
        // Always returns a new list, empty when nothing is selected.
        List<Block> list = new List<Block>();
        foreach (var item in mBlockDic)
        {
            if (item.Value.mSelected)
            {
                list.Add(item.Value);
            }
        }

        return list;
    }

    public void DeleteBlock(Block block)
    {
        // Deletes only when the given view is the instance registered under its ID, then removes
        // it from the data, from mBlockDic and from the scene.
        if(mBlockDic.ContainsKey(block.mBlockData.BlockID) && block == mBlockDic[block.mBlockData.BlockID])
        {
            byte blockID = block.mBlockData.BlockID;
            mBoardData.DeleteBlock(blockID);
            mBlockDic.Remove(blockID);
            Destroy(block.gameObject);
        }
    }
    
    /// <summary>
    /// 以方块当前位置为原点，计算出此方块可以在当前时候，在棋盘上能移动的范围（世界坐标系）
    /// </summary>
    /// <param name="blockID"></param>
    /// <returns></returns>
    public Rect GetBlockMoveRistrictAreaInWordSpace(byte blockID)
    {
        // An unknown ID yields an all-zero Rect.
        Rect moveRestricArea = new Rect();

        if (mBlockDic.ContainsKey(blockID))
        {
            Block _theBlock = mBlockDic[blockID];

            // The area starts as a single point at the block's position, so an axis the block
            // cannot move along keeps a zero-width range.
            moveRestricArea.xMin = _theBlock.transform.position.x;
            moveRestricArea.xMax = _theBlock.transform.position.x;
            moveRestricArea.yMin = _theBlock.transform.position.y;
            moveRestricArea.yMax = _theBlock.transform.position.y;

            bool canMoveHorizontal = BlockData.CanMoveHorizontally(_theBlock.mBlockData.mType);
            bool canMoveVertical = BlockData.CanMoveVertically(_theBlock.mBlockData.mType);

            if (canMoveHorizontal)
            {
                // Grows the shift one column at a time while every cell of the block can move left
                // by left+1 into a cell that exists and is empty or its own.
                int left = 0;
                while (true)
                {
                    bool canMoveToThere = true;
                    foreach(var cell in _theBlock.mBlockData.Cells)
                    {
                        int checkCol = cell.mCol - (left + 1);
                        // A negative column is cast to byte, so -1 becomes 255; the loop ends when
                        // GetCell yields null or finds another block's cell.
                        CellData nextCell = mBoardData.GetCell(cell.mRow,(byte)checkCol);
                        if (nextCell == null)
                        {
                            canMoveToThere = false;
                            break;
                        }

                        // The block's own ID counts as free, so a block longer than one cell can
                        // slide into cells it already covers.
                        if(nextCell.mBlockID !=0 && nextCell.mBlockID != blockID)
                        {
                            canMoveToThere = false;
                            break;
                        }
                    }

                    if (canMoveToThere)
                    {
                        left++;
                    }else
                    {
                        break;
                    }
                }

                int right = 0;
                while (true)
                {
                    bool canMoveToThere = true;
                    foreach (var cell in _theBlock.mBlockData.Cells)
                    {
                        int checkCol = cell.mCol + (right + 1);
                        CellData nextCell = mBoardData.GetCell(cell.mRow, (byte)checkCol);
                        if (nextCell == null)
                        {
                            canMoveToThere = false;
                            break;
                        }

                        if (nextCell.mBlockID != 0 && nextCell.mBlockID != blockID)
                        {
                            canMoveToThere = false;
                            break;
                        }
                    }

                    if (canMoveToThere)
                    {
                        right++;
                    }
                    else
                    {
                        break;
                    }
                }

                // Example: world unit 0.95, two free columns to the left and none to the right
                // give xMin = x - 1.9 and xMax = x.
                moveRestricArea.xMin = _theBlock.transform.position.x -left * Block.mBlockWorldUnitSize;
                moveRestricArea.xMax = _theBlock.transform.position.x + right * Block.mBlockWorldUnitSize;
            }

            if (canMoveVertical)
            {
                int up = 0;
                while (true)
                {
                    bool canMoveToThere = true;
                    foreach (var cell in _theBlock.mBlockData.Cells)
                    {
                        // Up means a smaller row index; it maps to +y below, matching row 0 at the
                        // top of the board.
                        int checkRow = cell.mRow - (up + 1);
                        CellData nextCell = mBoardData.GetCell((byte)checkRow,cell.mCol);
                        if (nextCell == null)
                        {
                            canMoveToThere = false;
                            break;
                        }

                        if (nextCell.mBlockID != 0 && nextCell.mBlockID != blockID)
                        {
                            canMoveToThere = false;
                            break;
                        }
                    }

                    if (canMoveToThere)
                    {
                        up++;
                    }
                    else
                    {
                        break;
                    }
                }

                int down = 0;
                while (true)
                {
                    bool canMoveToThere = true;
                    foreach (var cell in _theBlock.mBlockData.Cells)
                    {
                        int checkRow = cell.mRow + (down+ 1);
                        CellData nextCell = mBoardData.GetCell((byte)checkRow, cell.mCol);
                        if (nextCell == null)
                        {
                            canMoveToThere = false;
                            break;
                        }

                        if (nextCell.mBlockID != 0 && nextCell.mBlockID != blockID)
                        {
                            canMoveToThere = false;
                            break;
                        }
                    }

                    if (canMoveToThere)
                    {
                        down++;
                    }
                    else
                    {
                        break;
                    }
                }

                moveRestricArea.yMin = _theBlock.transform.position.y - down * Block.mBlockWorldUnitSize;
                moveRestricArea.yMax = _theBlock.transform.position.y + up * Block.mBlockWorldUnitSize;
            }
        }

        return moveRestricArea;
    }

	public Block GetBlock(byte blockID)
	{
		// Returns null rather than throwing for an unknown ID.
		if (mBlockDic.ContainsKey (blockID)) 
		{
			return mBlockDic [blockID];
		}

		return null;
	}

    public void OnBlockPutDown(object param)
    {
        // In editor mode the exit light is not driven by put-down events.
        if (GlobalData.sIsEditorMode)
        {
            return;
        }

        // Lights the exit once the data reports a clear path, and hides it again after any later
        // put-down that does not.
        if (mBoardData.IsClearToExit())
        {
            m_ExitLight.SetActive(true);
            return;
        }

        m_ExitLight.SetActive(false);
    
    }

    public void SetExitLightVisible(bool visible = true)
    {
        m_ExitLight.SetActive(visible);
    }

    public static int GetRedBlockColorIndex(ushort categoryID)
    {
        int colorMaxIndex = 4;
	    // The category's position within its group selects the colour, capped at 4.
	    int categoryIndexInGroup = LevelCategoryPackMgr.GetCategory(categoryID).IndexInGroupType();

        return Mathf.Min(colorMaxIndex, categoryIndexInGroup);
    }

}
