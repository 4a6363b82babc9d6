// Stand-in for the Award scene file (Unity scenes are not available here).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>The daily award: seven day icons, today's count, Claim and Close.</summary>
    public static class AwardScene
    {
        static readonly int[] sAwardCounts = { 1, 1, 2, 2, 3, 3, 5 };

        public static void Build()
        {
            Kit.Camera();
            RectTransform canvas = Kit.Canvas("AwardCanvas");

            AwardMgr mgr = Kit.Obj<AwardMgr>("AwardMgr");
            RectTransform dialog = Kit.UI("AwardDialog", canvas, 0, 0, 640, 900);
            mgr.m_AwardDialog = dialog.gameObject;

            mgr.m_AwardDayIconList = new AwardDayIcon[sAwardCounts.Length];
            for (int i = 0; i < sAwardCounts.Length; i++)
            {
                RectTransform dayRt = Kit.UI("Day" + (i + 1), dialog, -240 + (i % 4) * 160, 250 - (i / 4) * 200, 140, 180);
                AwardDayIcon day = dayRt.gameObject.AddComponent<AwardDayIcon>();
                day.m_Day = i + 1;
                day.m_AwardCount = sAwardCounts[i];
                day.m_DayIconBg = dayRt.gameObject.AddComponent<Image>();
                day.m_DayText = Kit.Text("DayText", dayRt, "Day " + (i + 1));
                day.m_ItemCountText = Kit.Text("Count", dayRt);
                day.m_CheckMark = Kit.Image("CheckMark", dayRt);
                Kit.Text("Label", day.m_CheckMark.transform, "claimed");
                day.m_NormalDayIconSprite = Kit.BlankSprite(1, 1);
                day.m_GreenDayIconSprite = Kit.BlankSprite(1, 1);
                mgr.m_AwardDayIconList[i] = day;
            }

            mgr.m_AwardCount = Kit.Text("AwardCount", dialog);
            mgr.m_ClamAwardButton = Kit.Button("ClaimBtn", dialog, mgr.OnClaimBtn);
            mgr.m_CloseBtn = Kit.Button("CloseBtn", dialog, mgr.OnCloseBtn).gameObject;
        }
    }
}
