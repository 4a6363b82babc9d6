/*
 * Drives the play phase of a level: it enables block dragging, counts each "OnBlockPutDown" event
 * as a move against the length of the board's solution move list, and switches to the "Result"
 * state on a win. Each counted drop stores a BoardSnapshot in mHistoryList, which starts with the
 * initial board, and Undo rebuilds the board from the entry before the last. Win scoring is handed
 * to GameLogic, whose fields the result screen reads later. Restart and tip reload the "Game"
 * scene, which discards all of this state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DataOfBoard;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

public class GS_Game : LogicStateBase
{
	private void Awake()
	{
		GS_Game.mInstance = this;
	}

	private void OnDestroy()
	{
		GS_Game.mInstance = null;
	}

	private void Update()
	{
	}

	/// <summary>
	/// The first snapshot is the start board. Undo only acts when there are two or more entries, so
	/// this entry remains the bottom of the history.
	/// </summary>
	public override void OnStateEnter(string param)
	{
		BlockPicker.Enabled = true;
		this.mHistoryList.Add(GameLogic.mInstance.mBoard.mBoardData.CreateSnapshot());
		MoveGuide.Init(GameLogic.mInstance.mBoard);
		UmengMgr.StartLevel("leve_" + GameLogic.mCurLevelData.mData.mID);
	}

	private void OnEnable()
	{
		if (this.m_GameUI != null)
		{
			this.m_GameUI.SetActive(true);
		}
		EventMgr.AddEventHandler("OnBlockPutDown", new EventCallBack(this.OnBlockPutDown));
		BlockPicker.Enabled = true;
		// The page-begin call is delayed by one second. mSendBeginPage records that it ran, so
		// OnDisable sends PageEnd only when a begin was sent.
		base.Invoke("SendBeginPage", 1f);
	}

	private void SendBeginPage()
	{
		UmengMgr.PageBegin("Game");
		this.mSendBeginPage = true;
	}

	public override void OnStateExit(string param)
	{
		this.mHistoryList.Clear();
	}

	private void OnDisable()
	{
		if (this.m_GameUI != null)
		{
			this.m_GameUI.SetActive(false);
		}
		EventMgr.RemoveEventHandler("OnBlockPutDown", new EventCallBack(this.OnBlockPutDown));
		BlockPicker.Enabled = false;
		if (this.mSendBeginPage)
		{
			UmengMgr.PageEnd("Game");
		}
	}

	private void OnGameWin()
	{
		Debug.Log("Game Win");
		GameLogic.mInstance.mGameResult = EGameResult.Win;
		GameLogic.mInstance.mUsedMovesWhenFinish = this.mCurMoves;
		BlockPicker.Enabled = false;
		GameLogic.mInstance.UpdateAndSaveCurLevelStarsAndBestMoves(this.mCurMoves);
		GlobalData.OnLevelPassed(GameLogic.mCurLevelData.LevelID);
		// The result, the move count and the saved stars are all set before the coroutine switches
		// to "Result", whose screen reads mCurPlayStars, mCurPlayIsBestMoves and
		// mUsedMovesWhenFinish.
		base.StartCoroutine(this._OnGameWinAnimProcess());
		SoundMgr.PlaySoundEffect("GameResult", 1f);
		PluginUtil.TouchFeedBack();
	}

	private IEnumerator _OnGameWinAnimProcess()
	{
		GameObject redblockObj = GameLogic.mInstance.mBoard.GetRedBlock().gameObject;
		Vector3 destPos = redblockObj.transform.position + new Vector3(5f, 0f, 0f);
		Vector3 curPos = redblockObj.transform.position;
		// Slides the red block 5 units right at 10 units per second, about half a second of
		// frames, before changing state.
		while (curPos.x < destPos.x)
		{
			curPos.x += 10f * Time.deltaTime;
			redblockObj.transform.position = curPos;
			yield return null;
		}
		this.mStateMachine.ChangeState("Result", "");
		yield break;
	}

	private void OnGameLose()
	{
		Debug.Log("Game Lose");
		BlockPicker.Enabled = false;
		GameLogic.mInstance.mGameResult = EGameResult.Lose;
		this.mStateMachine.ChangeState("Result", "");
		SoundMgr.PlaySoundEffect("GameResult", 1f);
	}

	/// <summary>
	/// The parameter is the tag built by GameLogic.OnBlockPutDown: a block ID with an optional "|v"
	/// or "|h" axis suffix, for example "3|h".
	/// </summary>
	private void OnBlockPutDown(object param)
	{
		BoardSnapshot boardSnapshot = GameLogic.mInstance.mBoard.mBoardData.CreateSnapshot();
		string putdownParam = (string)param;
		// A drop is not counted as a move if the board equals the last snapshot, or if it repeats
		// the same block and axis tag as the previous counted drop. Consecutive drags of one block
		// along one axis therefore count once. The last history entry then takes the board as it is,
		// and the red block on the exit still wins.
		if (this.mHistoryList.Count > 0 && (this.mHistoryList[this.mHistoryList.Count - 1].IsEqual(boardSnapshot) || this.mLastPutdownParam == putdownParam))
		{
			this.mHistoryList[this.mHistoryList.Count - 1] = boardSnapshot;
			if (GameLogic.mInstance.mBoard.mBoardData.GetRedBlock().HasCell(GameLogic.mInstance.mBoard.mBoardData.GetExitCell()))
			{
				this.OnGameWin();
			}
			return;
		}
		this.mLastPutdownParam = putdownParam;
		this.mCurMoves++;
		this.UpdateMovesText();
		this.mHistoryList.Add(boardSnapshot);
		if (GameLogic.mInstance.mBoard.mBoardData.GetRedBlock().HasCell(GameLogic.mInstance.mBoard.mBoardData.GetExitCell()))
		{
			this.OnGameWin();
		}
		else if (this.mCurMoves > GameLogic.mInstance.mBoard.mBoardData.mBoardMoves.mBlockMoveDataList.Count)
		{
			// Fires on every counted move beyond the solution length. With a 7-move list it fires
			// at moves 8, 9 and so on, but not on a winning move.
			EventMgr.FireEvent("MoveCountOverBestMoves", null);
		}
	}

	private void UpdateMovesText()
	{
		this.m_CurMovesText.text = this.mCurMoves.ToString() + "/" + GameLogic.mInstance.mBoard.mBoardData.mBoardMoves.mBlockMoveDataList.Count;
	}

	public void OnPauseBtn()
	{
		if (!this.m_PauseUI.activeInHierarchy)
		{
			this.m_PauseUI.SetActive(true);
		}
	}

	public void OnUseTipBtn()
	{
		// Ignored while the guide is showing. If a held tip item is spent, the scene reloads with
		// mUseMoveGuide set so GameLogic.Start shows the guide. Otherwise a watched rewarded ad
		// grants one tip without reloading.
		if (MoveGuide.IsActive())
		{
			return;
		}
		if (GlobalData.UseTipItem())
		{
			GameLogic.mUseMoveGuide = true;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
		}
		else if (AdManager.IsAwardedAdValid())
		{
			AdManager.ShowAwardedAd(delegate
			{
				GlobalData.AddTipItem(1, GlobalDefine.EItemSource.WatchAd);
			}, null, false);
		}
	}

	public void OnRestartBtn()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
	}

	public void OnUndoBtn()
	{
		if (GameLogic.mInstance.m_MoveGuide.gameObject.activeInHierarchy)
		{
			Debug.Log("提示模式不能回退");
			return;
		}
		if (this.mHistoryList.Count > 1)
		{
			// With history [start, A, B], the board is rebuilt from A and the list becomes [start,
			// A].
			BoardSnapshot boardSnapshot = this.mHistoryList[this.mHistoryList.Count - 2];
			this.mHistoryList.RemoveAt(this.mHistoryList.Count - 1);
			BoardData boardData = BoardData.CreateFromSnapshot(boardSnapshot);
			// The live board's solution move list and mUseSteps are carried over, because
			// UpdateMovesText and the result screen read them.
			boardData.mBoardMoves = GameLogic.mInstance.mBoard.mBoardData.mBoardMoves;
			boardData.mUseSteps = GameLogic.mInstance.mBoard.mBoardData.mUseSteps;
			GameLogic.mInstance.mBoard.LoadBoardData(boardData, false);
			GameLogic.mInstance.mBoard.OnBlockPutDown(null);
			// The move count falls by one but never below zero. Clearing mLastPutdownParam lets
			// the next drag of the same block along the same axis count as a new move.
			this.mCurMoves = Mathf.Max(0, this.mCurMoves - 1);
			this.mLastPutdownParam = "";
			this.UpdateMovesText();
		}
	}

	public void OnTakeScreenShot()
	{
		ScreenCapture.Take("SC_" + DateTime.Now.ToString("yyyyMMddHHmmss"));
	}

	public static GS_Game mInstance;

	public GameObject m_GameUI;

	public GameObject m_PauseUI;

	public Text m_CurMovesText;

	private int mCurMoves = 0;

	private int mLevelBestMoves = 0;

	private bool mSendBeginPage = false;

	private List<BoardSnapshot> mHistoryList = new List<BoardSnapshot>();

	private string mLastPutdownParam = "";
}
