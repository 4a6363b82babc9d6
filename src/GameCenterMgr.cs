/*
 * Holds the currently enabled component in a static field, set when enabled and cleared when
 * disabled, next to a leaderboard identifier constant.
 */
using UnityEngine;

public class GameCenterMgr : MonoBehaviour {

    static GameCenterMgr mInstance = null;

    public const string RankName = "com.alvotor.testapp.scorerank1";

    void Start()
    {

    }

    void OnEnable()
    {
        mInstance = this;
    }

    void OnDisable()
    {
        mInstance = null;
    }

    public static void ShowLeaderBoardUI()
    {
    }

    public static void ReportScore(long score,string leaderboardName)
    {
    }
}
