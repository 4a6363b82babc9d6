/*
 * Runs a level editor scene for block-moving puzzle boards, each saved as a binary file at
 * Assets/Resources/Levels/<id>.bytes. Start loads the static level table, the category packs and
 * the hash library, and hooks the drop callback. Each frame, Update switches block picking on or
 * off and reads shortcut keys, which lead to text prompts, button handlers or long jobs. The
 * shared state is the live board, the current level ID and level data, the undo snapshot list, and
 * the mCalculating flag that blocks input while a build, batch build or level check runs. The auto
 * build uses an async action, while batch building and checking run as coroutines that hand work
 * to pool threads and poll a shared worker count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using DataOfBoard;
using System;
using System.Linq;
using System.Threading;

using StaticData;
using DataOfCategory;
using static GlobalDefine;


/// <summary>
/// 在编辑器中生成地图
/// 
/// 1. Create  Map
/// 2. Save  Board to File
/// 3. Load  Map   From File
/// </summary>
public class MapEditor : MonoBehaviour
{
    /// <summary>
    /// 生成盘面
    /// </summary>
    public GameObject m_BoardCreatePosition;

    /// <summary>
    /// 关卡名
    /// </summary>
    public Text m_CurMapNameText;

    /// <summary>
    /// Its selected index is cast straight to EBlockType when a block is added, and InputCmd sets
    /// it by index, so the index and the enum values have to agree.
    /// </summary>
    public Dropdown m_BlockTypeDropDown;
    /// <summary>
    /// Asks for the next new block to be the red one; the request is dropped with a warning while
    /// the board already has a red block.
    /// </summary>
    public Toggle m_IsRedToggle;

    /// <summary>
    /// Shown while mDirty is set; Update copies the flag to it each frame.
    /// </summary>
    public GameObject m_DirtySign;
    /// <summary>
    /// Shows the preview made for the current board. It is refreshed after a drop, a delete, a save
    /// or a load, but only when the level belongs to a category pack.
    /// </summary>
    public Image m_PreviewImage;
    public PreviewCreator m_PreviewCreator;
    
    /// <summary>
    /// The board object in the scene. It is null until a level is created or opened, and each
    /// create or load destroys it and makes a new one. Most actions return at once while it is
    /// null.
    /// </summary>
    Board mBoard;
    /// <summary>
    /// Level ID, which is also the file name. The arrow keys step it by one, and its default of 0
    /// applies before any level is opened.
    /// </summary>
    ushort mCurLevelID;
    /// <summary>
    /// Static-table entry for the current level. It supplies the board type, size, move count and
    /// allowed block types. It stays null until New, Open or an arrow key sets it, and auto build
    /// needs it.
    /// </summary>
    StaticData.Data.LevelData mCurLevelData;

    /// <summary>
    /// Cleared by save and by every load. While it is set, New and Open only log a note and still
    /// go ahead.
    /// </summary>
    bool mDirty;

    /// <summary>
    /// 用于撤销按钮
    /// </summary>
    List<BoardSnapshot> mSnapshotList = new List<BoardSnapshot>();


    /// <summary>
    /// 程序生成盘面的过程
    /// </summary>
    List<BoardSnapshot> mAutoCreateMapMoveList;
    /// <summary>
    /// Index of the snapshot now shown during playback. It starts at -1, so the first Next shows
    /// index 0.
    /// </summary>
    int mCurAutoCreateMapMoveListIndex;
    /// <summary>
    /// Board from the last successful auto build; Stop reloads it to leave playback.
    /// </summary>
    BoardData mAutoCreatedMap;

    /// <summary>
    /// Gates the Next and Last steps. Starting an auto build or a batch build clears it.
    /// </summary>
    bool mIsPlayingMapMoves = false;

    /// <summary>
    /// 播放地图移动
    /// </summary>
    public GameObject m_PlayMovePanel;

    /// <summary>
    /// 播放盘面 索引
    /// </summary>
    public Text m_PlayMovesIndexText;


    
    /// <summary>
    /// Read each frame by Update and by both input gates. It is set while an auto build, a batch
    /// build or a level check runs, and while it is set, block picking and every shortcut are
    /// blocked.
    /// </summary>
    volatile bool mCalculating;
    public GameObject m_CalculatingSign;
    /// <summary>
    /// Mirrors AutomaticBoardBuilder.mDetailLog, which Start forces off.
    /// </summary>
    public Toggle m_DetailLogToggle;

    /// <summary>
    /// 使用的线程总数
    /// </summary>
    volatile int mThreadCount = 0;

    /// <summary>
    /// Static data and category packs must be loaded before any level lookup, since every open,
    /// create and build reads mLevelDataMap.
    /// </summary>
    void Start()
    {
        // runInBackground keeps coroutines and polling running while the editor window is out of
        // focus, so long batch jobs go on.
        Application.runInBackground = true;
        GlobalData.sIsEditorMode = true;

        StaticDataMgr.mInstance.LoadData();
        LevelCategoryPackMgr.Load();

        m_CurMapNameText.text = "未打开关卡";

        // The list is rebuilt so that index 0 is the unselected entry and indices 1 to 7 follow
        // H_2 through SQ_2. OnAddBlockBtn casts the index to EBlockType, so this order must follow
        // the enum.
        m_BlockTypeDropDown.ClearOptions();
        List<Dropdown.OptionData> optionList = new List<Dropdown.OptionData>();
        optionList.Add(new Dropdown.OptionData("未选择"));
        optionList.Add(new Dropdown.OptionData("H_2"));
        optionList.Add(new Dropdown.OptionData("H_3"));
        optionList.Add(new Dropdown.OptionData("H_4"));
        optionList.Add(new Dropdown.OptionData("V_2"));
        optionList.Add(new Dropdown.OptionData("V_3"));
        optionList.Add(new Dropdown.OptionData("V_4"));
        optionList.Add(new Dropdown.OptionData("SQ_2"));
        m_BlockTypeDropDown.AddOptions(optionList);

        m_PlayMovePanel.SetActive(false);

        // Registers the handler that runs after a dragged block is dropped on the board.
        BlockPicker.Init(this.OnDrageBlockPutDown);
        m_DetailLogToggle.isOn = false;
        AutomaticBoardBuilder.mDetailLog = m_DetailLogToggle.isOn;
        // Loaded once here. It is saved by the Save shortcut, after builds and when the scene is
        // destroyed.
        BoardHashLibrary.Load();
    }

    private void OnDestroy()
    {
        // Writes out the hash entries gathered during the session when the editor scene closes.
        BoardHashLibrary.Save();
    }


    void Update()
    {
        // SetActive runs only when the shown state and the flag differ, not every frame.
        if (m_DirtySign.activeInHierarchy != mDirty)
            m_DirtySign.SetActive(mDirty);

        // The picker gate runs first so that a drag in progress also blocks the shortcut keys read
        // next.
        UpdateInputForBlockDragAndClick();
        UpdateInputForShotcutKey();

        if (mCalculating != m_CalculatingSign.activeInHierarchy)
            m_CalculatingSign.SetActive(mCalculating);
    }



    #region  输入

    /// <summary>
    /// 拖拽时忽略其他输入
    /// </summary>
    private void UpdateInputForBlockDragAndClick()
    {
        // The gate is worked out again every frame, so picking comes back as soon as the prompt
        // closes, the pointer leaves the UI or the job ends.
        if (EditorInput.IsVisible())
        {
            //管理器控制状态
            BlockPicker.Enabled = false;
            return;
        }
        //点击了UI（防止双重输入）
        if (H.IsPointerOverUIObject())
        {
            BlockPicker.Enabled = false;
            return;
        }
        //计算时禁止输入
        if (mCalculating)
        {
            BlockPicker.Enabled = false;
            return;
        }

        BlockPicker.Enabled = true;
    }

    private void OnDrageBlockPutDown(BlockDragInfo dragInfo, byte atRow, byte atCol)
    {
        // The snapshot records the board after the drop, so the next Undo returns to the state
        // before it.
        AddASnapshot();

        // The preview is rebuilt only when a category pack holds this level, because it needs that
        // pack's category ID.
        var pack = LevelCategoryPackMgr.GetPackContainsLevel(this.mCurLevelID);

        if (pack != null)
        {
            m_PreviewImage.sprite = m_PreviewCreator.CreateLevelPreview(this.mBoard.mBoardData, pack.mCategory.mCategoryID);
        }
    }



    /// <summary>
    /// 检测快捷键
    /// </summary>
    private void UpdateInputForShotcutKey()
    {
        // No shortcut works while a prompt is open, a block is being dragged or a job runs.
        if (EditorInput.IsVisible())
        {
            return;
        }
        if (BlockPicker.CurDragInfo != null)
        {
            return;
        }
        if (mCalculating)
        {
            return;
        }

        // At most one action runs per frame; the first matching button in this order wins. The
        // names are Unity Input Manager buttons, and Input.GetButtonUp throws for a name that is
        // not set up.
        if (Input.GetButtonUp("Add"))
        {
            OnAddBlockBtn();
            return;
        }
        if (Input.GetButtonUp("Delete"))
        {
            OnDeleteBlockBtn();
            return;
        }
        if (Input.GetButtonUp("New"))
        {
            OnCreateMapBtn();
            return;
        }
        if (Input.GetButtonUp("Save"))
        {
            // The Save shortcut also writes the hash library, which the Save button alone does
            // not.
            OnSaveMapBtn();
            BoardHashLibrary.Save();
            return;
        }
        if (Input.GetButtonUp("Open"))
        {
            OnLoadMapBtn();
            return;
        }
        if (Input.GetButtonUp("InputCmd"))
        {
            InputCmd();
            return;
        }
        if (Input.GetButtonUp("Undo"))
        {
            Undo();
            return;
        }
        if (Input.GetButtonUp("Build"))
        {
            OnAutoBuildMap();
            return;
        }

        //切换地图
        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            // The ushort cast wraps: from level 0 this gives 65535. The map lookup then decides
            // whether anything happens.
            ushort toLevelID = (ushort)(this.mCurLevelID - 1);
            if (StaticData.StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(toLevelID))
            {
                this.mCurLevelData = StaticData.StaticDataMgr.mInstance.mLevelDataMap[toLevelID];
                this.mCurLevelID = toLevelID;

                // This does not check mDirty, so unsaved edits on the current board are dropped
                // with no prompt.
                LoadBoardFromFile(toLevelID);

                this.m_CurMapNameText.text = "当前地图:" + toLevelID;
                this.mDirty = false;
                // Loading clears the snapshot list, so this snapshot starts the level's history.
                AddASnapshot();
            }
            return;
        }
        if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            // Wraps from 65535 to 0. It moves only if the next ID is in the static table.
            ushort toLevelID = (ushort)(this.mCurLevelID + 1);
            if (StaticData.StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(toLevelID))
            {
                this.mCurLevelData = StaticData.StaticDataMgr.mInstance.mLevelDataMap[toLevelID];
                this.mCurLevelID = toLevelID;

                LoadBoardFromFile(toLevelID);
                this.m_CurMapNameText.text = "当前地图:" + toLevelID;
                this.mDirty = false;
                AddASnapshot();
            }
            return;
        }
    }

    private void InputCmd()
    {
        // Block commands and red need an exact match after lowercasing. The pre, so and check
        // commands match by prefix, so so and solve both solve. Branches are tried in order and
        // the first match returns.
        EditorInput.Show("输入快捷命令：\n v2,v3,v4,h2,h3,h4,sq1,sq2", (cmd) =>
        {
            cmd = cmd.ToLower();
            if (cmd == "h2")
            {
                this.m_BlockTypeDropDown.value = 1;
                return;
            }
            if (cmd == "h3")
            {
                this.m_BlockTypeDropDown.value = 2;
                return;
            }
            if (cmd == "h4")
            {
                this.m_BlockTypeDropDown.value = 3;
                return;
            }
            if (cmd == "v2")
            {
                this.m_BlockTypeDropDown.value = 4;
                return;
            }
            if (cmd == "v3")
            {
                this.m_BlockTypeDropDown.value = 5;
                return;
            }
            if (cmd == "v4")
            {
                this.m_BlockTypeDropDown.value = 6;
                return;
            }
            if (cmd == "sq2")
            {
                this.m_BlockTypeDropDown.value = 7;
                return;
            }
            if (cmd == "red" || cmd == "re")
            {
                // Flips the toggle. The red rule is still enforced when the block is added.
                this.m_IsRedToggle.isOn = !this.m_IsRedToggle.isOn;
                return;
            }
            // For "b 10 20", the split gives ["b","10","20"]. A doubled space leaves an empty
            // entry and a missing number gives an index error; both are caught and logged. The b
            // form skips levels that already have a file, and the bo form rebuilds them all.
            if (cmd.StartsWith("b ") || cmd.StartsWith("bo "))
            {
                try
                {
                    bool isNoOverWriteMode = !cmd.StartsWith("bo ");
                    string[] strs = cmd.Split(" ".ToCharArray());

                    ushort levelBegin = ushort.Parse(strs[1]);
                    ushort levelEnd = ushort.Parse(strs[2]);
                    this.BatchBuildLevelMap(levelBegin, levelEnd, isNoOverWriteMode);
                }
                catch (Exception e)
                {
                    Debug.Log("Not a valid cmd:" + e);
                }
                return;
            }
            if (cmd.StartsWith("pre"))
            {
                this.RefreshAllPreviews();
                return;
            }
            if (cmd.StartsWith("so"))
            {
                // The solver fills a snapshot list that starts with the first board, so the step
                // count is Count - 1: five snapshots log "有解:4步".
                if (this.mBoard != null)
                {
                    List<BoardSnapshot> solvedMoves = new List<BoardSnapshot>();
                    if (AutomaticBoardBuilder.SolveBoard(this.mBoard.mBoardData, solvedMoves))
                    {
                        Debug.Log("有解:" + (solvedMoves.Count - 1) + "步");
                    }
                    else
                    {
                        Debug.Log("无解");
                    }
                }
                return;
            }

            if (cmd.StartsWith("check"))
            {
                // Both IDs are read as ushort from the second and third words. The inclusive range
                // is checked on a coroutine.
                string[] strs = cmd.Split(" ".ToCharArray());

                ushort from = ushort.Parse(strs[1]);
                ushort to = ushort.Parse(strs[2]);

                this.StartCoroutine(this.CheckLevel(from, to));
                return;
            }

            if (cmd.StartsWith("r "))
            {
                try
                {
                    string[] strs = cmd.Split(" ".ToCharArray());

                    ushort levelBegin = ushort.Parse(strs[1]);
                    ushort levelEnd = ushort.Parse(strs[2]);
                    // Moves the level files from firstID to lastID, inclusive, into the recycle
                    // folders, one per frame.
                    this.StartCoroutine(this.RecycleLevelFiles(levelBegin, levelEnd));
                }
                catch (Exception e)
                {
                    Debug.Log("Not a valid cmd:" + e);
                }
                return;
            }
            if (cmd == "rc")
            {
                // Matches only the exact word rc.
                this.StartCoroutine(this.CheckLevelDataFindUsableLevelsInRecycledFolder());
                return;
            }
        }, null);
    }

    #endregion

    #region 地图操作

    /// <summary>
    /// 创建空盘面
    /// </summary>
    /// <param name="mapName"></param>
    private void CreateEmptyBoard(string mapName, EBoardType boardType)
    {
        //销毁盘面
        if (this.mBoard != null)
        {
            // The old board object is destroyed first, so the scene holds a single board for
            // BlockPicker to target.
            UnityEngine.Object.Destroy(this.mBoard.gameObject);
            this.mBoard = null;
        }
        // The size comes from the board type through Board's tables, not from the level's row and
        // column fields.
        this.mBoard = Board.CreateBoard(boardType);
        BlockPicker.SetBoard(this.mBoard);

        this.mBoard.transform.position = this.m_BoardCreatePosition.transform.position;

        byte row = Board.RowCountOfType(boardType);
        byte col = Board.ColCountOfType(boardType);

        // Clearing the list and then adding one snapshot of the empty board makes that board the
        // oldest undo state. Undo never goes past it.
        this.mBoard.LoadBoardData(new BoardData(row, col), false);
        this.mSnapshotList.Clear();


        this.AddASnapshot();

        // Cleared because an empty board has no preview until a drop or delete refreshes it.
        m_PreviewImage.sprite = null;
    }

    private void SaveBoardToFile(ushort levelID)
    {
        // With no board there is nothing to save, and no file is touched.
        if (this.mBoard == null)
        {
            return;
        }


        #region 保存时才计算解谜(使用自动解法)

        // The board is solved before writing, and the solver's moves replace any stored in the
        // data. When there is no solution or the list is empty, an error is logged and the
        // existing file is left unchanged.
        var solvedMoveList = new List<BoardSnapshot>();
        if (AutomaticBoardBuilder.SolveBoard(this.mBoard.mBoardData, solvedMoveList) && solvedMoveList.Count > 0)
        {
            this.mBoard.mBoardData.mBoardMoves = BoardMoves.CreateFromSnapshotList(solvedMoveList);
        }
        else
        {
            Debug.LogError("盘面无解");
            return;
        }

        #endregion



        // FileMode.Create replaces an existing file. The path is relative to the working
        // directory, which is the project root in the Unity editor.
        BinaryWriter writer = IOHelper.CreateFileStreamWriter("Assets/Resources/Levels/" + levelID + ".bytes", FileMode.Create);
        // When no writer is returned, nothing is written, but the preview and log below still run.
        if (writer != null)
        {
            this.mBoard.mBoardData.WriteToStream(writer);
            writer.Close();

            Debug.Log("Board Saved:" + levelID);
        }

        //刷新预览
        var pack = LevelCategoryPackMgr.GetPackContainsLevel(levelID);
        if (pack != null)
        {
            m_PreviewImage.sprite = m_PreviewCreator.CreateLevelPreview(this.mBoard.mBoardData, pack.mCategory.mCategoryID);
        }
        this.mBoard.mBoardData.Log(true);
    }

    private void LoadBoardFromFile(ushort levelID)
    {
        if (this.mBoard != null)
        {
            // Callers that already destroyed the board set it to null, so the object is not
            // destroyed twice.
            UnityEngine.Object.Destroy(this.mBoard.gameObject);
        }

        // Only the ID is set here; callers set mCurLevelData and add the first snapshot after the
        // load.
        this.mBoard = BoardLoader.LoadBoardFromFile(levelID);
        this.mCurLevelID = levelID;
        // A loaded level starts its own undo history, as New does.
        this.mSnapshotList.Clear();
        // The picker is pointed at the new board; without this it would still act on the destroyed
        // one.
        BlockPicker.SetBoard(this.mBoard);


        var pack = LevelCategoryPackMgr.GetPackContainsLevel(levelID);
        if (pack != null)
        {
            m_PreviewImage.sprite = m_PreviewCreator.CreateLevelPreview(this.mBoard.mBoardData, pack.mCategory.mCategoryID);
        }

        this.mBoard.mBoardData.Log(true);
    }

    #endregion

    #region 按钮

    #region 新建

    public void OnCreateMapBtn()
    {
        // Unsaved changes only log a note; the prompt still opens and may replace the board.
        if (mDirty)
        {
            Debug.Log("有未保存数据");
        }


        EditorInput.Show("输入关卡名称：", (mapName) =>
        {
            // An empty name is rejected before any parsing or file check.
            if (mapName == "")
            {
                Debug.LogError("Name can't be null");
                return;
            }
            // The level name must be a number, and it is used as the level ID and the file name.
            // The current level changes only once the new one is made.
            if (!ushort.TryParse(mapName, out ushort levelID))
            {
                Debug.LogError("Map name must be equal with map id. Number only");
                return;
            }

            // The ID must be in the static table, because the board type and build settings come
            // from there.
            if (!StaticData.StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(levelID))
            {
                Debug.LogError("No Level id of " + mapName + " in Level.Xml. Add to Level.Xml first");
                return;
            }
            // New refuses an ID that already has a file, so a saved level is never overwritten
            // from here; Open is used to edit it.
            if (System.IO.File.Exists("Assets/Resources/Levels/" + mapName + ".bytes") == true)
            {
                Debug.LogError("Name already exists");
                return;
            }
            // The ID and data are set before the board is made, because CreateEmptyBoard reads the
            // board type.
            mCurLevelID = levelID;
            mCurLevelData = StaticData.StaticDataMgr.mInstance.mLevelDataMap[mCurLevelID];
            this.CreateEmptyBoard(mapName, mCurLevelData.mBoardType);
            m_CurMapNameText.text = "当前地图:" + mapName;

        }, null);
    }

    #endregion


    #region 保存


    public void OnSaveMapBtn()
    {
        if (this.mBoard != null)
        {
            // The flag is cleared before SaveBoardToFile runs, so it is cleared even when that
            // method writes nothing.
            this.mDirty = false;
            this.SaveBoardToFile(this.mCurLevelID);
        }
    }

    #endregion

    #region 加载

    public void OnLoadMapBtn()
    {
        if (mDirty)
        {
            Debug.Log("有未保存数据");
        }


        // Goes through the same checks as New, except that the level file must already exist.
        EditorInput.Show("输入关卡名称：", (mapName) =>
        {
            if (mapName == "")
            {
                Debug.LogError("Name can't be null");
                return;
            }
            // The current level changes only once the level is loaded.
            if (!ushort.TryParse(mapName, out ushort levelID))
            {
                Debug.LogError("Map name must be equal with map id. Number only");
                return;
            }

            if (!StaticData.StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(levelID))
            {
                Debug.LogError("No map id of " + mapName + " in Level.Xml. Add to Level.Xml first");
                return;
            }


            if (System.IO.File.Exists("Assets/Resources/Levels/" + mapName + ".bytes") == false)
            {
                Debug.LogError("File Not exist:Resources/Levels/" + mapName + ".bytes");
                return;
            }


            // The level data is set here because LoadBoardFromFile sets only the ID.
            mCurLevelData = StaticData.StaticDataMgr.mInstance.mLevelDataMap[levelID];
            if (this.mBoard != null)
            {
                // Destroying and nulling the board here means LoadBoardFromFile skips its own
                // destroy.
                UnityEngine.Object.Destroy(this.mBoard.gameObject);
                this.mBoard = null;
            }

            LoadBoardFromFile(levelID);
            m_CurMapNameText.text = "当前地图:" + mapName;
            this.mDirty = false;
            // The first snapshot records the loaded board as the oldest state Undo can reach.
            this.AddASnapshot();

        }, null);
    }

    #endregion




    #region 添加方块

    /// <summary>
    /// 添加方块
    /// </summary>
    public void OnAddBlockBtn()
    {
        // Nothing is placed here. A drag of a new block starts, and the drop handler places it and
        // adds the undo snapshot.
        if (this.mBoard == null)
        {
            return;
        }
        // A second add is ignored while a drag is still in progress.
        if (BlockPicker.CurDragInfo != null)
        {
            return;
        }


        // Index 0 of the dropdown is the unselected entry, which is rejected below.
        EBlockType blockType = (EBlockType)(byte)this.m_BlockTypeDropDown.value;
        if (blockType == EBlockType.None)
        {
            Debug.LogError("没有选中正确的块");
            return;
        }
        bool isRed = this.m_IsRedToggle.isOn;
        // The board allows only one red block, so a second red request becomes a normal block.
        if (this.mBoard.GetRedBlock() != null && isRed)
        {
            Debug.LogWarning("There is already a red block");
            isRed = false;
        }
        BlockPicker.CurDragInfo = BlockDragInfo.StartDragOfNewCreated(blockType, isRed);
    }

    #endregion


    #region 删除

    /// <summary>
    /// 删除方块
    /// </summary>
    public void OnDeleteBlockBtn()
    {
        if (this.mBoard == null)
        {
            return;
        }
        if (BlockPicker.CurDragInfo != null)
        {
            return;
        }

        // Every selected block is deleted, then one snapshot is taken, so one Undo brings back the
        // whole group.
        List<Block> selectBlockList = this.mBoard.GetSelectedBlock();

        // With nothing selected, no snapshot is added and the preview stays.
        if (selectBlockList.Count == 0)
            return;

        foreach (Block block in selectBlockList)
        {
            mBoard.DeleteBlock(block);
        }
        this.AddASnapshot();


        var pack = LevelCategoryPackMgr.GetPackContainsLevel(this.mCurLevelID);

        if (pack != null)
        {
            m_PreviewImage.sprite = m_PreviewCreator.CreateLevelPreview(this.mBoard.mBoardData, pack.mCategory.mCategoryID);
        }
    }

    #endregion


    #region 自动创建

    public void OnAutoBuildMap()
    {
        // Needs a board, no job running and the current level's data.
        if (this.mBoard == null)
        {
            return;
        }
        if (this.mCalculating)
        {
            return;
        }
        if (this.mCurLevelData == null)
        {
            return;
        }


        // Playback stops and its label resets, since the old move list is about to be replaced.
        mIsPlayingMapMoves = false;
        this.m_PlayMovesIndexText.text = "未播放";


        // The flag is set before the work starts, so input and other jobs stay blocked until the
        // second action clears it.
        this.mCalculating = true;
        Helper.AsyncAction.Start(() =>
        {
            this.mAutoCreateMapMoveList = new List<DataOfBoard.BoardSnapshot>();
            // Builds a board with the level's move count and size while filling the snapshot list.
            // Excluded types come from the level's block string, and null means all types are
            // allowed.
            this.mAutoCreatedMap = AutomaticBoardBuilder.BuildABoard(
                this.mCurLevelData.mUnlockMoveCnt,
                (byte)this.mCurLevelData.mRow,
                (byte)this.mCurLevelData.mCol,
                this.mAutoCreateMapMoveList,
                GetExcludedTypes(this.mCurLevelData));

        }, () =>
        {
            this.mCalculating = false;

            // A null result hides the playback panel and drops the move list, so playback cannot
            // start.
            if (this.mAutoCreatedMap != null)
            {
                // The builder's snapshots become the stored moves. SaveBoardToFile then solves the
                // board again and writes the solver's moves instead.
                mAutoCreatedMap.mBoardMoves = BoardMoves.CreateFromSnapshotList(mAutoCreateMapMoveList);
                this.mBoard.LoadBoardData(this.mAutoCreatedMap, false);
                this.m_PlayMovePanel.SetActive(true);

                this.SaveBoardToFile(this.mCurLevelData.mID);
                BoardHashLibrary.Save();
            }
            else
            {
                this.m_PlayMovePanel.SetActive(false);
                this.mAutoCreateMapMoveList = null;
            }

        });
    }

    #endregion


    #region  盘面播放移动

    public void StartPlayMapMoves()
    {
        // Needs a non-empty move list from the last build and no playback already running.
        if (mIsPlayingMapMoves)
        {
            return;
        }
        if (this.mAutoCreateMapMoveList == null)
        {
            return;
        }
        if (this.mAutoCreateMapMoveList.Count == 0)
        {
            return;
        }

        mIsPlayingMapMoves = true;
        // -1 makes the call below show the first snapshot with the label "1/N".
        mCurAutoCreateMapMoveListIndex = -1;
        this.PlayMapMoves_Next();
    }

    public void StopPlayMapMoves()
    {
        if (!mIsPlayingMapMoves)
        {
            return;
        }

        mIsPlayingMapMoves = false;
        // Restores the built board so the editor leaves the step-by-step view.
        this.mBoard.LoadBoardData(this.mAutoCreatedMap, false);
        this.m_PlayMovesIndexText.text = "未播放";
    }

    public void PlayMapMoves_Next()
    {
        if (!mIsPlayingMapMoves)
        {
            return;
        }
        if (this.mAutoCreateMapMoveList == null)
        {
            return;
        }
        if (this.mAutoCreateMapMoveList.Count == 0)
        {
            return;
        }

        // Stops at the last snapshot. With 5 snapshots the index runs from 0 to 4 and the label
        // from "1/5" to "5/5"; later presses do nothing.
        if (mCurAutoCreateMapMoveListIndex >= this.mAutoCreateMapMoveList.Count - 1)
        {
            return;
        }
        mCurAutoCreateMapMoveListIndex++;
        // A fresh BoardData is made from the snapshot, so stepping never changes the stored list.
        this.mBoard.LoadBoardData(BoardData.CreateFromSnapshot(this.mAutoCreateMapMoveList[mCurAutoCreateMapMoveListIndex]), false);

        this.m_PlayMovesIndexText.text = (mCurAutoCreateMapMoveListIndex + 1) + "/" + this.mAutoCreateMapMoveList.Count;
    }

    public void PlayMapMoves_Last()
    {
        if (!mIsPlayingMapMoves)
        {
            return;
        }
        if (this.mAutoCreateMapMoveList == null)
        {
            return;
        }
        if (this.mAutoCreateMapMoveList.Count == 0)
        {
            return;
        }

        // Stops at index 0, the first snapshot.
        if (mCurAutoCreateMapMoveListIndex <= 0)
        {
            return;
        }
        mCurAutoCreateMapMoveListIndex--;
        this.mBoard.LoadBoardData(BoardData.CreateFromSnapshot(this.mAutoCreateMapMoveList[mCurAutoCreateMapMoveListIndex]), false);

        this.m_PlayMovesIndexText.text = (mCurAutoCreateMapMoveListIndex + 1) + "/" + this.mAutoCreateMapMoveList.Count;
    }

    #endregion


    #region 批量重算关卡

    void BatchBuildLevelMap(ushort levelBegin, ushort levelEnd, bool noOverwrite)
    {
        // Refused while any job runs. The coroutine below checks the flag again.
        if (this.mCalculating)
        {
            return;
        }
        this.mIsPlayingMapMoves = false;
        this.m_PlayMovesIndexText.text = "未播放";


        this.StartCoroutine(this._BatchBuildLevelMapWorker(levelBegin, levelEnd, noOverwrite));
    }
    


    /// <summary>
    /// Queue of level IDs for the batch build. The coroutine takes from the front, and failed
    /// workers put their IDs back at the end from pool threads, so both sides lock it.
    /// </summary>
    List<ushort> mBatchBuildLevelIDs = new List<ushort>();
    IEnumerator _BatchBuildLevelMapWorker(ushort levelBegin, ushort levelEnd, bool noOverwrite)
    {
        if (this.mCalculating)
        {
            yield break;
        }


        this.mCalculating = true;

        // With the b form, "b 1 3" while 2.bytes exists queues only 1 and 3. A begin above the end
        // queues nothing, and the loop below ends at once.
        this.mBatchBuildLevelIDs.Clear();
        for (ushort i = levelBegin; i <= levelEnd; i++)
        {
            if (noOverwrite)
            {
                if (!System.IO.File.Exists("Assets/Resources/Levels/" + i.ToString() + ".bytes"))
                {
                    this.mBatchBuildLevelIDs.Add(i);
                }
            }
            else
            {
                this.mBatchBuildLevelIDs.Add(i);
            }
        }

        // Leaves one core free: 8 logical cores give 7 builds at once, and a single core still
        // gives 1.
        int threadCount = Mathf.Max(1, System.Environment.ProcessorCount - 1);
        // Running builds keep the loop going, since a failed one puts its ID back in the queue; so
        // mCalculating stays set until every running build has finished.
        while (this.mBatchBuildLevelIDs.Count > 0 || this.mThreadCount > 0)
        {
            // At most one build starts per 0.1 s tick, so filling 7 slots takes about 0.7 s.
            if (this.mThreadCount < threadCount && this.mBatchBuildLevelIDs.Count > 0)
            {
                ushort levelId = 0;
                lock (this.mBatchBuildLevelIDs)
                {
                    levelId = this.mBatchBuildLevelIDs[0];
                    this.mBatchBuildLevelIDs.RemoveAt(0);
                }
                if (!StaticData.StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(levelId))
                {
                    Debug.LogError("No level id :" + levelId + " in Level.xml");
                    // This continue skips the wait, so IDs missing from the table are drained with
                    // no delay.
                    continue;
                }

                var levelData = StaticData.StaticDataMgr.mInstance.mLevelDataMap[levelId];

                // Each build runs on a pool thread, so it only touches levelData and locals
                // captured here; the coroutine polls mThreadCount every 0.1 s to decide when
                // another slot is free. Workers may end at once, so the count is changed atomically.
                System.Threading.Interlocked.Increment(ref mThreadCount);
                System.Threading.ThreadPool.QueueUserWorkItem((state) =>
                {

                    //计算关卡, 并保存 
                    try
                    {
                        Debug.Log("开始计算关卡" + levelId);
                        var moveList = new List<BoardSnapshot>();
                        // This runs the same build as auto build, but its result goes straight to
                        // the file. There is no solve step, so the builder's own snapshots become
                        // the stored moves.
                        var builtData = AutomaticBoardBuilder.BuildABoard(levelData.mUnlockMoveCnt,
                            (byte)levelData.mRow, (byte)levelData.mCol,
                            moveList,
                            GetExcludedTypes(levelData));
                        if (builtData != null)
                        {
                            Debug.Log("关卡计算完成" + levelId);
                            builtData.mBoardMoves = BoardMoves.CreateFromSnapshotList(moveList);

                            BinaryWriter writer = IOHelper.CreateFileStreamWriter("Assets/Resources/Levels/" + levelId + ".bytes", FileMode.Create);
                            // When no writer is returned, nothing is written and no exception is
                            // thrown, so the ID is not queued again.
                            if (writer != null)
                            {
                                builtData.WriteToStream(writer);
                                writer.Close();

                                Debug.Log("<color=green>关卡已保存:</color>" + levelId);
                                BoardHashLibrary.Save();
                            }
                        }
                        else
                        {
                            // A null build is turned into an exception so that the catch below
                            // puts the ID back. There is no retry limit, so the ID returns to the
                            // end of the queue each time.
                            throw new System.Exception("Build Board Failed");
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError("Error Creating Level:" + levelId + "|" + e.ToString());

                        lock (this.mBatchBuildLevelIDs)
                        {
                            this.mBatchBuildLevelIDs.Add(levelId);
                        }
                    }

                    // The decrement comes after the try and catch, so a slot is freed whether the
                    // build worked or not.
                    System.Threading.Interlocked.Decrement(ref this.mThreadCount);
                });
            }
            yield return new WaitForSeconds(0.1f);
        }

        Debug.Log("<color=green>所有任务完成</color>");

        // Cleared only after the queue is empty and no worker is running.
        this.mCalculating = false;
    }


    #endregion


    #region 刷新关卡预览

    private void RefreshAllPreviews()
    {
        // Covers IDs 1 to 2999 only, and all of them in one frame. Only IDs with a level file get
        // a preview made.
        for (ushort levelId = 1; levelId < 3000; levelId++)
        {
            if (File.Exists("Assets/Resources/Levels/" + levelId + ".bytes"))
            {
                this.m_PreviewCreator.CreateLevelPreview(levelId, true);
            }
        }
    }

    #endregion

    #endregion

    #region Utility


    #region 快照和撤销

    void AddASnapshot()
    {
        // A no-op without a board. Each call appends the full current board state, and the list
        // has no size limit.
        if (this.mBoard == null)
        {
            return;
        }
        this.mSnapshotList.Add(this.mBoard.mBoardData.CreateSnapshot());
    }


    void Undo()
    {
        if (this.mBoard == null)
        {
            return;
        }
        // The last entry is the current state, so Undo loads the second-to-last and drops the
        // last. From [empty, drop A, drop B] it shows drop A and leaves two entries; the first
        // entry is never removed.
        if (this.mSnapshotList.Count > 1)
        {
            var previousSnapshot = this.mSnapshotList[this.mSnapshotList.Count - 2];
            this.mSnapshotList.RemoveAt(this.mSnapshotList.Count - 1);
            var data = new BoardData();
            data.LoadFromSnapshot(previousSnapshot);
            // Undo changes neither mDirty nor the preview image.
            this.mBoard.LoadBoardData(data, false);
        }
    }

    #endregion


    #endregion




    #region 输入事件处理函数


    public void OnDetailLogToggle(bool value)
    {
        // Reads the toggle itself rather than the parameter; when the toggle's change event calls
        // this, both hold the same value.
        AutomaticBoardBuilder.mDetailLog = this.m_DetailLogToggle.isOn;
    }

    /// <summary>
    /// 多线程检查关卡
    /// </summary>
    /// <returns></returns>
    IEnumerator CheckLevel(ushort beginLevel, ushort endLevel)
    {
        // A non-empty queue means a check is already running, so a second request is ignored.
        if (this.mCheckIDList.Count > 0)
        {
            yield break;
        }

        this.mCalculating = true;
        for (ushort i = beginLevel; i <= endLevel; i++)
        {
            // Only IDs that have a level file are queued; gaps in the range are skipped.
            if (File.Exists("Assets/Resources/Levels/" + i.ToString() + ".bytes"))
            {
                mCheckIDList.Add(i);
            }
        }

        // One worker at a time: levels are checked in order on a pool thread, while the coroutine
        // keeps the editor responsive.
        int threadCount = 1;
        while (mCheckIDList.Count > 0)
        {
            if (mThreadCount < threadCount)
            {
                this.mThreadCount++;
                System.Threading.ThreadPool.QueueUserWorkItem((state) =>
                {

                    // The ID is taken inside the worker. With one slot, the next worker starts
                    // only after this one has released the count.
                    ushort lvID = 0;
                    lock (mCheckIDList)
                    {
                        lvID = mCheckIDList[0];
                        mCheckIDList.RemoveAt(0);
                    }
                    string filePath = "Assets/Resources/Levels/" + lvID + ".bytes";
                    var data = BoardLoader.LoadBoardDataFromFile(lvID);
                    Debug.Log("检查关卡:" + lvID);
                    // A file that loads as null skips both steps, but the slot is still released.
                    if (data != null)
                    {
                        //检查是否需要求解
                        bool needCalculate = true;
                        try
                        {
                            //检查解题步骤   这种方式 可能会误杀(关卡随机选定方块) 
                            foreach (var item in data.mBoardMoves.mBlockMoveDataList)
                            {
                                for (int i = 0; i < item.mStep; i++)
                                {
                                    switch (item.mMoveDir)
                                    {
                                        case GlobalDefine.EMoveDir.Left:
                                            if (!data.TryBlockMoveLeft(item.mBlockID))
                                            {
                                                throw new Exception("解题步骤无效,重算:" + lvID);
                                            }
                                            break;
                                        case GlobalDefine.EMoveDir.Right:
                                            if (!data.TryBlockMoveRight(item.mBlockID))
                                            {
                                                throw new Exception("解题步骤无效,重算:" + lvID);
                                            }
                                            break;
                                        case GlobalDefine.EMoveDir.Up:
                                            if (!data.TryBlockMoveUp(item.mBlockID))
                                            {
                                                throw new Exception("解题步骤无效,重算:" + lvID);
                                            }
                                            break;
                                        case GlobalDefine.EMoveDir.Down:
                                            if (!data.TryBlockMoveDown(item.mBlockID))
                                            {
                                                throw new Exception("解题步骤无效,重算:" + lvID);
                                            }
                                            break;
                                        // An unknown direction also counts as an invalid solution.
                                        default:
                                            throw new Exception("解题步骤无效,重算:" + lvID);
                                    }
                                }
                            }

                            // After all moves, the exit cell must hold the red block, or the
                            // stored solution does not finish the level.
                            var redBlcok = data.GetRedBlock();
                            if (data.GetExitCell().mBlockID != redBlcok.BlockID)
                            {
                                throw new Exception("解题步骤无效,重算:" + lvID);
                            }

                            needCalculate = false;
                            Debug.Log("<color=green>关卡没问题" + lvID + "</color>");
                        }
                        //需要求解
                        catch (Exception e)
                        {
                            Debug.LogError(e.ToString());
                            needCalculate = true;
                        }

                        // Failures in solving or saving are only logged; the level stays as it was
                        // on disk, unless it had no solution.
                        try
                        {
                            if (needCalculate)
                            {
                                // The stored moves were played on data, so the board is read from
                                // its file again before it is solved.
                                data = BoardLoader.LoadBoardDataFromFile(lvID);
                                Debug.Log("开始算关卡:" + lvID);
                                List<BoardSnapshot> solvedMoves = new List<BoardSnapshot>();
                                if (AutomaticBoardBuilder.SolveBoard(data, solvedMoves) && solvedMoves.Count > 0)
                                {
                                    // The solver's snapshots replace the stored moves, and the
                                    // file is rewritten under the same ID.
                                    data.mBoardMoves = BoardMoves.CreateFromSnapshotList(solvedMoves);

                                    BinaryWriter writer = IOHelper.CreateFileStreamWriter("Assets/Resources/Levels/" + lvID + ".bytes", FileMode.Create);
                                    if (writer != null)
                                    {
                                        data.WriteToStream(writer);
                                        writer.Close();

                                        Debug.Log("<color=green>关卡重算完成:</color>" + lvID + " 步数:" + solvedMoves.Count);
                                        data = BoardLoader.LoadBoardDataFromFile(lvID);
                                    }
                                    else
                                    {
                                        throw new Exception("关卡重算保存失败:" + lvID);
                                    }

                                }
                                else
                                {
                                    //盘面无解 删除关卡
                                    File.Delete(filePath);
                                    // A board with no solution loses its file. The exception only
                                    // carries the log message to the catch below.
                                    throw new Exception("盘面无解,已删除:" + lvID);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.ToString());
                        }
                    }
                    this.mThreadCount--;
                });
            }
            yield return new WaitForSeconds(0.1f);
        }

        // The queue empties when the last worker takes its ID, so this waits for that worker
        // before clearing the flag.
        while (this.mThreadCount > 0)
        {
            yield return new WaitForSeconds(0.1f);
        }

        Debug.Log("<color=green>所有关卡检查完成</color>");
        this.mCalculating = false;
        // Clearing the queue lets the next check request start.
        this.mCheckIDList.Clear();
    }

    /// <summary>
    /// Queue of level IDs to check. The worker takes from it under a lock, and while it is not
    /// empty, CheckLevel refuses to start again.
    /// </summary>
    List<ushort> mCheckIDList = new List<ushort>();

    #region 回收站

    /// <summary>
    /// 回收关卡  加入到一个文件夹里面 
    /// </summary>
    /// <param name="firstID"></param>
    /// <param name="lastID"></param>
    /// <returns></returns>
    IEnumerator RecycleLevelFiles(ushort firstID, ushort lastID)
    {
        // The range is inclusive, with one level per frame; IDs with no file are skipped by
        // RecycleLevel.
        for (ushort i = firstID; i <= lastID; i++)
        {
            RecycleLevel(i);
            yield return null;
        }
        Debug.Log("<color=green>回收完成</color>");
    }


    void RecycleLevel(ushort levelID)
    {
        // Loads as null when there is no usable file, and then nothing is moved.
        var lv = BoardLoader.LoadBoardDataFromFile(levelID);
        if (lv != null)
        {
            // Files are grouped by column count, used block types and stored move count, as in
            // RecycledLevels/6/<types>/12/. The folder is under the working directory and outside
            // Assets, so the files are not part of Resources.
            string toPath = System.IO.Directory.GetCurrentDirectory() + "/RecycledLevels/" + lv.Col + "/" + lv.GetUsedBlockTypeString() + "/" + lv.mBoardMoves.mBlockMoveDataList.Count + "/";
            // The name comes from the current time. The loop picks a new name until it is unused,
            // and the level ID is not kept in the name.
            string toFileName = "level_" + System.DateTime.Now.ToBinary();
            while (File.Exists(toPath + toFileName))
            {
                toFileName = "level_" + System.DateTime.Now.ToBinary();
            }

            if (!System.IO.Directory.Exists(toPath))
            {
                System.IO.Directory.CreateDirectory(toPath);
            }

            string fromPath = "Assets/Resources/Levels/" + levelID.ToString() + ".bytes";

            // Copy, then delete, moves the file, so the level ID has no level file afterward.
            File.Copy(fromPath, toPath + toFileName);
            File.Delete(fromPath);
            Debug.Log("回收关卡：" + levelID);
        }
    }


    /// <summary>
    ///  比较现有关卡文件和LevelData.xml是否统一
    /// 
    /// </summary>
    /// <returns></returns>
    IEnumerator CheckLevelDataFindUsableLevelsInRecycledFolder()
    {
        // Walks every level in the static table. A level whose file is missing, or whose column
        // count, move count or used block types differ from the table, is recycled and then
        // refilled from the matching recycle folder.
        var iter = StaticData.StaticDataMgr.mInstance.mLevelDataMap.GetEnumerator();
        while (iter.MoveNext())
        {
            var levelData = iter.Current.Value;
            // This string and GetUsedBlockTypeString are compared below and also name the folders,
            // so the table entry and a recycled file meet only when both produce the same text.
            var blockTypeString = DataOfBoard.BoardData.GetCanUseBlockTypeStringFromLevelData(levelData.mUseBlockTyps);
            var lvData = BoardLoader.LoadBoardDataFromFile(iter.Current.Key);
            if (lvData == null || lvData.Col != levelData.mCol || lvData.mBoardMoves.mBlockMoveDataList.Count != levelData.mUnlockMoveCnt ||
                lvData.GetUsedBlockTypeString() != blockTypeString)
            {
                // A file that fails the check is filed under its own values, which differ from the
                // folder searched below. With no file, RecycleLevel does nothing.
                RecycleLevel(iter.Current.Key);

                //从回收站拿
                string fromPath = System.IO.Directory.GetCurrentDirectory() + "/RecycledLevels/" + levelData.mCol + "/" + blockTypeString + "/" + levelData.mUnlockMoveCnt + "/";


                if (System.IO.Directory.Exists(fromPath))
                {
                    var dirinfo = new System.IO.DirectoryInfo(fromPath);

                    var files = dirinfo.GetFiles();
                    if (files != null && files.Length > 0)
                    {
                        //找一个可用的
                        var newFile = files[0];
                        string toPath = "Assets/Resources/Levels/" + iter.Current.Key.ToString() + ".bytes";

                        //先删除旧的
                        if (System.IO.File.Exists(toPath))
                        {
                            System.IO.File.Delete(toPath);
                        }

                        newFile.CopyTo(toPath);
                        System.IO.File.Delete(newFile.FullName);

                        Debug.Log("回收站恢复关卡:" + iter.Current.Key);
                        // Waits a frame only after a restore; levels that need no change are all
                        // checked in one frame.
                        yield return null;
                    }
                }


            }
        }
        Debug.Log("<color=green>检查关卡数据并从回收站恢复完成</color>");
    }

    #endregion

    private static EBlockType[] GetExcludedTypes(StaticData.Data.LevelData levelData)
    {
        // Lowercased so that "H2" and "h2" match the same. An "all" anywhere returns null, which
        // the builder receives as no exclusion.
        string blockStr = levelData.mUseBlockTyps.ToLower();

        if (blockStr.Contains("all"))
        {
            return null;
        }
        List<EBlockType> excludedTypes = new List<EBlockType>();
        // Loops over the byte values from H_2 to SQ_2, and each type whose token is missing is
        // excluded. The string "H2,V3" becomes "h2,v3", which excludes H_3, H_4, V_2, V_4 and
        // SQ_2. Matching is by substring, so any text that contains "h2" counts.
        for (byte type = (byte)EBlockType.H_2; type <= (byte)EBlockType.SQ_2; type++)
        {
            switch (type)
            {
                case (byte)EBlockType.H_2:
                    if (!blockStr.Contains("h2"))
                    {
                        excludedTypes.Add((EBlockType)type);
                    }
                    break;
                case (byte)EBlockType.H_3:
                    if (!blockStr.Contains("h3"))
                    {
                        excludedTypes.Add((EBlockType)type);
                    }
                    break;
                case (byte)EBlockType.H_4:
                    if (!blockStr.Contains("h4"))
                    {
                        excludedTypes.Add((EBlockType)type);
                    }
                    break;
                case (byte)EBlockType.V_2:
                    if (!blockStr.Contains("v2"))
                    {
                        excludedTypes.Add((EBlockType)type);
                    }
                    break;
                case (byte)EBlockType.V_3:
                    if (!blockStr.Contains("v3"))
                    {
                        excludedTypes.Add((EBlockType)type);
                    }
                    break;
                case (byte)EBlockType.V_4:
                    if (!blockStr.Contains("v4"))
                    {
                        excludedTypes.Add((EBlockType)type);
                    }
                    break;
                case (byte)EBlockType.SQ_2:
                    if (!blockStr.Contains("sq2"))
                    {
                        excludedTypes.Add((EBlockType)type);
                    }
                    break;
            }
        }
        return excludedTypes.ToArray();
    }

    #endregion
}
