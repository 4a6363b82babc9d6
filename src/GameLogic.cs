/*
 * Holds the board for the current level and the static level selection that survives scene loads.
 * LoadLevel stores the chosen level and reloads "Game". Start in the new scene then builds the
 * board and routes block drops through OnBlockPutDown, which raises an "OnBlockPutDown" event
 * tagged with the block and its axis. UpdateAndSaveCurLevelStarsAndBestMoves turns a finishing
 * move count into stars and saves them.
 */
using System;
using StaticData;
using UnityEngine;
using DataOfCategory;

public class GameLogic : LogicStateMachine
{
	protected override void Start()
	{
		base.Start();
		GameLogic.mEnterGameCount++;
		if (GameLogic.mCurLevelData != null)
		{
			this.CreateNewGame();
		}
		else
		{
			Debug.LogError("GameLogic.mCurLevelData==null");
		}
		// mUseMoveGuide is a one-shot flag, set by LoadLevel for levels 1 and 2 or by the tip
		// button. It shows the guide for this scene and is then cleared.
		this.m_MoveGuide.gameObject.SetActive(GameLogic.mUseMoveGuide);
		GameLogic.mUseMoveGuide = false;
		if (LevelCategoryPackMgr.GetLevelStars(GameLogic.mCurLevelData.LevelID) == 0)
		{
			this.mIsFirstInThisLevel = true;
		}
		EventMgr.FireEvent("UpdateOnlineRewardBtnPos", "Game");
	}

	public void CreateNewGame()
	{
		if (this.mBoard != null)
		{
			UnityEngine.Object.Destroy(this.mBoard.gameObject);
		}
		this.mBoard = BoardLoader.LoadBoardFromResources(GameLogic.mCurLevelData.mData.mID, true);
		this.mBoard.transform.position = this.m_BoardCreatePosition.transform.position;
		BlockPicker.Init(new BlockPickerEventHandler(this.OnBlockPutDown));
		BlockPicker.SetBoard(this.mBoard);
		// Dragging stays off after the board is built, and GS_Game turns it on when its state is
		// entered.
		BlockPicker.Enabled = false;
		SoundMgr.PlaySoundEffect("GameStart", 1f);
	}

	private void OnBlockPutDown(BlockDragInfo dragInfo, byte atRow, byte atCol)
	{
		// Builds the tag GS_Game uses to merge repeated drags: block 4 moved across rows gives
		// "4|v", across columns "4|h", and a drop in place gives just "4".
		string putdownParam = dragInfo.mFromBlock.mBlockData.BlockID.ToString();
		if (dragInfo.mFromRow != atRow)
		{
			putdownParam += "|v";
		}
		else if (dragInfo.mFromCol != atCol)
		{
			putdownParam += "|h";
		}
		EventMgr.FireEvent("OnBlockPutDown", putdownParam);
	}

	public static void LoadLevel(ushort levelID)
	{
		if (levelID == 1 || levelID == 2)
		{
			GameLogic.mUseMoveGuide = true;
		}
		if (!LevelCategoryPackMgr.mLevelDic.ContainsKey(levelID))
		{
			Debug.LogError("No level id equals " + levelID + " in Level.xml");
			return;
		}
		// Static fields persist across LoadScene, so they are set first for the new scene's Start
		// to read.
		GlobalData.sCurLevel = levelID;
		GameLogic.mCurLevelData = LevelCategoryPackMgr.mLevelDic[levelID];
		UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
	}

	public void UpdateAndSaveCurLevelStarsAndBestMoves(int moves)
	{
		if (GameLogic.mCurLevelData != null)
		{
			this.mCurPlayIsBestMoves = false;
			this.mCurPlayStars = 0;
			int solutionMoves = this.mBoard.mBoardData.mBoardMoves.mBlockMoveDataList.Count;
			// For a 10-move solution, 10 or fewer moves earns 3 stars and best, 11 or 12 earns 3
			// stars, 13 to 15 earns 2, and 16 or more earns 1.
			if (moves <= solutionMoves + 2)
			{
				this.mCurPlayStars = 3;
				if (moves <= solutionMoves)
				{
					this.mCurPlayIsBestMoves = true;
				}
			}
			else if (moves <= solutionMoves + 5)
			{
				this.mCurPlayStars = 2;
			}
			else
			{
				this.mCurPlayStars = 1;
			}
			LevelCategoryPackMgr.SetLevelStars(GameLogic.mCurLevelData.LevelID, this.mCurPlayStars, moves, this.mCurPlayIsBestMoves, true);
		}
	}

	private void Awake()
	{
		GameLogic.mInstance = this;
	}

	private void OnDestroy()
	{
		GameLogic.mInstance = null;
	}

	public static GameLogic mInstance;

	public static int mEnterGameCount = 0;

	public static bool mUseMoveGuide = false;

	[HideInInspector]
	public EGameResult mGameResult;

	[HideInInspector]
	public static Level mCurLevelData = null;

	[HideInInspector]
	public Board mBoard;

	public Transform m_BoardCreatePosition;

	public MoveGuide m_MoveGuide;

	public int mCurPlayStars = 0;

	public bool mCurPlayIsBestMoves = false;

	public int mUsedMovesWhenFinish = 0;

	[HideInInspector]
	public bool mIsFirstInThisLevel = false;
}
