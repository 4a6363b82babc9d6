/*
 * Shows one page of a pack. It builds a 3 by 4 grid of LevelIcon children once, binds the pack's
 * levels to them in order, and marks the next level to play with a glow. Previews are filled in
 * later, one icon per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PackBox : MonoBehaviour {
    
    public Image m_LevelIconFrame;

    [HideInInspector]
    public List<LevelIcon> mLevelIcons = new List<LevelIcon>();

    private DataOfCategory.Pack mPack;
    public Text m_NeedStarsToUnlockText;
    public Button m_WatchAdButton;

    public GameObject m_CurLevelGlow;
    // Use this for initialization
    void Start () {
	}

    private void CreateLevelIcons()
    {
        if(mLevelIcons.Count > 0)
        {
            return;
        }

        //Create level icons
        GameObject levelIconPrefab = H.GetResource("LevelIcon", "Prefabs/Category") as GameObject;
        RectTransform iconRectTrans = levelIconPrefab.transform as RectTransform;
        float width = iconRectTrans.rect.width;
        float height = iconRectTrans.rect.height;

        RectTransform backgroundRectTrans = (m_LevelIconFrame.transform as RectTransform);
        float bgWidth = backgroundRectTrans.rect.width;
        float bgHeight = backgroundRectTrans.rect.height;

        // Cell sizes leave 10-unit gaps, with 4 columns and 5 gaps across and 3 rows and 4 gaps
        // down; a 450-wide frame gives (450 - 50) / 4 = 100 per column.
        float actualColumnSize = (bgWidth - 10 * 5) / 4;
        float actualRowSize = (bgHeight - 10 * 4) / 3;

        // One uniform scale keeps the prefab's aspect: a 200 by 200 prefab in 100 by 120 cells
        // gets 0.5.
        float scale = Mathf.Min(actualColumnSize / width, actualRowSize / height);

        m_CurLevelGlow.transform.localScale = Vector3.one * scale;

        int index = 0;
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                GameObject iconNode = Instantiate(levelIconPrefab);
                iconNode.name = "LevelIcon_" + i + "_" + j;
                RectTransform iconTrans = iconNode.transform as RectTransform;
                iconTrans.SetParent(m_LevelIconFrame.transform);
                Vector3 iconPos = Vector3.zero;
                // Cell centres, with y negative downward: column 0 with 100-wide cells sits at x
                // 60, and row 1 with 120-high rows sits at y -200.
                iconPos.x = (j + 1) * 10 + (j + 0.5f) * actualColumnSize;
                iconPos.y = -(i + 1) * 10 - (i + 0.5f) * actualRowSize;
                iconTrans.anchoredPosition3D = iconPos;
                iconTrans.localScale = Vector3.one * scale;

                LevelIcon LevelIconComp = iconNode.GetComponent<LevelIcon>();
                LevelIconComp.mIndexInPack = index;
                LevelIconComp.m_LevelNumber.text = (index + 1).ToString();
                mLevelIcons.Add(LevelIconComp);
                index++;
            }
        }
    }

    public void LoadPack(DataOfCategory.Pack pack)
    {
        m_CurLevelGlow.SetActive(false);

        if (mLevelIcons.Count == 0)
        {
            CreateLevelIcons();
        }

        mPack = pack;

        int i = 0;
        // Levels fill icons in list order, so a pack needs at most 12 levels; icons past the level
        // count keep what they showed before.
        foreach (var iter in pack.mLevelList)
        {
            mLevelIcons[i].LoadLevelInfo(iter);
            // The next level is one past the category's passed count; only the icon matching it
            // gets the glow, which moves to first sibling so it draws before the other children.
            if (iter.mData.mID == GlobalData.GetCurPassedLevelForCategory(mPack.mCategory.mCategoryID) + 1)
            {
                m_CurLevelGlow.SetActive(true);
                RectTransform trans = m_CurLevelGlow.transform as RectTransform;
                trans.anchoredPosition3D = (mLevelIcons[i].transform as RectTransform).anchoredPosition3D;
                trans.SetAsFirstSibling();
            }
            i++;
        }       
    }

    public void UpdateLevelIconPreviews()
    {
        StartCoroutine(_UpdateLevelIconPreviews());
    }

    IEnumerator _UpdateLevelIconPreviews()
    {
        foreach(var levelIcon in mLevelIcons)
        {
            // Yielding first spreads preview creation to one icon per frame.
            yield return null;
            levelIcon.LoadPreview();
        }
    }   
}
