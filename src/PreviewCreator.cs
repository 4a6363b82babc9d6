/*
 * Draws small square thumbnail sprites of levels and caches them by level ID. Start first builds
 * block textures for each board size from 5 to 8. Outside the MapEditor scene, a coroutine then
 * queues levels near each category's passed level plus the first page of each category's first
 * pack, and renders them one at a time. CreateLevelPreview(levelID) returns a cached sprite, or
 * loads the board and finds its category through its pack, then draws it and can save a PNG. Other
 * code reaches the last awakened instance through CreatePreviewForLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PreviewCreator : MonoBehaviour
{
    static PreviewCreator mInstance = null;
    public const int PreviewSize = 122;// has been in corperated with NewLevelPreview prefab:UICell
    const int Margin = 4;//unit:pixel  // has been in corperated with NewUILevelPreview prefab:Margin

    public Texture2D[] m_PreviewBlockTextures;
    /// <summary>
    /// Both are keyed by board row count 5..8: the pixel size of one cell, and the scaled block
    /// textures in the same order as m_PreviewBlockTextures.
    /// </summary>
    Dictionary<int, float> mBlockUnitSizeDic = new Dictionary<int, float>();
    Dictionary<int, List<Texture2D>> m_ScaledBlockTextures = new Dictionary<int, List<Texture2D>>();

    /// <summary>
    /// Sprite cache by level ID; entries are only ever added.
    /// </summary>
    Dictionary<ushort, Sprite> mLevelPreviews = new Dictionary<ushort, Sprite>(1200);
    List<ushort> mNeedCreatePreviewLevelIDList = new List<ushort>(1200);
    void Awake()
    {
        mInstance = this;
    }

    void Start()
    {
        // Must run before any preview is drawn, since GetBlockTexture returns null for a board
        // size with no scaled set; a preview may be asked for at once.
        CreateScaledBlockTextures();

        if (SceneManager.GetActiveScene().name == "MapEditor")
        {
            return;
        }

        StartCoroutine(CreatePrevewsInBackground());
    }

    IEnumerator CreatePrevewsInBackground()
    {
        //Wait for game data loaded.
        yield return new WaitForSeconds(1.5f);
        yield return null;

        //Get lsit of levels to be created.
        mNeedCreatePreviewLevelIDList.Clear();
        //     1,Curent cleared pack
        foreach (KeyValuePair<ushort, DataOfCategory.Category> kvp in DataOfCategory.LevelCategoryPackMgr.mCategoryDic)
        {
            ushort curClearedLevel = GlobalData.GetCurPassedLevelForCategory(kvp.Key);
            if (curClearedLevel != 0)
            {
                mNeedCreatePreviewLevelIDList.Add(curClearedLevel);
            }

            // Queues the passed level and every existing level within 19 IDs on either side.
            // Values are cast to ushort, so results below zero wrap to large IDs that are queued
            // only if the level map has them; for example, 3 minus 5 becomes 65534. A passed level
            // of 0 is not queued but the levels after it are. Duplicates are not checked here.
            for (int addLevelDelta = 1; addLevelDelta < 20; addLevelDelta++)
            {
                ushort newLevelID = (ushort)(curClearedLevel + addLevelDelta);
                if (StaticData.StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(newLevelID))
                {
                    mNeedCreatePreviewLevelIDList.Add(newLevelID);
                }

                ushort oldLevelID = (ushort)(curClearedLevel - addLevelDelta);
                if (StaticData.StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(oldLevelID))
                {
                    mNeedCreatePreviewLevelIDList.Add(oldLevelID);
                }
            }
        }
        //    2,Packs not opened.
        //        a,For not opened PackPages, at most one preview page will be opened.
        foreach (KeyValuePair<ushort, DataOfCategory.Category> kvp in DataOfCategory.LevelCategoryPackMgr.mCategoryDic)
        {
            // IDs run consecutively from the first level of the category's first pack; only
            // existing IDs not yet queued are added.
            ushort firstLevelInFirstPackPage = kvp.Value.mFirstPack.mLevelList[0].LevelID;
            for (int levelOffsetToFirstPack = 0; levelOffsetToFirstPack < 24; levelOffsetToFirstPack++)//1 preview page has 6*4=24(numbers) levels
            {
                ushort aLevelIDInNewPackPage = (ushort)(firstLevelInFirstPackPage + levelOffsetToFirstPack);
                if (StaticData.StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(aLevelIDInNewPackPage)
                    &&
                    (!mNeedCreatePreviewLevelIDList.Contains(aLevelIDInNewPackPage))
                   )
                {
                    mNeedCreatePreviewLevelIDList.Add(aLevelIDInNewPackPage);
                }
            }
        }
        //End------

        yield return null;

        //Create previews one by one
        while (mInstance.mNeedCreatePreviewLevelIDList.Count > 0)
        {
            // Renders one level per pass with 0.03 s between passes. A cached level hits continue,
            // which skips the wait, and an exception is logged so the loop goes on. Previews made
            // here are not saved to disk.
            try
            {
                ushort needCreateLevelID = 0;
                if (mInstance.mNeedCreatePreviewLevelIDList.Count > 0)
                {
                    needCreateLevelID = mInstance.mNeedCreatePreviewLevelIDList[0];
                    mInstance.mNeedCreatePreviewLevelIDList.RemoveAt(0);
                }
                if (needCreateLevelID != 0)
                {
                    if (mInstance.mLevelPreviews.ContainsKey(needCreateLevelID))
                    {
                        continue;
                    }
                    mInstance.CreateLevelPreview(needCreateLevelID, false);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.ToString());
            }
            yield return new WaitForSeconds(0.03f);
        }
    }

    public Sprite CreateLevelPreview(DataOfBoard.BoardData boardData, ushort categoryID)
    {
        if (boardData == null)
        {
            return null;
        }
        // Each call makes a fresh transparent texture; this overload does not touch the cache.
        Texture2D texture = new Texture2D(PreviewSize, PreviewSize, TextureFormat.BGRA32, false);
        H.ClearPixels(texture, new Color(0, 0, 0, 0));

        //Draw every block
        foreach (KeyValuePair<byte, DataOfBoard.BlockData> kvp in boardData.mBlockDic)
        {
            DataOfBoard.BlockData blockData = kvp.Value;
            // The board's Row count picks the texture set. A count outside 5..8 or an unknown type
            // yields null, and that block is left out.
            Texture2D blockTexture = GetBlockTexture(boardData.Row, blockData.mType, blockData.IsRed, categoryID);
            if (blockTexture == null)
            {
                continue;
            }
            DataOfBoard.CellData leftBottomCell = blockData.GetLeftBottomCell();
            int row = leftBottomCell.mRow;
            int col = leftBottomCell.mCol;


            // This line runs only when a texture set exists for this row count, so the key is
            // present. Texture rows count up from the bottom, so board row r maps to Row - 1 - r,
            // anchored at the block's left-bottom cell. For example, Row 6 gives 19 px cells, so a
            // block with its left-bottom cell at row 5, column 2 lands at (42, 4).
            float blockUnitSize = (mBlockUnitSizeDic[boardData.Row]);
            int x = Mathf.FloorToInt(Margin + blockUnitSize * col);
            int y = Mathf.FloorToInt(Margin + blockUnitSize * (boardData.Row - 1 - row));

            H.CopyTexture2D(blockTexture, new Rect(0, 0, 1, 1), texture, x, y);
        }

        return H.CreateSprite(texture);
    }

    public Sprite CreateLevelPreview(ushort levelID, bool saveToFile = true)
    {
        //Board getter.
        if (mLevelPreviews.ContainsKey(levelID))
        {
            return mLevelPreviews[levelID];
        }
        DataOfBoard.BoardData boardData = null;
        // The file load is tried first, and resources only when it returns null.
        boardData = BoardLoader.LoadBoardDataFromFile(levelID);
        if (boardData == null)
        {
            boardData = BoardLoader.LoadBoardDataFromResources(levelID);
        }
        if (boardData == null)
        {
            Debug.LogError("PreviewCreator.CreateLevelPreview:Load board data failed:" + levelID);
            return null;
        }

        DataOfCategory.Pack pack = DataOfCategory.LevelCategoryPackMgr.GetPackContainsLevel(levelID);
        if (pack == null)
        {
            Debug.LogError("PreviewCreator.CreateLevelPreview:no pack contains level:" + levelID);
            return null;
        }

        Sprite levelPreview = CreateLevelPreview(boardData, pack.mCategory.mCategoryID);
        //save to resources 
        if (saveToFile)
        {
            // Saving is on by default and writes into the project's Assets/Resources/LevelPreviews
            // folder.
            H.SaveTextureToPNG(levelPreview.texture, "Assets/Resources/LevelPreviews/" + levelID + ".png");
            Debug.Log("Level Preview Saved:" + levelID);
        }

        if (levelPreview != null && (!mLevelPreviews.ContainsKey(levelID)))
        {
            mLevelPreviews.Add(levelID, levelPreview);
        }
        return levelPreview;
    }

    /// <summary>
    /// Returns null when no PreviewCreator has run Awake yet.
    /// </summary>
    public static Sprite CreatePreviewForLevel(ushort levelID, bool saveToFile = true)
    {
        if (mInstance != null)
        {
            return mInstance.CreateLevelPreview(levelID, saveToFile);
        }

        return null;
    }

    void CreateScaledBlockTextures()
    {
        for (int blockSize = 5; blockSize < 9; blockSize++)
        {
            // The usable width is PreviewSize minus a margin on both sides, 114 px, split into
            // blockSize cells: 22.8 px at 5, 14.25 px at 8. Every texture gets the same scale,
            // chosen so that the shorter side of the first texture equals one cell.
            float unitSize = (PreviewSize - 2 * Margin) / (float)blockSize;
            float scaleRate = unitSize / Mathf.Min(m_PreviewBlockTextures[0].width, m_PreviewBlockTextures[0].height);

            // Dictionary.Add throws if a size is already present, so this must run only once per
            // instance.
            m_ScaledBlockTextures.Add(blockSize, new List<Texture2D>());
            mBlockUnitSizeDic.Add(blockSize, unitSize);
            for (int i = 0; i < m_PreviewBlockTextures.Length; i++)
            {
                Texture2D newTexture = H.CloneTexture2D(m_PreviewBlockTextures[i], scaleRate);
                m_ScaledBlockTextures[blockSize].Add(newTexture);
            }
        }
    }

    Texture2D GetBlockTexture(int boardSize, GlobalDefine.EBlockType blockType, bool isRed, ushort categoryID)
    {
        if (m_ScaledBlockTextures == null)
        {
            return null;
        }

        if (!m_ScaledBlockTextures.ContainsKey(boardSize))
        {
            return null;
        }

        // Index layout: 0..6 are the seven plain types in the order listed, and 7 onward are red
        // colors by category color index. Any failure there, such as an index past the list, falls
        // back to 7.
        if (!isRed)
        {
            switch (blockType)
            {
                case GlobalDefine.EBlockType.H_2: return m_ScaledBlockTextures[boardSize][0];
                case GlobalDefine.EBlockType.H_3: return m_ScaledBlockTextures[boardSize][1];
                case GlobalDefine.EBlockType.H_4: return m_ScaledBlockTextures[boardSize][2];
                case GlobalDefine.EBlockType.V_2: return m_ScaledBlockTextures[boardSize][3];
                case GlobalDefine.EBlockType.V_3: return m_ScaledBlockTextures[boardSize][4];
                case GlobalDefine.EBlockType.V_4: return m_ScaledBlockTextures[boardSize][5];
                case GlobalDefine.EBlockType.SQ_2: return m_ScaledBlockTextures[boardSize][6];
                default:
                    Debug.LogWarning("PreviewCreator.GetBlockTexture: No block image for type:" + blockType);
                    return null;
            }
        }
        else
        {
            try
            {
                return m_ScaledBlockTextures[boardSize][7 + Board.GetRedBlockColorIndex(categoryID)];
            }
            catch
            {
                return m_ScaledBlockTextures[boardSize][7];
            }
        }
    }
}
