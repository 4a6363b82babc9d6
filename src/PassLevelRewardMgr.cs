/*
 * Runs a repeating ten-level task. StartTask arms it once, each OnNewLevelPassed call raises a
 * shared counter and shows a progress tip, and the tenth pass shows a completion tip whose
 * callback grants a reward and restarts counting. All state lives on the static instance set in
 * Start, so both static entry points do nothing before then.
 */
using UnityEngine;

public class PassLevelRewardMgr : MonoBehaviour {

    public static PassLevelRewardMgr mInstance;

    private int mTaskCounter;

    private const int mTaskMaxCount = 10;

    private bool mTaskStarted;

    void Start() {
        mInstance = this;
        Invoke("Init", 0.01f); // 延后一帧触发
    }

    /// <summary>
    /// 触发任务计数
    /// </summary>
    public static void OnNewLevelPassed() {
        if (mInstance == null) {
            return;
        }
        if (!mInstance.mTaskStarted) {
            return;
        }
        mInstance.mTaskCounter++;

        // The bar animates from the previous fraction to the new one. For example, a counter of 3
        // gives 0.2 to 0.3, and the text shows 7 remaining.
        float progCur = (float)(mInstance.mTaskCounter - 1) / mTaskMaxCount;
        float progNew = (float)mInstance.mTaskCounter / mTaskMaxCount;

        if (mInstance.mTaskCounter >= mTaskMaxCount) {
            GameTipMgr.AddProgressTip(StaticData.StringMgr.Get("任务完成提示"), progCur, progNew, "giftbox", () => {
                // Range(0,100) yields 0 to 99, so the tip item comes on 49 of 100 outcomes and the
                // extra star on the rest.
                if (Random.Range(0, 100) > 50) {
                    GlobalData.AddTipItem(2, GlobalDefine.EItemSource.Default);
                }
                else {
                    DataOfCategory.LevelCategoryPackMgr.AddExtraStars(1);
                }
                // The counter resets only when the tip callback runs, while mTaskStarted stays
                // true, so the next cycle begins at once.
                mInstance.mTaskCounter = 0;
                string _taskStart = StaticData.StringMgr.Get("后续任务开始提示");
                _taskStart = _taskStart.Replace("[%d]", mTaskMaxCount.ToString());
                GameTipMgr.AddTextIconTip(StaticData.StringMgr.Get("任务提示标题"), _taskStart, "panda", null);
            });
        }
        else {
            GameTipMgr.AddProgressTip(StaticData.StringMgr.Get("任务进度提示").Replace("[%d]", Mathf.Max(0, mTaskMaxCount - mInstance.mTaskCounter).ToString()), progCur, progNew, "giftbox", null);    
        }
    }

    public static void StartTask()
    {
        if (mInstance == null)
        {
            return;
        }
        if (mInstance.mTaskStarted)
        {
            return;
        }
        mInstance.mTaskStarted = true;
        mInstance.mTaskCounter = 0;
        string _taskStart = StaticData.StringMgr.Get("任务开始提示");
        _taskStart = _taskStart.Replace("[%d]", mTaskMaxCount.ToString());
        GameTipMgr.AddTextIconTip(StaticData.StringMgr.Get("任务提示标题"), _taskStart, "panda", null);
    }
}
