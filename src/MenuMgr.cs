/*
 * Menu state machine that starts in the Level state once after returning from a game; enabling and
 * disabling bracket the Menu page.
 */
using UnityEngine;

public class MenuMgr : LogicStateMachine {
    public static bool mReturnFromGame = false;

    void Start()
    {
        base.Start();
        if(mReturnFromGame)
        {
            ChangeState("Level");
            mReturnFromGame = false;
        }
    }

    void OnEnable()
    {
        UmengMgr.PageBegin("Menu");
    }

    void OnDisable()
    {
        UmengMgr.PageEnd("Menu");
    }

}
