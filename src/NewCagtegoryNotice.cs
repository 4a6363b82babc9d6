/*
 * Shows a banner with the category's name image on the first visit to a category, and hides it
 * after 2 seconds. A first visit means the current level is the category's first level and has no
 * stars yet. The image is looked up by category ID with a language suffix. When no sprite is
 * found, the banner stays hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewCagtegoryNotice : MonoBehaviour
{

    public GameObject m_Belt;
    public Image m_CategoryName;

    void Start()
    {
        m_Belt.SetActive(false);
        if (GameLogic.mCurLevelData == null)
            return;
        if (GameLogic.mCurLevelData.mPack.mCategory.mStartLevelID == GameLogic.mCurLevelData.mData.mID && GameLogic.mCurLevelData.mStarCount == 0)
        {
            ushort categoryID = GameLogic.mCurLevelData.mPack.mCategory.mCategoryID;
            if (StaticData.StringMgr.IsChinese)
                m_CategoryName.sprite = H.GetResourceSprite("CategoryName_" + categoryID + "_cn", "CategoryNameForNotice");
            else
                m_CategoryName.sprite = H.GetResourceSprite("CategoryName_" + categoryID + "_en", "CategoryNameForNotice");

            // No sprite means no banner and no scheduled Hide.
            if (m_CategoryName.sprite != null)
            {
                m_CategoryName.SetNativeSize();

                m_Belt.SetActive(true);
                Invoke("Hide", 2f);
            }
        }
    }

    void Hide()
    {
        m_Belt.SetActive(false);
    }
}
