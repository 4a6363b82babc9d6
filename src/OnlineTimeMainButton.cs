/*
 * Shows the countdown, or an open sign, on the floating reward button and refreshes it every half
 * second. A press is treated as a tap or a vertical drag: movement of at most 6 pixels between
 * press and release opens the reward panel, while larger movement drags the button along y with x
 * held fixed.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineTimeMainButton : MonoBehaviour
{
    public Text m_TimeText;
    public GameObject m_OpenSign;
    private Vector3 mMouseDownScreenPos;
    private Vector3 mMouseDownPosAndButtonPosDiffOnScreen;
    private bool mIsMouseDown = false;
    private float mTimeFlies = 0;

    private RectTransform mButtonRectTransform;
    private RectTransform mParentRectTransform;

    void Start()
    {

    }

    private void OnEnable()
    {
        // Pushing the counter past 0.5 forces a refresh on the first frame after enabling.
        mTimeFlies = 10;
    }
    void Update()
    {
        mTimeFlies += Time.deltaTime;
        if (mTimeFlies >= 0.5f)
        {
            m_TimeText.text = H.GetTimeString((int)OnlineTimeRewardMgr.NextRewardCountDownTime);
            mTimeFlies = 0;

            if(OnlineTimeRewardMgr.NextRewardCountDownTime <= 0)
            {
                m_OpenSign.SetActive(true);
                m_TimeText.gameObject.SetActive(false);
            }
            else
            {
                m_OpenSign.SetActive(false);
                m_TimeText.gameObject.SetActive(true);
            }
        }

        

        // A pointer release seen here ends the drag, in addition to OnMouseUp.
        if (H.IsPointerUp())
        {
            if(mIsMouseDown)
            {
                mIsMouseDown = false;
            }
        }

        if (mIsMouseDown)
        {
            Vector3 pointerPosition = H.PointerPosition;
            if((pointerPosition - mMouseDownScreenPos).magnitude > 6)
            {
                // Locking x to the press position keeps the drag vertical. The stored offset keeps
                // the button at the same distance from the pointer as at the press.
                pointerPosition.x = mMouseDownScreenPos.x;
                Vector3 buttonScreenPos = pointerPosition + mMouseDownPosAndButtonPosDiffOnScreen;

                if(mButtonRectTransform == null)
                {
                    mButtonRectTransform = this.transform as RectTransform;
                    mParentRectTransform = this.transform.parent as RectTransform;
                }
                // This is the inverse of the mapping in OnMouseDown and treats the parent as
                // filling the screen with its origin at the centre.
                Vector3 newPos = new Vector3(buttonScreenPos.x * mParentRectTransform.rect.width / Screen.width - mParentRectTransform.rect.width/2,
                                    buttonScreenPos.y * mParentRectTransform.rect.height / Screen.height - mParentRectTransform.rect.height / 2, 0);
                mButtonRectTransform.localPosition = newPos;
            }
        }
    }

    public void OnMouseDown()
    {
        mMouseDownScreenPos = H.PointerPosition;
        mIsMouseDown = true;
        if (mButtonRectTransform == null)
        {
            mButtonRectTransform = this.transform as RectTransform;
            mParentRectTransform = this.transform.parent as RectTransform;
        }
        // Converts the button's local position to screen pixels. With a 1080×1920 parent on a
        // 540×960 screen, local (0, 300) maps to (270, 630).
        Vector3 buttonScreenPos = new Vector3((mParentRectTransform.rect.width/2 + mButtonRectTransform.localPosition.x) * Screen.width/mParentRectTransform.rect.width,
                                (mParentRectTransform.rect.height / 2 + mButtonRectTransform.localPosition.y) * Screen.height / mParentRectTransform.rect.height, 0);
        mMouseDownPosAndButtonPosDiffOnScreen = buttonScreenPos - mMouseDownScreenPos;
        Debug.Log("MouseDownScreenPos:" + mMouseDownScreenPos.x + "|" + mMouseDownScreenPos.y);
        Debug.Log("MouseDownButtonScreenPos:" + buttonScreenPos.x + "|" + buttonScreenPos.y);

    }

    public void OnMouseUp()
    {
        mIsMouseDown = false;
        Vector3 pointerPosition = H.PointerPosition;
        // This uses the same 6-pixel threshold as Update, so a press that never started a drag
        // counts as a click.
        if ((pointerPosition - mMouseDownScreenPos).magnitude <= 6)
        {
            this.OnClicked();
        }
    }

    public void OnClicked()
    {
        OnlineTimeRewardMgr.mInstance.OnClickTimeRewardMainBtn();
        PluginUtil.TouchFeedBack();
    }
}
