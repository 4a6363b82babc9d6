// Stand-in for the Game scene file (Unity scenes are not available here): GameLogic with its states Ready, Game and Result, the move guide, pause panel and level info.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class GameScene
    {
        public static void Build()
        {
            Kit.Camera();
            Kit.Obj<EventSystem>("EventSystem");
            Kit.Obj<AutoReturnStartScene>("AutoReturnStartScene");
            RectTransform canvas = Kit.Canvas("GameCanvas", null, true);

            GameObject logicObj = Kit.Obj("GameLogic");
            GameLogic logic = logicObj.AddComponent<GameLogic>();
            // The state objects start inactive; the first one (Ready) is entered first.
            GS_Ready ready = Kit.Obj<GS_Ready>("Ready", logicObj.transform, false);
            GS_Game game = Kit.Obj<GS_Game>("Game", logicObj.transform, false);
            GS_Result result = Kit.Obj<GS_Result>("Result", logicObj.transform, false);

            // The board is made at this point (screen pixels 30..690 wide, 260..920 high).
            logic.m_BoardCreatePosition = Kit.Obj("BoardCreatePosition").transform;
            logic.m_BoardCreatePosition.position = new Vector3(0, -0.5f, 0);
            logic.m_MoveGuide = MoveGuide();

            GameObject redTip = Kit.Obj("RedblockMoveTip", null, false);
            redTip.transform.position = new Vector3(0, 0, -0.5f);
            redTip.AddComponent<SpriteRenderer>().sprite = Kit.BlankSprite(2, 1);
            ready.m_RedblockMoveTip = redTip;

            // Top bar, shown in every state: level number, moves, stored stars, level info.
            RectTransform top = Kit.UI("TopBar", canvas, 0, 540, 720, 200);
            ready.m_LevelText = Kit.Text("LevelText", top);
            ready.m_CurMovesText = Kit.Text("MovesText", top);
            game.m_CurMovesText = ready.m_CurMovesText;
            ready.m_Stars = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                ready.m_Stars[i] = Kit.Text("Star" + i, top, "*").gameObject;
            }
            ready.m_Crown = Kit.Text("Crown", top, "Crown").gameObject;
            ready.m_MiddleStarBg = Kit.Image("MiddleStarBg", top).gameObject;
            LevelInfoUI info = Kit.UI<LevelInfoUI>("LevelInfo", top);
            info.m_CategoryNameImage = Kit.Image("CategoryName", info.transform);
            info.m_LeftButton = Kit.Button("OnLeftButton", info.transform, info.OnLeftButton);
            info.m_RightButton = Kit.Button("OnRightButton", info.transform, info.OnRightButton);
            NewCagtegoryNotice notice = Kit.UI<NewCagtegoryNotice>("NewCategoryNotice", canvas);
            ((RectTransform)notice.transform).anchoredPosition = new Vector2(0, 360);
            notice.m_Belt = Kit.UI("Belt", notice.transform).gameObject;
            notice.m_CategoryName = Kit.Image("CategoryName", notice.m_Belt.transform);

            ready.m_ReadyUI = Kit.UI("ReadyUI", canvas, 0, 0, 720, 1280, false).gameObject;

            // Game state's buttons along the bottom.
            RectTransform gameUI = Kit.UI("GameUI", canvas, 0, -540, 720, 200, false);
            game.m_GameUI = gameUI.gameObject;
            Kit.Button("OnPauseBtn", gameUI, game.OnPauseBtn);
            Kit.Button("OnUndoBtn", gameUI, game.OnUndoBtn);
            Kit.Button("OnRestartBtn", gameUI, game.OnRestartBtn);
            Kit.Button("OnTakeScreenShot", gameUI, game.OnTakeScreenShot);
            TipItemIcon(Kit.Button("OnUseTipBtn", gameUI, game.OnUseTipBtn));

            GameObject pauseUI = PauseUI(canvas);
            ready.m_PauseUI = pauseUI;
            game.m_PauseUI = pauseUI;
            ready.m_HelpUI = HelpUI(canvas);
            Result(result, canvas);
        }

        /// <summary>Frames and arrows for the guided moves: world sprites of the blocks' shapes, 1 unit a cell.</summary>
        static MoveGuide MoveGuide()
        {
            GameObject go = Kit.Obj("MoveGuide", null, false);
            MoveGuide guide = go.AddComponent<MoveGuide>();
            guide.m_Frame_H2 = Sprite("Frame_H_2", go.transform, 2, 1);
            guide.m_Frame_H3 = Sprite("Frame_H_3", go.transform, 3, 1);
            guide.m_Frame_H4 = Sprite("Frame_H_4", go.transform, 4, 1);
            guide.m_Frame_V2 = Sprite("Frame_V_2", go.transform, 1, 2);
            guide.m_Frame_V3 = Sprite("Frame_V_3", go.transform, 1, 3);
            guide.m_Frame_V4 = Sprite("Frame_V_4", go.transform, 1, 4);
            guide.m_Frame_SQ2 = Sprite("Frame_SQ_2", go.transform, 2, 2);
            guide.m_Arrow_Up = Sprite("Arrow_Up", go.transform, 1, 1);
            guide.m_Arrow_Down = Sprite("Arrow_Down", go.transform, 1, 1);
            guide.m_Arrow_Left = Sprite("Arrow_Left", go.transform, 1, 1);
            guide.m_Arrow_Right = Sprite("Arrow_Right", go.transform, 1, 1);
            return guide;
        }

        static GameObject Sprite(string name, Transform parent, int w, int h)
        {
            GameObject go = Kit.Obj(name, parent);
            go.transform.localPosition = new Vector3(0, 0, -0.2f);
            go.AddComponent<SpriteRenderer>().sprite = Kit.BlankSprite(w, h);
            return go;
        }

        static void TipItemIcon(Button button)
        {
            TipItemIcon icon = button.gameObject.AddComponent<TipItemIcon>();
            icon.m_ItemButton = button;
            icon.m_ItemCountBg = Kit.Image("ItemCountBg", button.transform).gameObject;
            icon.m_ItemCount = Kit.Text("ItemCount", icon.m_ItemCountBg.transform);
            icon.m_AddSign = Kit.Text("AddSign", button.transform, "+").gameObject;
            icon.m_Glow = Kit.Image("Glow", button.transform).gameObject;
        }

        /// <summary>The pause panel over a mask that keeps the board from taking the pointer.</summary>
        static GameObject PauseUI(Transform canvas)
        {
            RectTransform root = Kit.UI("PauseUI", canvas, 0, 0, 720, 1280, false);
            PauseUI pause = root.gameObject.AddComponent<PauseUI>();
            Kit.Image("Mask", root).rectTransform.sizeDelta = new Vector2(720, 1280);
            RectTransform panel = Kit.UI("PausePanel", root, 0, 100, 500, 600);
            pause.m_PausePanel = panel.gameObject;
            Kit.Text("Title", panel, "Paused");
            Kit.Button("OnContinueBtn", panel, pause.OnContinueBtn);
            Kit.Button("OnReplayBtn", panel, pause.OnReplayBtn);
            Kit.Button("OnReturnMenuBtn", panel, pause.OnReturnMenuBtn);
            pause.m_WatchAdBtn = Kit.Button("OnWatchAdBtn", panel, pause.OnWatchAdBtn);
            return root.gameObject;
        }

        /// <summary>The help shown on level 5's first play; its close button hides this parent.</summary>
        static GameObject HelpUI(Transform canvas)
        {
            RectTransform root = Kit.UI("HelpUI", canvas, 0, 0, 720, 1280, false);
            Kit.Image("Mask", root).rectTransform.sizeDelta = new Vector2(720, 1280);
            HelpPanel help = Kit.UI<HelpPanel>("HelpPanel", root);
            ((RectTransform)help.transform).anchoredPosition = new Vector2(0, 100);
            Kit.Text("HelpText", help.transform, "Drag the blocks to let the red block out");
            Kit.Button("OnCloseBtn", help.transform, help.OnCloseBtn);
            return root.gameObject;
        }

        static void Result(GS_Result result, Transform canvas)
        {
            RectTransform win = Kit.UI("ResultUI_Win", canvas, 0, 0, 720, 1280, false);
            result.m_ResultUI_Win = win.gameObject;
            result.m_Win_BlackBg = Kit.Image("BlackBg", win);
            result.m_Win_BlackBg.rectTransform.sizeDelta = new Vector2(720, 1280);

            RectTransform panel = Kit.UI("WinPanel", win, 0, 100, 600, 700);
            result.m_Win_Panel = panel.gameObject;
            result.m_Win_Title_Perfect = Kit.Text("Title_Perfect", panel, "Perfect").gameObject;
            result.m_Win_Title_Passed = Kit.Text("Title_Passed", panel, "Passed").gameObject;
            result.m_Win_Stars = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                result.m_Win_Stars[i] = Kit.Text("WinStar" + i, panel, "*").gameObject;
            }
            result.m_Win_Crown = Kit.Text("WinCrown", panel, "Crown").gameObject;
            result.m_Win_Moves = Kit.UI("Moves", panel).gameObject;
            result.m_Win_MovesText = Kit.Text("MovesText", result.m_Win_Moves.transform);
            result.m_Win_Best = Kit.UI("Best", panel).gameObject;
            result.m_Win_BestText = Kit.Text("BestText", result.m_Win_Best.transform);
            result.m_Win_Perfect = Kit.UI("Perfect", panel).gameObject;
            result.m_Win_PerfectText = Kit.Text("PerfectText", result.m_Win_Perfect.transform);
            result.m_Win_BottomButtons = new GameObject[]
            {
                Kit.Button("OnNextBtn", panel, result.OnNextBtn).gameObject,
                Kit.Button("OnRestartBtn", panel, result.OnRestartBtn).gameObject,
                Kit.Button("OnMainMenuBtn", panel, result.OnMainMenuBtn).gameObject,
            };
            result.m_Win_AutoNextLevelProgress = Kit.UI<Slider>("AutoNextLevelProgress", panel);

            RectTransform shake = Kit.UI("ShakeGiftPanel", win, 0, -450, 600, 200, false);
            result.m_Win_ShakeGiftPanel = shake.gameObject;
            Kit.Text("Label", shake, "Shake the phone or tap for a gift");
            Kit.Button("OnClickShakePhonePanel", shake, result.OnClickShakePhonePanel);

            RectTransform gift = Kit.UI("OpenGiftPanel", win, 0, 0, 600, 600, false);
            OpenGiftPanel openGift = gift.gameObject.AddComponent<OpenGiftPanel>();
            result.m_Win_OpenGiftPanel = gift.gameObject;
            openGift.m_ItemCount = Kit.Text("ItemCount", gift);
            openGift.m_WatchAdBtn = Kit.Button("OnPlayAdBtn", gift, openGift.OnPlayAdBtn);
            openGift.m_TimeCountDown = Kit.UI<Slider>("TimeCountDown", gift);
            Kit.Button("OnCloseBtn", gift, openGift.OnCloseBtn);

            RectTransform watchAd = Kit.UI("WatchAdPanel", win, 0, -450, 600, 200, false);
            result.m_Win_WatchAdPanel = watchAd.gameObject;
            Kit.Text("Label", watchAd, "Watch a video for a tip");
            Kit.Button("OnClickWatchVideoGetBonusBtn", watchAd, result.OnClickWatchVideoGetBonusBtn);

            result.m_ResultUI_Lose = Kit.UI("ResultUI_Lose", canvas, 0, 0, 720, 1280, false).gameObject;
        }
    }
}
