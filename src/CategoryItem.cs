/*
 * One row of the category list: LoadCategoryData fills the localized name image, the progress
 * sprite, the passed-level count and the slider, then sets the play or lock icon. Rows other than
 * row 0 drop from mColumnStartPos into place when shown. While enabled, the row refreshes its lock
 * icon on the star-count and unlock events. AddXPosDelta pushes the row sideways by a drag amount,
 * capped per row, and Update pulls it back to its rest position every frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CategoryItem : MonoBehaviour {
    public UnityEngine.UI.Image m_CategoryName;
    public Slider m_Progress;
    public Image m_ProgressImage;
    public Text m_ProgressText;
    public GameObject m_PlayIcon;
    public GameObject m_LockIcon;
    [HideInInspector]
    public ushort mCategoryID;
    public Vector3 mColumnStartPos = Vector3.zero;
    /// <summary>
    /// Rest position taken in Start; it is zero until then, so the OnEnable that Unity runs before
    /// Start skips the show animation.
    /// </summary>
    private Vector3 mInitPos = Vector3.zero;
    private float mReturnSpeed = 500.0f;

    public Sprite[] m_ProgressSprites;

    public int mRowIndex = 0;
    /// <summary>
    /// Sideways cap per row index: row 0 cannot move, and row 2 may move up to 100 either way.
    /// </summary>
    private float mMaxValueOfXPosDelta = 50.0f;

	// Use this for initialization
	void Start () {
        mInitPos = (transform as RectTransform).anchoredPosition3D;
        StartCoroutine(PlayShowAnimation());
	}

    void OnEnable()
    {
        if (mInitPos != Vector3.zero)
        {
            StartCoroutine(PlayShowAnimation());
        }

        // Registered only while enabled and removed in OnDisable, so hidden rows ignore these
        // events.
        EventMgr.AddEventHandler("StarCountChanged", UpdateLockState);
        EventMgr.AddEventHandler("CategoryUnlocked", UpdateLockState);
    }

    void OnDisable()
    {
        EventMgr.RemoveEventHandler("StarCountChanged", UpdateLockState);
        EventMgr.RemoveEventHandler("CategoryUnlocked", UpdateLockState);
    }

    private IEnumerator PlayShowAnimation()
    {
        //row 0 column 0 need not play show animation
        if (mRowIndex == 0)
        {
            yield break;
        }

        RectTransform rectTrans = transform as RectTransform;
        // The row falls from mColumnStartPos at 2000 units per second to the rest y; if the start
        // y is not above the rest y, the row stays at the start position.
        rectTrans.anchoredPosition3D = mColumnStartPos;

        Vector3 curPos = rectTrans.anchoredPosition3D;
        while (curPos.y > mInitPos.y)
        {
            curPos.y -= Time.deltaTime * 2000.0f;
            if (curPos.y < mInitPos.y)
            {
                curPos.y = mInitPos.y;
            }
            rectTrans.anchoredPosition3D = curPos;
            yield return null;
        }
    }

    public void LoadCategoryData(DataOfCategory.Category categoryData)
    {
        mCategoryID = categoryData.mCategoryID;

        try
        {
            if (StaticData.StringMgr.IsChinese)
            {
                m_CategoryName.sprite = H.GetResourceSprite("CategoryName_" + mCategoryID + "_cn", "CategoryName");
            }
            else
            {
                m_CategoryName.sprite = H.GetResourceSprite("CategoryName_" + mCategoryID + "_en", "CategoryName");
            }
            m_CategoryName.SetNativeSize();
            // Any exception here, such as an index outside m_ProgressSprites, is logged, and the
            // counts below still update.
            m_ProgressImage.sprite = m_ProgressSprites[Board.GetRedBlockColorIndex(categoryData.mCategoryID)];
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }

        int totalCount = categoryData.LevelCount;
        int passCount = DataOfCategory.LevelCategoryPackMgr.GetCategoryPassedLevelCount(mCategoryID);

        m_ProgressText.text = passCount.ToString() + "/" + totalCount;

        // With 3 of 12 passed, the text shows 3/12 and the slider is set to 0.25; a LevelCount of
        // 0 gives NaN or infinity, not an exception.
        float progress = (float)passCount / (float)totalCount;

        m_Progress.value = progress;

        UpdateLockState(null);
    }

    public void UpdateLockState(object param)
    {
        if (DataOfCategory.LevelCategoryPackMgr.IsCategoryLocked(mCategoryID))
        {
            m_PlayIcon.SetActive(false);
            m_LockIcon.SetActive(true);
        }
        else
        {
            m_PlayIcon.SetActive(true);
            m_LockIcon.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        RectTransform rectTrans = transform as RectTransform;
        Vector3 curPos = rectTrans.anchoredPosition3D;

        if (curPos.x > mInitPos.x)
        {
            curPos.x -= Time.deltaTime * mReturnSpeed;
            if (curPos.x < mInitPos.x)
            {
                curPos.x = mInitPos.x;
            }
            rectTrans.anchoredPosition3D = curPos;
        }
        else if (curPos.x < mInitPos.x)
        {
            curPos.x += Time.deltaTime * mReturnSpeed;
            if (curPos.x > mInitPos.x)
            {
                curPos.x = mInitPos.x;
            }
            rectTrans.anchoredPosition3D = curPos;
        }
    }

    public void AddXPosDelta(float xDelta)
    {
        RectTransform rectTrans = transform as RectTransform;

        // For row 2 the cap is 100: offset 90 plus delta 20 is clamped to 100 and applied; offset
        // 90 plus delta -20 gives 70, against the delta's sign, so nothing is set and Update pulls
        // the row back.
        float maxXOffset = mMaxValueOfXPosDelta * mRowIndex;
        Vector2 posOffset = rectTrans.anchoredPosition;
        float xOffset = posOffset.x - mInitPos.x;
        xOffset += xDelta;
        if (xOffset > 0)
        {
            if (xOffset > maxXOffset)
            {
                xOffset = maxXOffset;
            }
        }
        else if (xOffset < 0)
        {
            if (xOffset < -maxXOffset)
            {
                xOffset = -maxXOffset;
            }
        }
        posOffset.x = mInitPos.x + xOffset;

        // Only drags that push away from rest are applied, so row 0 never moves; widening the
        // Vector2 sets z to 0.
        if(xDelta * xOffset > 0)
        {
            rectTrans.anchoredPosition3D = posOffset;
        }
    }
}
