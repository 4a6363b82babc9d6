// Stand-in for the Start scene file (Unity scenes are not available here).
using UnityEngine;

namespace Player
{
    /// <summary>The launch scene: GlobalObjs (once per run), the logo, and StartMgr, which opens Award after the logo.</summary>
    public static class StartScene
    {
        public static void Build()
        {
            if (GameObject.Find("GlobalObjs") == null)
            {
                GlobalObjs.Build();
            }
            Kit.Camera();
            Kit.Obj<StartMgr>("StartMgr");
            GameObject logo = Kit.Obj("Logo");
            logo.AddComponent<SpriteRenderer>().sprite = Kit.BlankSprite(4, 2);
            logo.AddComponent<LogoPlayer>().m_PlayTime = 2f;
        }
    }
}
