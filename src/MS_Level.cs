/*
 * Runs the level-selection menu state: a horizontally paged list with one page per group type,
 * each page a column of category items, plus a pack view opened from a category. OnEnable
 * registers event handlers and schedules OpenCategoryList, which builds the items only once and
 * caches them in mCategoryItemList; later openings only refresh the header and arrows. Update
 * calls UpdateCategoryListHScroll every frame, which locks each drag to one axis and then snaps to
 * a page stop by setting mDestScrollValue and mNeedAutoScroll. OnCategoryScrollerValueChanged
 * turns the scroll position into the current page and group type, and the arrow buttons reuse the
 * same snap mechanism.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MS_Level : LogicStateBase {

    public GameObject m_LevelUI;
    public MenuUpPanel m_UpPanel;

    public GameObject m_CategoryListUI;
    public RectTransform m_CategoryListRoot;
    public RectTransform m_CategoryListView;
    public ScrollRect m_CategoryListScrollRect;
    public Button m_CategoryPageLeft;
    public Button m_CategoryPageRight;
    public Text m_CategoryListPageText;

    /// <summary>
    /// Normalized horizontal scroll position of each page, evenly spaced from 0 to 1. It stays null
    /// until OpenCategoryList builds the list, and Update and the scroll callback return early
    /// while it is null.
    /// </summary>
    float[] mHScrollerValueStages;
    /// <summary>
    /// Spacing between page stops, 1 / (pages - 1); with 5 group types this is 0.25, giving stops
    /// 0, 0.25, 0.5, 0.75 and 1.
    /// </summary>
    float mScrollStep = 1.0f;

    /// <summary>
    /// Every instantiated category item. A non-empty list means the layout is already built, so
    /// OpenCategoryList skips rebuilding.
    /// </summary>
    List<CategoryItem> mCategoryItemList = new List<CategoryItem>();

    /// <summary>
    /// Target of the frame-by-frame auto-scroll; only read while mNeedAutoScroll is true.
    /// </summary>
    float mDestScrollValue = -1.0f;
    /// <summary>
    /// Key of the group type whose page is shown; the header panel and the arrow buttons are
    /// refreshed from it.
    /// </summary>
    public ushort mCurGroupTypeID = 1;

    public GameObject m_CurCategoryGlow;

    public GameObject m_PackUI;

    public Text m_TotalStarCount;
    public Text m_TotalBestCount;

    public UnlockPanel m_UnlockPanel;

    Vector3 mMouseDownPos = Vector3.zero;
    bool mNeedAutoScroll = false;
    bool mMouseDown = false;
    int mScrollDirection = 0;   //0:still not judge direction yet, 1:H direction, 2:V direction

    /// <summary>
    /// One-based page number shown in the page text and compared against in
    /// OnCategoryScrollerValueChanged.
    /// </summary>
    int mCategoryListCurPage = 1;
    /// <summary>
    /// Both normalized scroll positions captured at press time, used to pin whichever axis the drag
    /// did not choose.
    /// </summary>
    Vector2 mCategoryListPosWhenMouseDown = Vector2.zero;

    void Start () {
      
    }
	
	/// <summary>
	/// Runs the drag and snap logic every frame; it does nothing until the category list has been
	/// built.
	/// </summary>
	void Update () {
        UpdateCategoryListHScroll();
    }

    /// <summary>
    /// Each handler added here is removed in OnDisable, so the state only reacts to these events
    /// while it is active.
    /// </summary>
    void OnEnable () {
        if (m_LevelUI != null) {
            m_LevelUI.SetActive (true);
        }

        m_CurCategoryGlow.SetActive(false);

        EventMgr.AddEventHandler("StarCountChanged", UpdateStarCount);
        EventMgr.AddEventHandler("ClickPackCloseBtn", OnClickPackCloseBtn); 

        UpdateStarCount();

        // Invoked by name so the list opens shortly after enabling rather than inside OnEnable;
        // CancelInvoke in OnDisable drops it if the state is left first.
        Invoke("OpenCategoryList", 0.01f);

        AdManager.ShowBanner();
        Invoke("UpdateOnlineRewardBtnPos", 0.1f);
    }

    void UpdateOnlineRewardBtnPos()
    {
        EventMgr.FireEvent("UpdateOnlineRewardBtnPos", "MenuLevel");
    }

    void OnDisable () {
        if (m_LevelUI != null) {
            m_LevelUI.SetActive (false);
        }
        EventMgr.RemoveEventHandler("StarCountChanged", UpdateStarCount);
        EventMgr.RemoveEventHandler("ClickPackCloseBtn", OnClickPackCloseBtn);
  
        // Cancels any pending OpenCategoryList or UpdateOnlineRewardBtnPos call scheduled by
        // OnEnable.
        CancelInvoke();
    }

    /// <summary>
    /// Shows the category list and hides the pack view, then refreshes the header and arrows on
    /// every call. The item layout is built only on the first call.
    /// </summary>
    public void OpenCategoryList() {
        m_CategoryListUI.SetActive(true);

        m_PackUI.SetActive(false);

        m_UpPanel.OnLoadGroupType(mCurGroupTypeID);
        UpdateCategoryLeftRightArrows(mCurGroupTypeID);

        m_CurCategoryGlow.SetActive(false);

        // Items already exist from an earlier opening, so the layout below is not repeated.
        if (mCategoryItemList.Count > 0) return;

        Dictionary<ushort, DataOfCategory.GroupType> groupType_dic = DataOfCategory.LevelCategoryPackMgr.mGroupTypeDic;
        // Each group type becomes one page (column) of the scroll view.
        int columnCount = groupType_dic.Count;

        //init scrollview content size
        float cellWidth = m_CategoryListView.rect.width;
        float cellHeight = m_CategoryListView.rect.height;

        // The content is exactly one viewport wide per page. For example, a 640-wide viewport with
        // 4 groups gives 2560.
        m_CategoryListRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, cellWidth * columnCount);
 
        float dis_to_side_x = 0;
        // On wider-ratio screens, items shift right by half of the extra width; ratio 1.2 with a
        // 640 cell gives 640 * 0.2 / 2 = 64.
        if (UIAdapter.ScreenRatioChangedValue > 1)
        {
            dis_to_side_x = cellWidth * (UIAdapter.ScreenRatioChangedValue - 1) / 2;
        }
        //Init Category Items
        mHScrollerValueStages = new float[columnCount];
        // With 5 groups, the step is 1 / 4 = 0.25 and the loop below fills the stages with 0,
        // 0.25, 0.5, 0.75 and 1.
        mScrollStep = 1.0f / (mHScrollerValueStages.Length - 1);
        for (int index = 0; index < mHScrollerValueStages.Length; index++)
        {
            mHScrollerValueStages[index] = index * mScrollStep;
        }
        int curColumnIndex = 0;
        float contentHeight = 0;
        foreach (KeyValuePair<ushort, DataOfCategory.GroupType> item in groupType_dic)
        {
            // Top margin and row spacing shrink as the ratio grows; at a ratio of 0.99 or more the
            // smaller bases apply, so a ratio of 1 gives 50 and 25.
            float top_y = 70.0f / UIAdapter.ScreenRatioChangedValue;
            float spacing = 30.0f/ UIAdapter.ScreenRatioChangedValue;
            if (UIAdapter.ScreenRatioChangedValue >= 0.99) {
                top_y = 50.0f / UIAdapter.ScreenRatioChangedValue;
                spacing = 25.0f / UIAdapter.ScreenRatioChangedValue;
            }
           
            int rowIndex = 0;
            float itemHeight = 0;
            foreach (DataOfCategory.Category category in item.Value.mCategoryList)
            {
                GameObject categoryItemObj = (GameObject)GameObject.Instantiate(H.GetResource("CategoryItem", "Prefabs/Category"));
                categoryItemObj.name = "Category_" + category.mName;
                CategoryItem categoryItem = categoryItemObj.GetComponent<CategoryItem>();
                categoryItem.LoadCategoryData(category);
                mCategoryItemList.Add(categoryItem);
                // The row index later scales each item's horizontal offset in
                // OnCategoryScrollerValueChanged, so rows further down move more during a scroll.
                categoryItem.mRowIndex = rowIndex; 

                RectTransform rt = categoryItemObj.transform as RectTransform;
                rt.SetParent(m_CategoryListRoot);
                // The height comes from the first item of this column and is used for every row in
                // it.
                if (itemHeight == 0) {
                    itemHeight = rt.rect.height;
                }
               
                rt.localScale = Vector3.one;

                // x is the centre of the column and y grows downward from the top margin. For
                // column 1, row 2, cell 640, no side offset, top 50, height 100 and spacing 25: x
                // = 1.5 * 640 = 960 and y = -(50 + 2.5 * 125) = -362.5.
                Vector3 pos = new Vector3(dis_to_side_x + (curColumnIndex + 0.5f) * cellWidth, -(top_y + (rowIndex + 0.5f) * (itemHeight + spacing)), 0);
                rt.anchoredPosition3D = pos;
                // Position the item would have as row 0 of its column.
                categoryItem.mColumnStartPos = new Vector3(dis_to_side_x + (curColumnIndex + 0.5f) * cellWidth, -(top_y + 0.5f * (itemHeight + spacing)), 0);

                var button = categoryItemObj.GetComponent<Button>();
                // The foreach variable is fresh on each iteration, so each button's handler
                // reports its own category ID.
                button.onClick.AddListener(() =>
                {
                    OnCategoryItemClicked(category.mCategoryID);
                });

                rowIndex++;
            }
            // After the loop, rowIndex equals the row count, so the column height includes one
            // extra row of room. Six rows of 125 give 875, and the tallest column wins.
            contentHeight = Mathf.Max(contentHeight, (itemHeight + spacing) * (rowIndex + 1));

            curColumnIndex++;
        }

        // The content is never shorter than the viewport.
        m_CategoryListRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Max(cellHeight, contentHeight));

        // Moving the glow to the first sibling makes it draw beneath the category items.
        m_CurCategoryGlow.transform.SetSiblingIndex(0);

        mCategoryListCurPage = 1;
        UpdateCategoryPageText();
    }

    //if category is locked, show unlock panel, otherwise open its pack list
    public void OnCategoryItemClicked(ushort categoryID) {
        if (!DataOfCategory.LevelCategoryPackMgr.IsCategoryLocked(categoryID))
        {
            OpenPackList(categoryID);
            return;
        }

        if (!m_UnlockPanel.gameObject.activeInHierarchy) {
            m_UnlockPanel.gameObject.SetActive(true);
            m_UnlockPanel.LoadCategoryData(categoryID);
        }
    }

    public void OpenPackList(ushort categoryID)
    {
        m_CategoryListUI.SetActive(false);
        // The category is published through PackBoxMgr's static field before the pack view is
        // activated.
        PackBoxMgr.mCurCategoryID = categoryID;
        m_PackUI.SetActive(true);
    }

    /// <summary>
    /// Goes back one level. From the pack view, it plays the pack close animation and rebuilds
    /// nothing: OpenCategoryList runs after the same 0.2 s. From the category list, it changes to
    /// the Start state after 0.18 s.
    /// </summary>
    public void OnReturnButton () {
        if (m_PackUI.activeInHierarchy)
        {
            PackBoxMgr.mInstance.PlayCloseAnimation(0.2f);
            EventMgr.DelayAction(() =>
            {
                OpenCategoryList();
            }, 0.2f);
        }
        else {
            m_UpPanel.PlayCloseAnimation(0.2f);
            m_CategoryListUI.SetActive(false);
            EventMgr.DelayAction(() => {
                mStateMachine.ChangeState("Start", "");
            }, 0.18f);
        }     
    }

    void UpdateStarCount(object param = null) {
        m_TotalStarCount.text = DataOfCategory.LevelCategoryPackMgr.TotalStars.ToString();
        m_TotalBestCount.text = DataOfCategory.LevelCategoryPackMgr.TotalBest.ToString();
    }

    /// <summary>
    /// Closing the pack view behaves exactly like the return button; the event parameter is
    /// ignored.
    /// </summary>
    public void OnClickPackCloseBtn(object param)
    {
        OnReturnButton();
    }

    /// <summary>
    /// On press, records where the pointer and scroll rect were. During a drag, it fixes the drag
    /// to one axis. On release after a horizontal drag, it picks a page stop. Each frame, it moves
    /// the scroll position toward that stop.
    /// </summary>
    void UpdateCategoryListHScroll() {
        if (mHScrollerValueStages == null)
            return;


        if (H.IsPointerDown())
        {
            mMouseDown = true;
            mMouseDownPos = H.PointerPosition;
            mScrollDirection = 0;
            mCategoryListPosWhenMouseDown.x = m_CategoryListScrollRect.horizontalNormalizedPosition;
            mCategoryListPosWhenMouseDown.y = m_CategoryListScrollRect.verticalNormalizedPosition;
        }
        // A release only counts when this method also saw the press.
        if (H.IsPointerUp() && mMouseDown)
        {
            mMouseDown = false;
            // Only horizontal drags trigger snapping; a vertical drag leaves the horizontal
            // position where it is.
            if (mScrollDirection == 1)
            {
                mNeedAutoScroll = true;
                // The drag distance is a fraction of screen width, and a positive value means the
                // pointer moved right.
                float dis_x = (H.PointerPosition.x - mMouseDownPos.x) / Screen.width;
                float curScrollValue = m_CategoryListScrollRect.horizontalNormalizedPosition;
                // The value is clamped to 0..1 so that the bracket search below can find an
                // interval containing it.
                curScrollValue = Mathf.Max(0, curScrollValue);
                curScrollValue = Mathf.Min(1, curScrollValue);

                // Half of one page step: 0.125 when the step is 0.25.
                float autoScrollMutationScope = 0.5f * (mHScrollerValueStages[1] - mHScrollerValueStages[0]);
                // A swipe of at least 30% of the screen width moves to the adjacent stop in the
                // swipe direction; a shorter drag snaps to whichever stop is nearest.
                if (Mathf.Abs(dis_x) >= 0.3f)
                {
                    //auto scroll to next value stage
                    int indexAfter = mHScrollerValueStages.Length - 1;
                    int indexBefore = 0;
                    for (int index = 0; index < mHScrollerValueStages.Length - 1; index++)
                    {
                        if (mHScrollerValueStages[index] <= curScrollValue && mHScrollerValueStages[index + 1] >= curScrollValue)
                        {
                            indexAfter = index + 1;
                            indexBefore = index;
                            break;
                        }
                    }
                    // A rightward swipe targets the lower stop (0.5 in that example), and a
                    // leftward swipe targets the higher one (0.75).
                    if (dis_x > 0)
                        mDestScrollValue = mHScrollerValueStages[indexBefore];
                    else
                        mDestScrollValue = mHScrollerValueStages[indexAfter];
                }
                else
                {
                    // The first stop within half a step is chosen; a value of 0.6 with a scope of
                    // 0.125 snaps back to 0.5, because |0.5 - 0.6| = 0.1.
                    for (int index = 0; index < mHScrollerValueStages.Length; index++)
                    {
                        if (Mathf.Abs(mHScrollerValueStages[index] - curScrollValue) <= autoScrollMutationScope)
                        {
                            //auto scroll back to near value stage
                            mDestScrollValue = mHScrollerValueStages[index];
                            mCategoryListCurPage = index + 1;
                            break;
                        }
                    }
                }
            }
        }

        if (mMouseDown)
        {
            // Once the pointer has moved more than 5 pixels from the press point, the larger
            // component decides the axis for the rest of the drag.
            if (mScrollDirection == 0)
            {
                Vector3 disVec = H.PointerPosition - mMouseDownPos;
                if (disVec.magnitude > 5.0f)
                {
                    if (Mathf.Abs(disVec.x) > Mathf.Abs(disVec.y))
                    {
                        mScrollDirection = 1;
        }
                    else
                    {
                        mScrollDirection = 2;
            }
                }
            }
            else if (mScrollDirection == 1)
            {
                // While dragging horizontally, the vertical position is reset every frame to its
                // press-time value, and the else branch does the reverse.
                m_CategoryListScrollRect.verticalNormalizedPosition = mCategoryListPosWhenMouseDown.y;
            }
            else
            {
                m_CategoryListScrollRect.horizontalNormalizedPosition = mCategoryListPosWhenMouseDown.x;
            }
        }

        // Moves toward the target at 10 / groupCount normalized units per second. With 5 groups
        // that is 2 per second, so one 0.25 step takes 0.125 s.
        if (mNeedAutoScroll)
        {
            float x = m_CategoryListScrollRect.horizontalNormalizedPosition;
            float v = 10f / DataOfCategory.LevelCategoryPackMgr.mGroupTypeDic.Count;
            if (x > mDestScrollValue)
            {
                x = x - Time.deltaTime * v;
                // Clamping onto the target lets the exact equality test below end the auto-scroll.
                if (x <= mDestScrollValue)
                {
                    x = mDestScrollValue;
                }
            }
            else if (x < mDestScrollValue)
            {
                x = x + Time.deltaTime * v;
                if (x >= mDestScrollValue)
                {
                    x = mDestScrollValue;
                }
            }
            if (x == mDestScrollValue)
            {
                mNeedAutoScroll = false;
            }
            m_CategoryListScrollRect.horizontalNormalizedPosition = x;
        }
    }

    /// <summary>
    /// Scroll value seen on the previous callback; zero means none has been recorded yet.
    /// </summary>
    Vector2 mOldCategoryScrollValue = Vector2.zero;
    /// <summary>
    /// Scroll rect value callback. It updates the page, group header, arrows and sound when the
    /// position comes close to a stop, then shifts each item horizontally by an amount that depends
    /// on its row.
    /// </summary>
    public void OnCategoryScrollerValueChanged(Vector2 value)
    {
        if (mHScrollerValueStages == null)
            return;

        // A page counts as reached only within 30% of a step of its stop (0.075 for a 0.25 step);
        // between stops, the previous page is kept.
        float mutationScope = mScrollStep * 0.3f;
        for (int index = 0; index < mHScrollerValueStages.Length; index++)
        {
            if (Mathf.Abs(value.x - mHScrollerValueStages[index]) < mutationScope)
            {
                int curPage = index + 1;
                if (curPage == mCategoryListCurPage) break;
                mCategoryListCurPage = curPage;

                UpdateCategoryPageText();

                // Maps the page number to a group key by walking the dictionary in enumeration
                // order, the same order OpenCategoryList used to lay out the columns. Page n is
                // therefore the nth key.
                int curIndex = 1;
                foreach (KeyValuePair<ushort, DataOfCategory.GroupType> item in DataOfCategory.LevelCategoryPackMgr.mGroupTypeDic)
                {
                    if (curIndex == mCategoryListCurPage)
                    {
                        mCurGroupTypeID = item.Key;
                        break;
                    }
                    curIndex++;
                }
                m_UpPanel.OnLoadGroupType(mCurGroupTypeID);
                UpdateCategoryLeftRightArrows(mCurGroupTypeID);

                SoundMgr.PlaySoundEffect("SwitchPage");
                break;
            }
        }
        
        // Each item moves by 500 times the change in x times its row index. A change of 0.01 moves
        // row 3 by 15 units, and row 0 never moves.
        if (mOldCategoryScrollValue != Vector2.zero)
        {
            float disPerPage = value.x - mOldCategoryScrollValue.x;
            float posX = 500 * disPerPage;
            foreach (CategoryItem categoryItem in mCategoryItemList)
            {
                categoryItem.AddXPosDelta(posX * categoryItem.mRowIndex);
        }
        }
        mOldCategoryScrollValue = value;
    
    }

    /// <summary>
    /// Shows the current page over the total, for example "2/5".
    /// </summary>
    void UpdateCategoryPageText() {
        m_CategoryListPageText.text = mCategoryListCurPage.ToString() + "/" + mHScrollerValueStages.Length;
    }

    /// <summary>
    /// Enables each arrow only if the group ID one above or one below exists as a key, so group IDs
    /// are expected to be consecutive. For ID 0, the ushort cast wraps the lower neighbour to
    /// 65535.
    /// </summary>
    void UpdateCategoryLeftRightArrows(ushort curGroupID)
    {
        if (DataOfCategory.LevelCategoryPackMgr.mGroupTypeDic.ContainsKey((ushort)(curGroupID + 1)))
        {
            m_CategoryPageRight.interactable = true;
        }
        else
        {
            m_CategoryPageRight.interactable = false;
        }
        if (DataOfCategory.LevelCategoryPackMgr.mGroupTypeDic.ContainsKey((ushort)(curGroupID - 1)))
        {
            m_CategoryPageLeft.interactable = true;
        }
        else
        {
            m_CategoryPageLeft.interactable = false;
        }
    }

    /// <summary>
    /// Ignored while an auto-scroll is running. It finds the stop nearest the current position and
    /// targets the one before it, then Update animates the move; on the first page it does nothing.
    /// The stages array must already exist.
    /// </summary>
    public void OnClickCategoryLeftArrow()
    {
        if (mNeedAutoScroll)
            return;
        float autoScrollMutationScope = 0.5f * (mHScrollerValueStages[1] - mHScrollerValueStages[0]);
        float curScrollValue = m_CategoryListScrollRect.horizontalNormalizedPosition;
        for (int index = 0; index < mHScrollerValueStages.Length; index++)
        {
            if (Mathf.Abs(mHScrollerValueStages[index] - curScrollValue) <= autoScrollMutationScope)
            {
                if (index <= 0)
                    break;
                mDestScrollValue = mHScrollerValueStages[index - 1];
                mNeedAutoScroll = true;
                break;
            }
        }
    }

    /// <summary>
    /// Mirror of the left arrow: it targets the next stop and does nothing on the last page.
    /// </summary>
    public void OnClickCategoryRightArrow()
    {
        if (mNeedAutoScroll)
            return;
        float autoScrollMutationScope = 0.5f * (mHScrollerValueStages[1] - mHScrollerValueStages[0]);
        float curScrollValue = m_CategoryListScrollRect.horizontalNormalizedPosition;
        for (int index = 0; index < mHScrollerValueStages.Length; index++)
        {
            if (Mathf.Abs(mHScrollerValueStages[index] - curScrollValue) <= autoScrollMutationScope)
            {
                if (index >= mHScrollerValueStages.Length - 1)
                    break;
                mDestScrollValue = mHScrollerValueStages[index + 1];
                mNeedAutoScroll = true;
                break;
            }
        }
    }

}
