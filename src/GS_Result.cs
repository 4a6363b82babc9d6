/*
 * Runs the screen shown after a level ends. On a win it may show an interstitial depending on the
 * level ID, reports the outcome to UmengMgr, and plays ProcessWinUI. That timed sequence fades in
 * the backdrop, drops the panel, and reveals stars, move figures and crown. It then offers a
 * shake-for-gift panel, a watch-ad panel or an automatic advance. The gift panel's close action
 * and the ad reward both start StartAutoNextLevel, and Restart, Menu and Next each slide the panel
 * up for 0.2 s and then act after the same delay.
 */
using System.Collections;
using System.Collections.Generic;
using DataOfCategory;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

public class GS_Result : LogicStateBase
{

	private void Start()
	{
	}

	private void OnEnable()
	{
		// The shake handler exists only while this component is enabled, so shakes at other times
		// do not open the gift.
		EventMgr.AddEventHandler("ShakePhoneEvent", new EventCallBack(this.OnShakePhone));
		this.m_Win_OpenGiftPanel.SetActive(false);
		this.m_Win_AutoNextLevelProgress.value = 0f;
	}

	private void OnDisable()
	{
		if (this.m_ResultUI_Win != null)
		{
			this.m_ResultUI_Win.SetActive(false);
		}
		if (this.m_ResultUI_Lose != null)
		{
			this.m_ResultUI_Lose.SetActive(false);
		}
		EventMgr.RemoveEventHandler("ShakePhoneEvent", new EventCallBack(this.OnShakePhone));
		if (this.mSendBeginPage)
		{
			UmengMgr.PageEnd("Result");
		}
	}

	public override void OnStateEnter(string param)
	{
		SoundMgr.StopMusic(true);
		if (GameLogic.mInstance.mGameResult == EGameResult.Win)
		{
			// Interstitial cadence by level ID: levels 6 to 12 on multiples of 3 (6, 9, 12),
			// levels 13 to 19 on even IDs (14, 16, 18), and every win above 20. Levels up to 5
			// show none.
			if (GameLogic.mCurLevelData.LevelID <= 12 && GameLogic.mCurLevelData.LevelID > 5)
			{
				if (GameLogic.mCurLevelData.LevelID % 3 == 0)
				{
					AdManager.ShowInterstitial(null);
				}
			}
			else if (GameLogic.mCurLevelData.LevelID > 12 && GameLogic.mCurLevelData.LevelID < 20)
			{
				if (GameLogic.mCurLevelData.LevelID % 2 == 0)
				{
					AdManager.ShowInterstitial(null);
				}
			}
			else if (GameLogic.mCurLevelData.LevelID > 20)
			{
				AdManager.ShowInterstitial(null);
			}
			this.m_ResultUI_Win.SetActive(true);
			base.StartCoroutine(this.ProcessWinUI());
			Debug.Log("Win");
			if (GameLogic.mInstance.mCurPlayIsBestMoves)
			{
				UmengMgr.FinishLevel("leve_" + GameLogic.mCurLevelData.mData.mID);
			}
			else
			{
				UmengMgr.FailedLevel("leve_" + GameLogic.mCurLevelData.mData.mID);
			}
		}
		else
		{
			this.m_ResultUI_Lose.SetActive(true);
			base.StartCoroutine(this.ProcessFailedUI(param));
			SoundMgr.PlaySoundEffect("Lose", 1f);
			Debug.Log("Lose");
		}
	}

	public override void OnStateExit(string param)
	{
		this.m_ResultUI_Win.SetActive(false);
		this.m_ResultUI_Lose.SetActive(false);
	}

	private IEnumerator ProcessFailedUI(string reason)
	{
		yield return null;
		yield break;
	}

	private IEnumerator ProcessWinUI()
	{
		// Clears glows from an earlier run. Each star glow created below is added here so the gift
		// panel can hide and restore it.
		this.m_Win_NeedToHideWhenOpenGift.Clear();
		int starCount = GameLogic.mInstance.mCurPlayStars;
		bool isBest = GameLogic.mInstance.mCurPlayIsBestMoves;
		if (isBest)
		{
			this.m_Win_Title_Perfect.SetActive(true);
			this.m_Win_Title_Passed.SetActive(false);
		}
		else
		{
			this.m_Win_Title_Perfect.SetActive(false);
			this.m_Win_Title_Passed.SetActive(true);
		}
		Color bgColor = this.m_Win_BlackBg.color;
		bgColor.a = 0f;
		this.m_Win_BlackBg.color = bgColor;
		for (int j = 0; j < this.m_Win_Stars.Length; j++)
		{
			this.m_Win_Stars[j].SetActive(false);
			this.m_Win_Stars[j].transform.localScale = Vector3.one;
		}
		this.m_Win_Crown.SetActive(false);
		this.m_Win_Crown.transform.localScale = Vector3.one;
		this.m_Win_MovesText.text = GameLogic.mInstance.mUsedMovesWhenFinish.ToString();
		this.m_Win_BestText.text = GameLogic.mCurLevelData.mBestPlayMoves.ToString();
		this.m_Win_PerfectText.text = GameLogic.mInstance.mBoard.mBoardData.mUseSteps.ToString();
		this.m_Win_Moves.SetActive(false);
		this.m_Win_Best.SetActive(false);
		this.m_Win_Perfect.SetActive(false);
		foreach (GameObject button in this.m_Win_BottomButtons)
		{
			button.SetActive(false);
		}
		this.m_Win_AutoNextLevelProgress.value = 0f;
		this.m_Win_ShakeGiftPanel.SetActive(false);
		this.m_Win_OpenGiftPanel.SetActive(false);
		this.m_Win_WatchAdPanel.SetActive(false);
		// Vector3.zero marks the rest position as not yet captured, so it is recorded once. The
		// panel then starts 10 units above it and slides back down after the fade.
		if (this.mWinPanelInitPos == Vector3.zero)
		{
			this.mWinPanelInitPos = this.m_Win_Panel.transform.position;
		}
		this.m_Win_Panel.transform.position = this.mWinPanelInitPos + Vector3.up * 10f;
		bgColor = this.m_Win_BlackBg.color;
		// Alpha rises by deltaTime each frame, so the backdrop reaches 0.9 in about 0.9 s and is
		// then set to exactly 0.9.
		while (bgColor.a < 0.9f)
		{
			bgColor.a += Time.deltaTime;
			this.m_Win_BlackBg.color = bgColor;
			yield return null;
		}
		bgColor.a = 0.9f;
		this.m_Win_BlackBg.color = bgColor;
		GameLogic.mInstance.mBoard.SetExitLightVisible(false);
		EffectCreator.CreateEffect("Win");
		iTween.MoveTo(this.m_Win_Panel, this.mWinPanelInitPos, 0.5f);
		yield return new WaitForSeconds(0.5f);
		SoundMgr.PlaySoundEffect("GameWin", 1f);
		List<GameObject> sortedShowStars = new List<GameObject>();
		// Slots are chosen so the shown stars stay centred: 1 star uses the middle slot, 2 use
		// outer slots 0 and 2, and 3 use all. Any other count shows none.
		if (starCount == 1)
		{
			sortedShowStars.Add(this.m_Win_Stars[1]);
		}
		else if (starCount == 2)
		{
			sortedShowStars.Add(this.m_Win_Stars[0]);
			sortedShowStars.Add(this.m_Win_Stars[2]);
		}
		else if (starCount == 3)
		{
			sortedShowStars.Add(this.m_Win_Stars[0]);
			sortedShowStars.Add(this.m_Win_Stars[1]);
			sortedShowStars.Add(this.m_Win_Stars[2]);
		}
		int starIdx = 0;
		foreach (GameObject star in sortedShowStars)
		{
			star.SetActive(true);
			GameObject glowObj = EffectCreator.CreateEffect("StarGlow");
			Vector3 pos = star.transform.position;
			pos.z -= 0.5f;
			glowObj.transform.position = pos;
			this.m_Win_NeedToHideWhenOpenGift.Add(glowObj);
			starIdx++;
			SoundMgr.PlaySoundEffect("StarShow" + starIdx, 1f);
			yield return new WaitForSeconds(0.3f);
		}
		yield return new WaitForSeconds(0.3f);
		this.m_Win_Moves.SetActive(true);
		yield return new WaitForSeconds(0.1f);
		this.m_Win_Best.SetActive(true);
		yield return new WaitForSeconds(0.1f);
		this.m_Win_Perfect.SetActive(true);
		// On a best-moves win the crown appears and the middle star, slot 1, is hidden, so the
		// crown takes its place.
		if (isBest)
		{
			yield return new WaitForSeconds(0.3f);
			this.m_Win_Crown.SetActive(true);
			this.m_Win_Stars[1].SetActive(false);
			SoundMgr.PlaySoundEffect("CrownShow", 1f);
			yield return new WaitForSeconds(0.1f);
		}
		else
		{
			SoundMgr.PlaySoundEffect("Lose", 1f);
		}
		yield return new WaitForSeconds(0.3f);
		foreach (GameObject button in this.m_Win_BottomButtons)
		{
			button.SetActive(true);
		}
		PassLevelRewardMgr.OnNewLevelPassed();
		// With a rewarded ad ready, or in the editor, sCurLevel values divisible by 5 get the
		// shake-gift panel and others get the watch-ad panel. Each panel rises 5 units over 0.2 s
		// after a 1 s pause. With no ad, only a best-moves win auto-advances.
		if (AdManager.IsAwardedAdValid() || Application.isEditor)
		{
			if (GlobalData.sCurLevel % 5 == 0)
			{
				yield return new WaitForSeconds(1f);
				this.m_Win_ShakeGiftPanel.SetActive(true);
				Vector3 targetPos = this.m_Win_ShakeGiftPanel.transform.position;
				this.m_Win_ShakeGiftPanel.transform.position = targetPos + new Vector3(0f, -5f, 0f);
				iTween.MoveTo(this.m_Win_ShakeGiftPanel, iTween.Hash(new object[]
				{
					"position",
					targetPos,
					"time",
					0.2f
				}));
			}
			else
			{
				yield return new WaitForSeconds(1f);
				this.m_Win_WatchAdPanel.SetActive(true);
				Vector3 targetPos = this.m_Win_WatchAdPanel.transform.position;
				this.m_Win_WatchAdPanel.transform.position = targetPos + new Vector3(0f, -5f, 0f);
				iTween.MoveTo(this.m_Win_WatchAdPanel, iTween.Hash(new object[]
				{
					"position",
					targetPos,
					"time",
					0.2f
				}));
			}
		}
		else if (isBest)
		{
			yield return new WaitForSeconds(1f);
			base.StartCoroutine(this.StartAutoNextLevel());
		}
		// PageBegin is sent at the very end. mSendBeginPage lets OnDisable send the matching
		// PageEnd only if the sequence got this far.
		UmengMgr.PageBegin("Result");
		this.mSendBeginPage = true;
		yield break;
	}

	private void PlayCloseWinPanelAnimation(float animTime)
	{
		// Until ProcessWinUI has captured the rest position, the panel is left where it is.
		if (this.mWinPanelInitPos == Vector3.zero)
		{
			return;
		}
		iTween.MoveTo(this.m_Win_Panel, iTween.Hash(new object[]
		{
			"position",
			this.mWinPanelInitPos + new Vector3(0f, 10f, 0f),
			"time",
			animTime,
			"easetype",
			iTween.EaseType.easeInQuad
		}));
	}

	public void OnRestartBtn()
	{
		this.PlayCloseWinPanelAnimation(0.2f);
		EventMgr.DelayAction(delegate
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
		}, 0.2f);
	}

	public void OnMainMenuBtn()
	{
		this.PlayCloseWinPanelAnimation(0.2f);
		EventMgr.DelayAction(delegate
		{
			MenuMgr.mReturnFromGame = true;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
		}, 0.2f);
	}

	public void OnNextBtn()
	{
		ushort nextLevel = (ushort)(GlobalData.sCurLevel + 1);
		if (LevelCategoryPackMgr.IsLevelAvailable(nextLevel))
		{
			this.PlayCloseWinPanelAnimation(0.2f);
			EventMgr.DelayAction(delegate
			{
				GameLogic.LoadLevel(nextLevel);
			}, 0.2f);
		}
		else
		{
			this.OnMainMenuBtn();
		}
	}

	public void OnShakePhone(object param)
	{
		// Once the open-gift panel shows, further shakes or taps do nothing. Opening it hides the
		// star glows and replaces the shake panel. Its close action restores the glows and starts
		// the auto-advance countdown.
		if (!this.m_Win_OpenGiftPanel.activeInHierarchy)
		{
			SoundMgr.PlaySoundEffect("ShakePhone", 1f);
			this.m_Win_OpenGiftPanel.SetActive(true);
			this.m_Win_ShakeGiftPanel.SetActive(false);
			foreach (GameObject hideObj in this.m_Win_NeedToHideWhenOpenGift)
			{
				hideObj.SetActive(false);
			}
			OpenGiftPanel.mActionWhenClose = delegate
			{
				foreach (GameObject hideObj in this.m_Win_NeedToHideWhenOpenGift)
				{
					hideObj.SetActive(true);
				}
				base.StartCoroutine(this.StartAutoNextLevel());
			};
		}
	}

	public void OnClickShakePhonePanel()
	{
		this.OnShakePhone(null);
	}

	private IEnumerator StartAutoNextLevel()
	{
		this.m_Win_AutoNextLevelProgress.value = 0f;
		// Advances only when a next level exists and the play used best moves. The slider gains
		// deltaTime/3 per frame, so it fills in about 3 s before OnNextBtn runs.
		if (LevelCategoryPackMgr.IsLevelAvailable((ushort)(GlobalData.sCurLevel + 1)) && GameLogic.mInstance.mCurPlayIsBestMoves)
		{
			while (this.m_Win_AutoNextLevelProgress.value < 1f)
			{
				this.m_Win_AutoNextLevelProgress.value += Time.deltaTime / GS_Result.mAutoNextLevelDelayTime;
				yield return null;
			}
			this.OnNextBtn();
		}
		yield break;
	}

	public void OnClickWatchVideoGetBonusBtn()
	{
		if (AdManager.IsAwardedAdValid() || Application.isEditor)
		{
			// The reward grants one tip and hides the panel. On a best-moves win it also starts
			// the auto-advance.
			AdManager.ShowAwardedAd(delegate
			{
				GlobalData.AddTipItem(1, GlobalDefine.EItemSource.WatchAd);
				this.m_Win_WatchAdPanel.SetActive(false);
				if (GameLogic.mInstance.mCurPlayIsBestMoves)
				{
					base.StartCoroutine(this.StartAutoNextLevel());
				}
			}, null, false);
		}
	}

	public GameObject m_ResultUI_Win;

	public GameObject m_Win_Title_Perfect;

	public GameObject m_Win_Title_Passed;

	public Image m_Win_BlackBg;

	public GameObject m_Win_Panel;

	public GameObject[] m_Win_Stars;

	public GameObject m_Win_Crown;

	public GameObject m_Win_Moves;

	public Text m_Win_MovesText;

	public GameObject m_Win_Best;

	public Text m_Win_BestText;

	public GameObject m_Win_Perfect;

	public Text m_Win_PerfectText;

	public GameObject[] m_Win_BottomButtons;

	public Slider m_Win_AutoNextLevelProgress;

	private const float mAutoNextLevelDelayTime = 3f;

	public GameObject m_Win_ShakeGiftPanel;

	public GameObject m_Win_OpenGiftPanel;

	public List<GameObject> m_Win_NeedToHideWhenOpenGift = new List<GameObject>();

	public GameObject m_Win_WatchAdPanel;

	private Vector3 mWinPanelInitPos = Vector3.zero;

	public GameObject m_ResultUI_Lose;

	private bool mSendBeginPage = false;
}
