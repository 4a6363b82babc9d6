// Stand-in for the GlobalObjs prefab of the Start scene (Unity prefabs are not available here).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>The managers every scene uses, on one root kept across scenes.</summary>
    public static class GlobalObjs
    {
        public static GameObject Build()
        {
            GameObject root = Kit.Obj("GlobalObjs");
            root.AddComponent<DontDestroy>();
            root.AddComponent<AutoCollect>();
            root.AddComponent<GlobalData>();
            root.AddComponent<AdManager>();
            root.AddComponent<ConsentMsgReceiver>();
            root.AddComponent<UmengMgr>();
            root.AddComponent<UmengManager>();
            root.AddComponent<SoundMgr>();
            // The block textures are plain fills made by BlockTextures below, in place of block
            // art.
            root.AddComponent<PreviewCreator>().m_PreviewBlockTextures = BlockTextures();

            RectTransform canvas = Kit.Canvas("Canvas", root.transform, true);

            IAPManager iap = root.AddComponent<IAPManager>();
            iap.m_BlackMask = Kit.Image("IAPBlackMask", canvas).gameObject;

            BuildTips(root, canvas);
            BuildOnlineTime(root, canvas);
            BuildEffects(root, canvas);
            BuildWatchAdDialog(canvas);

            root.AddComponent<PassLevelRewardMgr>();
            BuildDebugPanel();
            return root;
        }

        static void BuildTips(GameObject root, Transform canvas)
        {
            GameTipMgr tips = root.AddComponent<GameTipMgr>();
            tips.m_NamedIcons = new GameTipMgr.NamedIcon[5];
            string[] names = { "tipitem", "star", "unlock", "panda", "giftbox" };
            for (int i = 0; i < names.Length; i++)
            {
                tips.m_NamedIcons[i] = new GameTipMgr.NamedIcon();
                tips.m_NamedIcons[i].m_Name = names[i];
                // Each named icon gets a blank 1 by 1 sprite in place of art, so the icons differ
                // only by the five names above, in that order.
                tips.m_NamedIcons[i].m_Icon = Kit.BlankSprite(1, 1);
            }

            // Each panel hangs from the top edge; a tap on it shortens its stay.
            TextOnlyTipPanel textOnly = TipPanel<TextOnlyTipPanel>("TextTipPanel", canvas);
            textOnly.m_Title = Kit.Text("Title", textOnly.transform);
            textOnly.m_Text = Kit.Text("Text", textOnly.transform);
            tips.m_TextOnlyTipPanel = textOnly;

            TextIconTipPanel textIcon = TipPanel<TextIconTipPanel>("TextIconTipPanel", canvas);
            textIcon.m_Title = Kit.Text("Title", textIcon.transform);
            textIcon.m_Text = Kit.Text("Text", textIcon.transform);
            textIcon.m_Icon = Kit.Image("Icon", textIcon.transform);
            tips.m_TextIconTipPanel = textIcon;

            ProgressTipPanel progress = TipPanel<ProgressTipPanel>("ProgressTipPanel", canvas);
            progress.m_Title = Kit.Text("Title", progress.transform);
            progress.m_Icon = Kit.Image("Icon", progress.transform);
            progress.m_Progress = Kit.UI<Slider>("Progress", progress.transform);
            tips.m_ProgressTipPanel = progress;
        }

        static T TipPanel<T>(string name, Transform canvas) where T : TipPanelBase
        {
            RectTransform rt = Kit.UI(name, canvas, 0, 0, 600, 160, false);
            rt.anchorMin = new Vector2(0.5f, 1f);
            rt.anchorMax = new Vector2(0.5f, 1f);
            T panel = rt.gameObject.AddComponent<T>();
            rt.gameObject.AddComponent<Image>();
            rt.gameObject.AddComponent<Button>().onClick.AddListener(panel.OnTipPanelClicked);
            return panel;
        }

        static void BuildOnlineTime(GameObject root, Transform canvas)
        {
            OnlineTimeRewardMgr mgr = root.AddComponent<OnlineTimeRewardMgr>();

            RectTransform btnRt = Kit.UI("OnlineTimeBtn", canvas, -300, 45, 100, 100);
            OnlineTimeMainButton mainBtn = btnRt.gameObject.AddComponent<OnlineTimeMainButton>();
            mainBtn.m_TimeText = Kit.Text("OnlineTimeText", btnRt);
            mainBtn.m_OpenSign = Kit.Text("OnlineTimeOpenSign", btnRt, "Open!").gameObject;
            btnRt.gameObject.AddComponent<Image>();
            btnRt.gameObject.AddComponent<Button>().onClick.AddListener(mainBtn.OnClicked);
            mgr.m_MainButton = btnRt.gameObject;

            mgr.m_BlackMask = Kit.Image("OnlineTimeBlackMask", canvas).gameObject;

            // The get-gift panel is a sibling: the choose panel shows it, then hides itself.
            OnlineTimeChooseGiftPanel choose = Kit.UI<OnlineTimeChooseGiftPanel>("OnlineTimeChooseGiftPanel", canvas);
            OnlineTimeGetGiftPanel get = Kit.UI<OnlineTimeGetGiftPanel>("OnlineTimeGetGiftPanel", canvas);
            mgr.m_ChooseGiftPanel = choose.gameObject;
            mgr.m_GetItemPanel = get.gameObject;

            choose.m_GiftboxList = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                int idx = i;
                choose.m_GiftboxList[i] = Kit.Button("GiftBox" + i, choose.transform, () => choose.OnGiftboxClicked(idx));
                ((RectTransform)choose.m_GiftboxList[i].transform).anchoredPosition = new Vector2(-200 + 200 * i, 0);
            }
            choose.m_CDTime = Kit.Text("ChooseGiftCDTime", choose.transform);
            choose.m_ChooseText = Kit.Text("ChooseGiftText", choose.transform, "Choose a gift box").gameObject;
            choose.m_GetItemPanel = get.gameObject;
            GameObject glow = Kit.Image("OpenGiftGlow", choose.transform).gameObject;
            glow.AddComponent<DelayDisactive>().m_DelayTime = 0.5f;
            choose.m_OpenGiftGlow = glow;
            Kit.Button("CloseChooseGiftBtn", choose.transform, mgr.OnCloseChooseGiftPanelBtn);

            get.m_ItemIcon = Kit.Image("GiftItemIcon", get.transform);
            get.m_ItemCountText = Kit.Text("GiftItemCount", get.transform);
            get.m_ClaimBtn = Kit.Button("GiftClaimBtn", get.transform, get.OnClickClaimBtn);
            get.m_DoubleBtn = Kit.Button("GiftDoubleBtn", get.transform, get.OnClickDoubleItemBtn);
            Kit.Button("GiftCloseBtn", get.transform, get.OnCloseBtn);
            get.mTipItemSprite = Kit.BlankSprite(1, 1);
            get.mStarSprite = Kit.BlankSprite(1, 1);
        }

        static void BuildEffects(GameObject root, Transform canvas)
        {
            GetItemEffectMgr effects = root.AddComponent<GetItemEffectMgr>();
            // Both sit in the top right corner, off the board, so a drag is never started on them.
            effects.m_AddTipItemEffect = Kit.UI("AddTipItemEffect", canvas, 300, 590).gameObject;
            Kit.Text("Label", effects.m_AddTipItemEffect.transform, "+ tip");
            effects.m_AddStarEffect = Kit.UI("AddStarEffect", canvas, 300, 590).gameObject;
            Kit.Text("Label", effects.m_AddStarEffect.transform, "+ star");
            // The sparkles start a moment after the star effect shows.
            effects.m_AddStarEffect.AddComponent<DelayParticleEffect>().delayTime = 0.3f;
            Kit.Obj<ParticleSystem>("Sparkle", effects.m_AddStarEffect.transform);
        }

        static void BuildWatchAdDialog(Transform canvas)
        {
            WatchAdDialog dialog = Kit.UI<WatchAdDialog>("WatchAdDialog", canvas);
            GameObject mask = Kit.Image("WatchAdMask", dialog.transform).gameObject;
            RectTransform ui = Kit.UI("WatchAdCanvas", dialog.transform);
            // The mask follows the dialog's canvas on and off.
            ui.gameObject.AddComponent<ControlObjectActive>().objects = new GameObject[] { mask };
            dialog.m_CanvasUI = ui.gameObject;
            dialog.m_WatchAdBonusUI = Kit.Text("WatchAdBonusText", ui, "Watch an ad for a bonus?").gameObject;
            dialog.m_WatchAdContinueUI = Kit.Text("WatchAdContinueText", ui, "Watch an ad to continue?").gameObject;
            Kit.Button("WatchAdBtn", ui, dialog.OnWatchAdBtn);
            Kit.Button("WatchAdCloseBtn", ui, dialog.OnCloseBtn);
        }

        /// <summary>The debug panel, its own root since its hide button hides the whole object.</summary>
        static void BuildDebugPanel()
        {
            _Debug debug = Kit.UI<_Debug>("DebugPanel", null);
            Kit.Button("DebugHideBtn", debug.transform, debug.OnHideBtn);
            Kit.Button("DebugPassAllBtn", debug.transform, debug.OnPassAllBtn);
            Kit.Button("DebugAddItemBtn", debug.transform, debug.OnAddItem);
            for (int id = 1; id <= DebugCategoryCount; id++)
            {
                int categoryID = id;
                Kit.Button("DebugPass5Btn_" + id, debug.transform, () => debug.OnPassLevelBtn(categoryID));
            }
        }

        /// <summary>One pass-5 button per category of StaticData/Pack.xml.</summary>
        const int DebugCategoryCount = 3;

        /// <summary>
        /// Block shapes in PreviewCreator's order: H_2, H_3, H_4, V_2, V_3, V_4, SQ_2, then the red
        /// block (H_2) in its five category colours.
        /// </summary>
        public static Texture2D[] BlockTextures()
        {
            Texture2D[] textures = new Texture2D[12];
            for (int i = 0; i < 12; i++)
            {
                var shape = Prefabs.BlockShapes[i < 7 ? i : 0];
                textures[i] = new Texture2D(shape.w * 20, shape.h * 20);
                // Each texture is one flat colour at 20 pixels per cell (H_3 gives 60 by 20) in
                // place of block art. Entries 7 to 11 all use the H_2 shape in the same red, so
                // the five category colours look the same here.
                H.ClearPixels(textures[i], i < 7 ? new Color(0.9f, 0.7f, 0.4f, 1f) : new Color(1f, 0.2f, 0.2f, 1f));
            }
            return textures;
        }
    }
}
