/*
 * Queues pop-up tips and shows them one at a time, each on the panel that matches its type. The
 * static Add methods build a TextOnlyTip, TextIconTip or ProgressTip and append it to the queue of
 * the single live instance. Update takes tips off the front only while all three panels are
 * inactive. Each panel hides itself when its tip is done, which lets the next tip through. Tips
 * added before Start has set the instance are dropped without notice.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameTipMgr : MonoBehaviour {

    static GameTipMgr mInstance = null;

    /// <summary>
    /// First-in, first-out: Add methods append at the end and Update removes index 0.
    /// </summary>
    public List<TipBase> m_TipQueue = new List<TipBase>();

    /// <summary>
    /// Pairs a name with a sprite, so callers can ask for an icon by string instead of holding the
    /// sprite.
    /// </summary>
    [Serializable]
    public class NamedIcon
    {
        public string m_Name;
        public Sprite m_Icon;
    }

    /// <summary>
    /// Searched in order by the icon tip methods; when two entries share a name, the earlier one
    /// wins.
    /// </summary>
    public NamedIcon[] m_NamedIcons;

    public TipPanelBase m_TextOnlyTipPanel;
    public TipPanelBase m_TextIconTipPanel;
    public TipPanelBase m_ProgressTipPanel;

    void Start()
    {
        mInstance = this;
    }

    /// <summary>
    /// The panels act as a single display slot. While any of them is active, the queue waits, even
    /// if the pending tip would use a different panel.
    /// </summary>
    void Update()
    {
        if (m_TipQueue.Count == 0)
            return;
        if (m_TextOnlyTipPanel.gameObject.activeInHierarchy)
            return;
        if (m_TextIconTipPanel.gameObject.activeInHierarchy)
            return;
        if (m_ProgressTipPanel.gameObject.activeInHierarchy)
            return;

        // The tip leaves the queue before it is shown, so a tip whose type has no case is simply
        // lost.
        TipBase curTip = m_TipQueue[0];
        m_TipQueue.RemoveAt(0);

        switch (curTip.mType)
        {
            case ETipType.TextOnly:
                // The panel is activated before SetTip because SetTip starts a coroutine, and
                // Unity cannot start a coroutine on an inactive GameObject.
                m_TextOnlyTipPanel.gameObject.SetActive(true);
                m_TextOnlyTipPanel.SetTip(curTip);
                break;
            case ETipType.TextIcon:
                m_TextIconTipPanel.gameObject.SetActive(true);
                m_TextIconTipPanel.SetTip(curTip);
                break;
            case ETipType.Progress:
                m_ProgressTipPanel.gameObject.SetActive(true);
                m_ProgressTipPanel.SetTip(curTip);
                break;
            default:
                break;
        }
    }

    public static void AddTextTip(string title,string text,Action finishAction = null)
    {
        if (mInstance == null)
            return;
        var newTip = new TextOnlyTip(title, text, finishAction);
        mInstance.m_TipQueue.Add(newTip);
    }

    public static void AddTextIconTip(string title, string text, string iconName, Action finishAction = null)
    {
        if (mInstance == null)
            return;

        Sprite iconSprite = null;
        foreach(var namedIcon in mInstance.m_NamedIcons)
        {
            if (namedIcon.m_Name.Equals(iconName))
            {
                iconSprite = namedIcon.m_Icon;
                break;
            }
        }
        // A missing icon is only logged. The tip is still queued with a null sprite, and the panel
        // shows it that way.
        if (iconSprite == null)
        {
            Debug.LogError("GameTipMgr.AddTextIconTip : Didfn't find named icon :" + iconName);
        }
        var newTip = new TextIconTip(title, text, iconSprite, finishAction);
        mInstance.m_TipQueue.Add(newTip);
    }

    public static void AddProgressTip(string title, float fromPercent,float toPercent, string iconName, Action finishAction = null)
    {
        if (mInstance == null)
            return;

        Sprite iconSprite = null;
        foreach (var namedIcon in mInstance.m_NamedIcons)
        {
            if (namedIcon.m_Name.Equals(iconName))
            {
                iconSprite = namedIcon.m_Icon;
                break;
            }
        }
        if (iconSprite == null)
        {
            Debug.LogError("GameTipMgr.AddProgressTip : Didfn't find named icon :" + iconName);
        }
        // The two percents become slider values on the progress panel, which animates from the
        // first to the second.
        var newTip = new ProgressTip(title, fromPercent,toPercent, iconSprite, finishAction);
        mInstance.m_TipQueue.Add(newTip);
    }
}

public abstract class TipBase
{
    public ETipType mType;
    /// <summary>
    /// Panels call this when the tip has slid away, or at once if they get a tip of the wrong type.
    /// </summary>
    public Action mFinishAction = null;

    public TipBase(ETipType type,Action finishAction)
    {
        mType = type;
        mFinishAction = finishAction;
    }
}

public class TextOnlyTip : TipBase
{
    public string mTitle ="";
    public string mText = "";

    public TextOnlyTip(string title, string text, Action finishAction):base(ETipType.TextOnly,finishAction)
    {
        mTitle = title;
        mText = text;
    }
}

public class TextIconTip : TipBase
{
    public string mTitle ="";
    public Sprite mIconSprite = null;
    public string mText = "";

    public TextIconTip(string title, string text, Sprite iconSprite, Action finishAction) : base(ETipType.TextIcon, finishAction)
    {
        mTitle = title;
        mText = text;
        mIconSprite = iconSprite;
    }
}

public class ProgressTip : TipBase
{
    public string mTitle = "";
    public float mFromPercent = 0f;
    public float mToPercent = 0f;
    public Sprite mIconSprite = null;

    public ProgressTip(string title, float fromPercent, float toPercent, Sprite iconSprite, Action finishAction) : base(ETipType.Progress, finishAction)
    {
        mTitle = title;
        mIconSprite = iconSprite;
        mFromPercent = fromPercent;
        mToPercent = toPercent;
    }
}
