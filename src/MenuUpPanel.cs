/*
 * Top panel that drops 5 units into its start position over 0.2 s when shown, rises by the same
 * amount on close, and shows the background and title for a group type.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuUpPanel : MonoBehaviour {
    public Sprite[] m_BgTextures;
    private Vector3 m_InitPos = Vector3.zero;
    public Image m_GroupTitle;
    public Image m_PanelBg;

	// Use this for initialization
	void Start () {
        m_InitPos = gameObject.transform.position;
        PlayShowAnimation();
    }

    void OnEnable()
    {
        PlayShowAnimation();
    }

    private void PlayShowAnimation()
    {
        // A zero y means Start has not yet taken the position, so the first OnEnable is skipped; a
        // panel resting at world y 0 never animates.
        if (m_InitPos.y == 0)
        {
            return;
        }

        gameObject.transform.position = m_InitPos + new Vector3(0, 5, 0);
        iTween.MoveTo(gameObject, iTween.Hash("position", m_InitPos, "time", 0.2f));
    }

    public void PlayCloseAnimation(float time)
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", m_InitPos + new Vector3(0, 5, 0), "time", time));
    }

    public void OnLoadGroupType(ushort groupTypeID)
    {
        try
        {
            // Group types count from 1; an ID outside the array, including 0, throws and falls
            // back to the first background.
            m_PanelBg.sprite = m_BgTextures[groupTypeID - 1];
        }
        catch (System.Exception)
        {
            m_PanelBg.sprite = m_BgTextures[0];
        }

        if (StaticData.StringMgr.IsChinese)
        {
            m_GroupTitle.sprite = H.GetResourceSprite("GroupType_" + groupTypeID + "_cn", "GroupTypeName");
        }
        else
        {
            m_GroupTitle.sprite = H.GetResourceSprite("GroupType_" + groupTypeID + "_en", "GroupTypeName");
        }

        m_GroupTitle.SetNativeSize();
    }
}
