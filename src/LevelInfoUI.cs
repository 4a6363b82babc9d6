/*
 * Fills the in-game level header with a category name sprite chosen by language. Its left and
 * right buttons load the previous or next level through GameLogic.LoadLevel when IsLevelAvailable
 * allows it.
 */
using DataOfCategory;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

public class LevelInfoUI : MonoBehaviour
{
	private void Start()
	{
		ushort categoryID = GameLogic.mCurLevelData.mPack.mCategory.mCategoryID;
		// Any exception while fetching the sprite leaves the image empty instead of aborting
		// Start.
		try
		{
			if (StaticData.StringMgr.IsChinese)
			{
				this.m_CategoryNameImage.sprite = H.GetResourceSprite("CategoryName_" + categoryID + "_cn", "CategoryNameInGame");
			}
			else
			{
				this.m_CategoryNameImage.sprite = H.GetResourceSprite("CategoryName_" + categoryID + "_en", "CategoryNameInGame");
			}
		}
		catch
		{
			this.m_CategoryNameImage.sprite = null;
		}
		this.m_CategoryNameImage.SetNativeSize();
		// The left button is disabled for level ID 1 or below. The right button follows whether
		// the next level is available.
		if (GameLogic.mCurLevelData.LevelID <= 1)
		{
			this.m_LeftButton.interactable = false;
		}
		else
		{
			this.m_LeftButton.interactable = true;
		}
		if (LevelCategoryPackMgr.IsLevelAvailable((ushort)(GlobalData.sCurLevel + 1)))
		{
			this.m_RightButton.interactable = true;
		}
		else
		{
			this.m_RightButton.interactable = false;
		}
	}

	public void OnLeftButton()
	{
		ushort levelID = (ushort)(GlobalData.sCurLevel - 1);
		if (LevelCategoryPackMgr.IsLevelAvailable(levelID))
		{
			GameLogic.LoadLevel(levelID);
		}
	}

	public void OnRightButton()
	{
		ushort levelID = (ushort)(GlobalData.sCurLevel + 1);
		if (LevelCategoryPackMgr.IsLevelAvailable(levelID))
		{
			GameLogic.LoadLevel(levelID);
		}
	}

	public Image m_CategoryNameImage;

	public Button m_LeftButton;

	public Button m_RightButton;
}
