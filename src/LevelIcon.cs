/*
 * Shows one level's number, lock sign, stars, best mark and preview, and loads the level when
 * clicked. Previews are built in LoadPreview, which runs each frame while the icon is near world x
 * 0 and can also be called from outside. mPreviewLevelID keeps a level's preview from being
 * rebuilt until OnDisable restores the placeholder sprite.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelIcon : MonoBehaviour {

    public Button m_Button;
    public Text m_LevelNumber;
    public Image m_Preview;
    public Image[] m_Stars;
    public GameObject m_BestSign;
    public GameObject m_LockSign;

    public Image m_IconBgImage;
    public Sprite m_BgForNormal;
    public Sprite m_BgForCrowned;

    public Sprite m_YellowStartSprite;
    public Sprite m_GreyStartSprite;

    [HideInInspector]
    public int mIndexInPack = 0;
    private DataOfCategory.Level mLevel;
    /// <summary>
    /// Level ID whose preview is shown; 0 means the placeholder is shown.
    /// </summary>
    private ushort mPreviewLevelID = 0;

    void Start()
    {
    }

    public void LoadLevelInfo(DataOfCategory.Level level)
    {
        mLevel = level;

        // Number within the category: ID 105 with start ID 101 shows 5.
        m_LevelNumber.text = (level.mData.mID - level.mPack.mCategory.mStartLevelID + 1).ToString();

        RectTransform rectTrans = transform as RectTransform;
        if(rectTrans.position.x < 5.0f && rectTrans.position.x > -5.0f)
        {
            LoadPreview();
        }
        UpdateLevelIconState();
        UpdateStarIcons();
    }

    void OnDisable()
    {
        m_Preview.sprite = H.GetResourceSprite("mohukuai1", "LevelPreviews");
        // Clearing the cached ID makes the next LoadPreview build the preview again.
        mPreviewLevelID = 0;
    }

    public void OnClicked()
    {
        if (mLevel != null)
        {
            GameLogic.LoadLevel(mLevel.mData.mID);
        }
    }

    void Update()
    {
        RectTransform rectTrans = transform as RectTransform;
        // This window is narrower than the 5-unit check in LoadPreview, so previews started here
        // always take the fading path.
        if(rectTrans.position.x < 4.5f && rectTrans.position.x > -4.5f)
        {
            LoadPreview();
        }
    }

    public void LoadPreview()
    {
        // Needs mLevel set by LoadLevelInfo.
        if (mPreviewLevelID != mLevel.mData.mID)
        {
            mPreviewLevelID = mLevel.mData.mID;
            Sprite sprite = PreviewCreator.CreatePreviewForLevel(mLevel.mData.mID);

            RectTransform rectTrans = transform as RectTransform;
            // Near the centre the new sprite fades in; farther away, as for neighbouring pages, it
            // is set at once at full opacity.
            if(rectTrans.position.x < 5.0f && rectTrans.position.x > -5.0f)
            {
                StartCoroutine(_ChangePreviewSprite(sprite));
            }
            else
            {
                m_Preview.sprite = sprite;
                m_Preview.color = Color.white;
            }
        }
    }

    IEnumerator _ChangePreviewSprite(Sprite toSprite)
    {
        Color color = m_Preview.color;
        float changeSpeed = 8.0f;
        // Alpha is zeroed first, so the fade-out loop does not iterate; the sprite is swapped
        // while hidden and then fades in at 8 per second, about 0.125 s.
        color.a = 0.0f;
        m_Preview.color = color;

        while (color.a > 0.0f)
        {
            color.a = Mathf.Max(0.0f, color.a - changeSpeed * Time.deltaTime);
            yield return null;
            m_Preview.color = color;
        }

        m_Preview.sprite = toSprite;

        while (color.a < 1.0f)
        {
            color.a = Mathf.Min(1.0f, color.a + changeSpeed * Time.deltaTime);
            yield return null;
            m_Preview.color = color;
        }
    }

    private void UpdateLevelIconState()
    {
        if (mLevel == null)
        {
            return;
        }

        //Need to check if the level is locked
        if (mLevel.LevelID <= (GlobalData.GetCurPassedLevelForCategory(mLevel.mPack.mCategory.mCategoryID) + 1))
        {
            m_Button.interactable = true;
            m_LockSign.SetActive(false);
        }
        else
        {
            m_Button.interactable = false;
            m_LockSign.SetActive(true);
        }
    }

    private void UpdateStarIcons()
    {
        int starCount = DataOfCategory.LevelCategoryPackMgr.GetLevelStars(mLevel.mData.mID);

        // The first starCount images turn yellow and the rest grey: 2 stars on 3 images gives
        // yellow, yellow, grey.
        for (int i = 0; i < m_Stars.Length; i++)
        {
            m_Stars[i].gameObject.SetActive(true);
            if(i < starCount)
            {
                m_Stars[i].sprite = m_YellowStartSprite;
            }
            else
            {
                m_Stars[i].sprite = m_GreyStartSprite;
            }
        }
      
        if(DataOfCategory.LevelCategoryPackMgr.GetLevelBest(mLevel.mData.mID))
        {
            m_BestSign.SetActive(true);
            // A best result hides the second star image, so m_Stars needs at least two entries.
            m_Stars[1].gameObject.SetActive(false);
            m_IconBgImage.sprite = m_BgForCrowned;
        }
        else
        {
            m_BestSign.SetActive(false);
            m_IconBgImage.sprite = m_BgForNormal;
        }
    }
}
