/*
 * Pages horizontally through the packs of the category in mCurCategoryID. On each enable,
 * LoadCategory sizes the content to one view width per pack, builds evenly spaced normalized
 * scroll stops, jumps to the pack holding the next level to play, and creates PackBoxes outward
 * from it, one ring per frame. Update snaps on pointer release: a long swipe goes to the
 * neighbouring stop, a short one to the nearest stop, and arrival loads the previews of the
 * adjacent pages. mScrollerValueStages stays null until loading, and Update,
 * OnScrollerValueChanged and UpdatePageText do nothing before then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PackBoxMgr : MonoBehaviour {

    public static PackBoxMgr mInstance = null;
    /// <summary>
    /// Category to show; LoadCategory reads it one frame after OnEnable.
    /// </summary>
    public static ushort mCurCategoryID;    

    public RectTransform m_PackBoxListScrollRectTrans;
    public ScrollRect m_PackBoxScroller;
    public RectTransform m_PackBoxListContentRoot;
    /// <summary>
    /// Normalized horizontal position of each page, 0 for the first and 1 for the last.
    /// </summary>
    private float[] mScrollerValueStages = null;
    private List<PackBox> mPackBoxList = new List<PackBox>();
    private float mScrollStep = 1.0f;

    /// <summary>
    /// Page number shown to the user, counting from 1.
    /// </summary>
    private int mCurPage = 1;
    public Text m_PageText;

    private Vector3 mInitPos = Vector3.zero;
    private Vector3 mInitAnchoredPos = Vector3.zero;
    /// <summary>
    /// Target of the snap animation; it stays -1 until the first release picks a stop.
    /// </summary>
    private float mDestScrollValue = -1;
    private Vector3 mMouseDownPos = Vector3.zero;
    private bool mNeedAutoScroll = false;
	
    // Use this for initialization
	void Start () {
        // mInitPos stays zero until here, so the OnEnable that runs before Start skips the show
        // animation.
        mInstance = this;
        mInitPos = transform.position;
        StartCoroutine(PlayShowAnimation());
	}

    public void OnEnable()
    {
        StartCoroutine(LoadCategory());
        if( mInitPos != Vector3.zero)
        {
            StartCoroutine(PlayShowAnimation());
        }
    }

    private IEnumerator PlayShowAnimation()
    {
        if(mInitPos == Vector3.zero)
        {
            yield break;
        }

        // Starts 10 world units to the right and slides left at 35 units per second, which takes
        // about 0.29 s.
        transform.position = mInitPos + new Vector3(10, 0, 0);
        Vector3 curPos = transform.position;
        while (curPos.x > mInitPos.x)
        {
            curPos.x -= Time.deltaTime * 35.0f;
            if (curPos.x < mInitPos.x)
            {
                curPos.x = mInitPos.x;
            }
            transform.position = curPos;
            yield return null;
        }
    }

    public void PlayCloseAnimation(float time)
    {
        if (mInitPos == Vector3.zero)
        {
            return;
        }

        Vector3 destPos = mInitPos + new Vector3(10, 0, 0);
        iTween.MoveTo(gameObject, destPos, time);
    }
	
	// Update is called once per frame
	void Update () {
        if (mScrollerValueStages == null)
        {
            return;
        }

        if(H.IsPointerDown())
        {
            mMouseDownPos = H.PointerPosition;
        }

        if (H.IsPointerUp())
        {
            mNeedAutoScroll = true;
            // Horizontal drag as a fraction of screen width: 300 px to the right on a 1000 px
            // screen is 0.3, which counts as a swipe.
            float deltaX = (H.PointerPosition.x - mMouseDownPos.x) / Screen.width;
            float curScrollerValue = m_PackBoxScroller.horizontalNormalizedPosition;
            // Elastic overscroll can push the normalized position outside 0 to 1, so it is clamped
            // before it is compared with the stops.
            curScrollerValue = Mathf.Max(0, curScrollerValue);
            curScrollerValue = Mathf.Min(1, curScrollerValue);

            // The snap threshold is half a page step.
            float deltaScollValue = 0.5f * mScrollStep;

            if (Mathf.Abs(deltaX) >= 0.3f)
            {
                int rightPage = mScrollerValueStages.Length - 1;
                int leftPage = 0;
                // Finds the two stops around the position: with stops 0, 0.25, 0.5, 0.75, 1 and
                // value 0.6, left is 2 and right is 3. Moving right goes to the lower stop and
                // moving left to the higher one; mCurPage is not changed here.
                for (int i = 0; i < mScrollerValueStages.Length - 1; i++)
                {
                    if (mScrollerValueStages[i] <= curScrollerValue && mScrollerValueStages[i + 1] >= curScrollerValue)
                    {
                        rightPage = i + 1;
                        leftPage = i;
                        break;
                    }
                }
                if (deltaX > 0)
                {
                    mDestScrollValue = mScrollerValueStages[leftPage];
                }
                else
                {
                    mDestScrollValue = mScrollerValueStages[rightPage];
                }
            }
            else
            {
                // For a short drag, snaps to the first stop within half a step; with step 0.25,
                // value 0.6 matches 0.5 (0.1 away), which is page 3.
                for (int i = 0; i < mScrollerValueStages.Length; i++)
                {
                    if (Mathf.Abs(mScrollerValueStages[i] - curScrollerValue) <= deltaScollValue)
                    {
                        mDestScrollValue = mScrollerValueStages[i];
                        // Page numbers start from 1, as OnScrollerValueChanged stores them.
                        mCurPage = i + 1;
                        break;
                    }
                }
            }
        }

        if(mNeedAutoScroll)
        {
            float curScrollerValue = m_PackBoxScroller.horizontalNormalizedPosition;
            // Speed in normalized units per second falls as the pack count grows: 5 packs give 2,
            // so one 0.25 step takes 0.125 s.
            float maxDeltaValue = 10 / (float)mPackBoxList.Count;
            if(curScrollerValue > mDestScrollValue)
            {
                curScrollerValue -= Time.deltaTime * maxDeltaValue;
                if(curScrollerValue <= mDestScrollValue)
                {
                    curScrollerValue = mDestScrollValue;
                }
            }
            else if(curScrollerValue < mDestScrollValue)
            {
                curScrollerValue += Time.deltaTime * maxDeltaValue;
                if(curScrollerValue >= mDestScrollValue)
                {
                    curScrollerValue = mDestScrollValue;
                }
            }
            // The clamps above assign the target exactly, so this equality ends the animation.
            if(curScrollerValue == mDestScrollValue)
            {
                mNeedAutoScroll = false;
                LoadPreAndNextLevelIconPreviews(mCurPage - 1);
            }

            m_PackBoxScroller.horizontalNormalizedPosition = curScrollerValue;
        }
	}

    public void JumpToPackPageOfIndex(int index)
    {
        index = Mathf.Max(0, index);
        // Needs the stops from LoadCategory; any index is clamped into range, so 9 with 5 packs
        // becomes 4.
        index = Mathf.Min(index, mScrollerValueStages.Length - 1);

        m_PackBoxScroller.horizontalNormalizedPosition = mScrollerValueStages[index];
    }

    private IEnumerator LoadCategory()
    {
        yield return null;
        // An unknown category leaves everything as it was, including any earlier stops.
        if(DataOfCategory.LevelCategoryPackMgr.mCategoryDic.ContainsKey(mCurCategoryID) == false)
        {
            yield break;
        }
        DataOfCategory.Category category = DataOfCategory.LevelCategoryPackMgr.mCategoryDic[mCurCategoryID];

        GameObject packBoxPrefab = H.GetResource("PackBox", "Prefabs/Category") as GameObject;
        float viewWidth = m_PackBoxListScrollRectTrans.rect.width;
        float viewHeight = m_PackBoxListScrollRectTrans.rect.height;
        float margin = 20;
        
        // Content width is one view width per pack: 5 packs in an 800-wide view give 4000.
        m_PackBoxListContentRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, viewWidth * category.mPackList.Count);

        //按Pack的数量来平分进度
        mScrollerValueStages = new float[category.mPackList.Count];
        // For example, 5 packs give stages 0, 0.25, 0.5, 0.75 and 1; a single pack gives stage 0.
        mScrollStep = 1.0f / Mathf.Max(1, mScrollerValueStages.Length - 1);
        for (int i = 0; i < mScrollerValueStages.Length; i++)
        {
            mScrollerValueStages[i] = i * mScrollStep;
        }

        int jumpToPackPageIndex = 0;
        // The pack holding the next level to play opens first, but only when it belongs to this
        // category; otherwise page 0 opens.
        DataOfCategory.Pack curShowPack = DataOfCategory.LevelCategoryPackMgr.GetPackContainsLevel((ushort)(GlobalData.GetCurPassedLevelForCategory(mCurCategoryID) + 1));
        if (curShowPack != null && curShowPack.mCategory.mCategoryID == mCurCategoryID)
        {
            jumpToPackPageIndex = DataOfCategory.LevelCategoryPackMgr.GetPackIndexInCategory(curShowPack);
        }
        JumpToPackPageOfIndex(jumpToPackPageIndex);
        UpdatePageText();

        //Fix PackBox list count
        while (mPackBoxList.Count < category.mPackList.Count)
        {
            // Null entries let boxes be created lazily by pack index.
            mPackBoxList.Add(null);
        }

        for (int i = 0; i < category.mPackList.Count; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                // Loads the jump page first, then one page to each side per frame: jumping to page
                // index 2 of 5 loads 2, then 3 and 1, then 4 and 0. Indices outside the list are
                // skipped.
                int packIndex = jumpToPackPageIndex;
                if (i > 0)
                {
                    if (j == 0)
                    {
                        packIndex += i;
                    }
                    else
                    {
                        packIndex -= i;
                    }
                }

                if (packIndex >= 0 && packIndex < category.mPackList.Count)
                {
                    //Create pack node if not exist                   
                    if (mPackBoxList[packIndex] == null)
                    {
                        GameObject packBoxNode = GameObject.Instantiate(packBoxPrefab);
                        packBoxNode.name = "PackBox" + packIndex;
                        RectTransform packBoxTrans = packBoxNode.transform as RectTransform;
                        // Each box is the view size less a 20-unit margin on each side, centred in
                        // its slot at (index + 0.5) × viewWidth, so index 2 in an 800-wide view
                        // sits at 2000.
                        packBoxTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, viewWidth - 2 * margin);
                        packBoxTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, viewHeight - 2 * margin);
                        packBoxTrans.SetParent(m_PackBoxListContentRoot);

                        if(CanvasAdapter.IsWiderThanStandard())
                        {
                            packBoxTrans.localScale = Vector3.one * 0.9f;
                        }
                        else
                        {
                            packBoxTrans.localScale = Vector3.one;
                        }

                        packBoxTrans.anchoredPosition3D = new Vector3((packIndex + 0.5f) * viewWidth, 0, 0);

                        PackBox packBox = packBoxNode.GetComponent<PackBox>();
                        mPackBoxList[packIndex] = packBox;                       
                    }

                    // Existing boxes are reloaded too, so re-enabling refreshes their level data.
                    mPackBoxList[packIndex].LoadPack(category.mPackList[packIndex]);

                    if (i == 0)
                    {
                        break;
                    }
                }
            }

            yield return null;

            if (i == 1)
            {
                // After the frame that created the pages next to the jump page, their previews are
                // loaded.
                LoadPreAndNextLevelIconPreviews(jumpToPackPageIndex);
            }
        }
    }

    public void OnScrollerValueChanged(Vector2 value)
    {
        if (mScrollerValueStages == null)
        {
            return;
        }

        // A page counts as reached within 30% of a step from its stop: with step 0.25, value 0.3
        // is page 2. Between these windows the page number stays the same.
        float deltaScollValue = mScrollStep * 0.3f;
        for (int i = 0; i < mScrollerValueStages.Length; i++)
        {
            if (Mathf.Abs(value.x - mScrollerValueStages[i]) < deltaScollValue)
            {
                int newPageNum = i + 1;
                if (newPageNum != mCurPage)
                {
                    mCurPage = newPageNum;
                    UpdatePageText();

                    // The sound plays only when the page number changes.
                    SoundMgr.PlaySoundEffect("SwitchPage", 1.0f);
                }
                break;
            }
        }
    }

    private void UpdatePageText()
    {
        if (mScrollerValueStages == null)
        {
            return;
        }
        // Shows the current page over the total, such as 3/5.
        m_PageText.text = mCurPage.ToString() + "/" + mScrollerValueStages.Length;
    }

    private void LoadPreAndNextLevelIconPreviews(int curPageIndex)
    {
        try
        {
            // Missing or null boxes are swallowed by the empty catch.
            if (curPageIndex - 1 >= 0)
            {
                // Only the two neighbours are refreshed, not the current page itself.
                mPackBoxList[curPageIndex - 1].UpdateLevelIconPreviews();
            }

            if (curPageIndex + 1 < mPackBoxList.Count)
            {
                mPackBoxList[curPageIndex + 1].UpdateLevelIconPreviews();
            }
        }
        catch(System.Exception)
        {
        }
    }
}
