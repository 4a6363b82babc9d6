/*
 * Shows the pre-play intro for a level and switches the state machine to "Game" half a second
 * after entering. On entry it starts the music and fills the moves, level number, star and crown
 * displays from the saved level record. It also animates a hint marker from the red block. Start
 * hides the pause UI, shows the banner and starts PassLevelRewardMgr's task.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;

public class GS_Ready : LogicStateBase
{
	private void Start()
	{
		this.m_PauseUI.SetActive(false);
		AdManager.ShowBanner();
		PassLevelRewardMgr.StartTask();
	}

	private void Update()
	{
	}

	public override void OnStateEnter(string param)
	{
		SoundMgr.PlayMusic("Game", true);
		int count = GameLogic.mInstance.mBoard.mBoardData.mBoardMoves.mBlockMoveDataList.Count;
		this.m_CurMovesText.text = "0/" + count.ToString();
		// Shows the level's position within its category, counted from 1. For example, an mID of
		// 25 in a category starting at 21 shows 5.
		int levelNumber = 1 + (int)GameLogic.mCurLevelData.mData.mID - (int)GameLogic.mCurLevelData.mPack.mCategory.mStartLevelID;
		this.m_LevelText.text = levelNumber.ToString();
		int levelStars = DataOfCategory.LevelCategoryPackMgr.GetLevelStars(GameLogic.mCurLevelData.LevelID);
		// Stars 0 to levelStars-1 are lit, so 2 saved stars on a three-slot array lights the first
		// two.
		for (int i = 0; i < this.m_Stars.Length; i++)
		{
			if (i < levelStars)
			{
				this.m_Stars[i].SetActive(true);
			}
			else
			{
				this.m_Stars[i].SetActive(false);
			}
		}
		if (DataOfCategory.LevelCategoryPackMgr.GetLevelBest(GameLogic.mCurLevelData.LevelID))
		{
			this.m_MiddleStarBg.SetActive(false);
			this.m_Crown.SetActive(true);
		}
		else
		{
			this.m_MiddleStarBg.SetActive(true);
			this.m_Crown.SetActive(false);
		}
		// The help panel appears after 0.5 s, but only on level 5 and only while that level has no
		// saved stars.
		if (GameLogic.mCurLevelData.LevelID == 5 && DataOfCategory.LevelCategoryPackMgr.GetLevelStars(5) == 0)
		{
			EventMgr.DelayAction(delegate
			{
				this.m_HelpUI.SetActive(true);
			}, 0.5f);
		}
		else
		{
			this.m_HelpUI.SetActive(false);
		}
		base.Invoke("ChangeToGameState", 0.5f);
		this.m_RedblockMoveTip.SetActive(true);
		// The tip takes the red block's x and y, keeps its own z, and takes the block's world
		// scale. After a 1 s delay it slides 8 units right over 1 s, by which time
		// ChangeToGameState has already run at 0.5 s.
		Block redBlock = GameLogic.mInstance.mBoard.GetRedBlock();
		Vector3 position = this.m_RedblockMoveTip.transform.position;
		position.x = redBlock.transform.position.x;
		position.y = redBlock.transform.position.y;
		this.m_RedblockMoveTip.transform.position = position;
		this.m_RedblockMoveTip.transform.localScale = redBlock.transform.lossyScale;
		iTween.MoveBy(this.m_RedblockMoveTip, iTween.Hash(new object[]
		{
			"amount",
			new Vector3(8f, 0f, 0f),
			"time",
			1f,
			"delay",
			1f,
			"easetype",
			iTween.EaseType.easeInQuad
		}));
	}

	public override void OnStateExit(string param)
	{
	}

	private void OnEnable()
	{
		if (this.m_ReadyUI != null)
		{
			this.m_ReadyUI.SetActive(true);
		}
	}

	private void OnDisable()
	{
		if (this.m_ReadyUI != null)
		{
			this.m_ReadyUI.SetActive(false);
		}
	}

	private void ChangeToGameState()
	{
		this.mStateMachine.ChangeState("Game", "");
	}

	public GameObject m_ReadyUI;

	public Text m_LevelText;

	public Text m_CurMovesText;

	public GameObject[] m_Stars;

	public GameObject m_Crown;

	public GameObject m_MiddleStarBg;

	public GameObject m_PauseUI;

	public GameObject m_HelpUI;

	public GameObject m_RedblockMoveTip;
}
