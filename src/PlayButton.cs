/*
 * Makes a slide-to-choose play button. While pressed, it follows the pointer horizontally in
 * canvas units and fires OnEnterNextGame when dragged right past 40% of mCanvasWidth, or
 * OnEnterCategoryUI when dragged left past it. On release a 20% threshold applies instead. A tap
 * picks the destination by whether level 1 has any stars, and a short drag glides back to centre
 * in Update before the idle ping-pong animation restarts. OnPointerDown and OnPointerUp must be
 * wired to the button's pointer events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayButton : MonoBehaviour {
    Vector3 mMouseDownPos = Vector3.zero;
    Vector3 mMouseDownButtonPos = Vector3.zero;

    bool mIsPointerDown = false;

    /// <summary>
    /// Canvas width used for the thresholds: 40% is 256 units and 20% is 128.
    /// </summary>
    float mCanvasWidth = 640;
    RectTransform mRectTranform;

    public Animation m_PingPongAnim;

    float mMouseDownMoveXDelta = 0;
    bool mResetPos = false;

    void Start () {

    }

    /// <summary>
    /// Re-centres the button and clears any drag or glide state each time it becomes active.
    /// </summary>
    void OnEnable()
    {
        mIsPointerDown = false;
        if (mRectTranform == null)
        {
            mRectTranform = GetComponent<RectTransform>();
        }
        Vector3 p = mRectTranform.anchoredPosition3D;
        p.x = 0f;
        mRectTranform.anchoredPosition3D = p;

        mResetPos = false;

        m_PingPongAnim.Play();
    }
	
	void Update () {
	    if (mIsPointerDown)
        {
            m_PingPongAnim.Stop();

            if (mRectTranform == null)
            {
                mRectTranform = GetComponent<RectTransform>();
            }
            Vector3 disPos = H.PointerPosition - mMouseDownPos;

            disPos.y = 0;
            disPos.z = 0;

            // Converts screen pixels to canvas units; a 540-pixel drag on a 1080-wide screen gives
            // 320, which is past 256, so the next game is entered.
            float value = (disPos.x / Screen.width) * mCanvasWidth;
            Vector3 pos = mMouseDownButtonPos;
            pos.x += value;
            mRectTranform.anchoredPosition3D = pos;

            //EnterPlayState
            if (mRectTranform.anchoredPosition3D.x >= mCanvasWidth * 0.4f)
            {
                EnterNextGame();
            }
            //EnterLevelSelectState
            else if (mRectTranform.anchoredPosition3D.x <= -mCanvasWidth * 0.4f)
            {
                EnterCategoryUI();
            }

            //play slide sound
            if (mMouseDownMoveXDelta < 5 && Mathf.Abs(disPos.x) >= 5)
            {
                SoundMgr.PlaySoundEffect("BlockSlide");
            }
            mMouseDownMoveXDelta = Mathf.Abs(disPos.x);
        }
        else
        {
            if (mResetPos)
            {
                // Glides back at 200 units per second, so an offset of 100 takes 0.5 s. The
                // animation restarts once the button is exactly centred.
                float resetSpeed = 200;
                Vector3 pos = mRectTranform.anchoredPosition3D;
                if (pos.x > 0)
                {
                    pos.x -= Time.deltaTime * resetSpeed;
                    if (pos.x <= 0)
                    {
                        pos.x = 0;
                        mResetPos = false;
                        m_PingPongAnim.Play();
                    }
                }
                else if (pos.x < 0)
                {
                    pos.x += Time.deltaTime * resetSpeed;
                    if (pos.x >= 0)
                    {
                        pos.x = 0;
                        mResetPos = false;
                        m_PingPongAnim.Play();
                    }
                }
                else
                {
                    mResetPos = false;
                    m_PingPongAnim.Play();
                }
                mRectTranform.anchoredPosition3D = pos;
            }
        }
	}

    public void OnPointerDown()
    {
        mIsPointerDown = true;
        mMouseDownPos = H.PointerPosition;
        mMouseDownButtonPos = (transform as RectTransform).anchoredPosition3D;
        mMouseDownMoveXDelta = 0;

        mResetPos = false;
    }

    public void OnPointerUp()
    {
        mIsPointerDown = false;

        // The release thresholds are half of those checked during the drag.
        if (mRectTranform.anchoredPosition3D.x >= mCanvasWidth * 0.2f)
        {
            EnterNextGame();
        }
        else if (mRectTranform.anchoredPosition3D.x <= -mCanvasWidth * 0.2f)
        {
            EnterCategoryUI();
        }
        else
        {
            // A tap is a press that never moved more than 5 pixels.
            if (mMouseDownMoveXDelta <= 5)
            {
                //直接跳转到下一关
                if (DataOfCategory.LevelCategoryPackMgr.GetLevelStars(1) == 0)
                {
                    EnterNextGame();
                }
                else
                {
                    EnterCategoryUI();
                }
                SoundMgr.PlaySoundEffect("ButtonClick");
            }
            else
            {
                // A drag that ended short of both thresholds glides back in Update.
                mResetPos = true;
            }
        }
    }


    void EnterCategoryUI()
    {
        PluginUtil.TouchFeedBack();
        EventMgr.FireEvent("OnEnterCategoryUI", null);
    }

    void EnterNextGame()
    {
        PluginUtil.TouchFeedBack();
        EventMgr.FireEvent("OnEnterNextGame", null);
    }
}
