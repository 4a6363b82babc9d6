// Stand-in for the Menu scene file (Unity scenes are not available here).
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>The menu: the Start state (play, help, shop, ad settings, daily award, privacy, rate) and the Level state (level select).</summary>
    public static class MenuScene
    {
        public static void Build()
        {
            Kit.Camera();
            Kit.Obj<AutoReturnStartScene>("AutoReturnStartScene");

            RectTransform canvas = Kit.Canvas("MenuCanvas");
            canvas.gameObject.AddComponent<CanvasAdapter>();
            canvas.gameObject.AddComponent<DynamicObj>().keyName = "MenuCanvas";

            MenuMgr mgr = Kit.Obj<MenuMgr>("MenuMgr");
            // State objects start inactive; the machine enters the first one (or Level when back from a game).
            MS_Start start = Kit.Obj<MS_Start>("Start", mgr.transform, false);
            MS_Level level = Kit.Obj<MS_Level>("Level", mgr.transform, false);

            BuildStartUI(start, canvas);
            BuildLevelUI(level, canvas);
            BuildRate(canvas);
            BuildShop();
        }

        static void BuildStartUI(MS_Start start, Transform canvas)
        {
            RectTransform ui = Kit.UI("StartUI", canvas, 0, 0, Screen.width, Screen.height, false);
            start.m_StartUI = ui.gameObject;

            // The play button takes a tap or a slide (pointer down/up, as its EventTrigger did).
            RectTransform playRt = Kit.UI("PlayBtn", ui, 0, -200, 300, 120);
            PlayButton play = playRt.gameObject.AddComponent<PlayButton>();
            // The Animation component is added with no clips, so any call to play it has nothing
            // to run.
            play.m_PingPongAnim = playRt.gameObject.AddComponent<Animation>();
            playRt.gameObject.AddComponent<Image>();
            playRt.gameObject.AddComponent<PointerRelay>().m_Target = play;

            Kit.Button("ShopBtn", ui, start.OnShopBtn);
            Kit.Button("InfoBtn", ui, start.OnInfoBtn);
            Button awardBtn = Kit.Button("DailyAwardBtn", ui, start.OnDailyAwardBtn);
            awardBtn.gameObject.AddComponent<HideOnFirstRun>();

            // Ad settings: an Android consent form, shown only to users in Europe.
            Button adSetting = Kit.Button("AdSettingBtn", ui, start.OnAdSettingBtn);
            adSetting.gameObject.AddComponent<EnableForPlatform>().mEnablePlatforms = new RuntimePlatform[] { RuntimePlatform.Android };
            ui.gameObject.AddComponent<ShowOnlyForEuropeUser>().m_GameObjects = new GameObject[] { adSetting.gameObject };

            RectTransform help = Kit.UI("HelpUI", canvas, 0, 0, Screen.width, Screen.height, false);
            start.m_HelpUI = help.gameObject;
            Kit.Button("HelpBgBtn", help, start.OnHelpUICloseBtn);
            HelpPanel helpPanel = Kit.UI<HelpPanel>("HelpPanel", help);
            AutoLanguageText helpText = Kit.Text("HelpText", helpPanel.transform).gameObject.AddComponent<AutoLanguageText>();
            helpText.textEN = "Slide the blocks so the red block can leave through the exit.";
            helpText.textCN = "滑动方块，让红色方块从出口离开。";
            Kit.Button("HelpCloseBtn", helpPanel.transform, helpPanel.OnCloseBtn);

            PrivacyDlg privacy = Kit.UI<PrivacyDlg>("PrivacyDlg", canvas, false);
            start.m_PrivacyDlg = privacy.gameObject;
            Kit.Text("PrivacyText", privacy.transform, "Please read and accept our privacy policy.");
            Kit.Button("PrivacyAcceptBtn", privacy.transform, privacy.OnAcceptBtn);
        }

        static void BuildLevelUI(MS_Level level, Transform canvas)
        {
            RectTransform ui = Kit.UI("LevelUI", canvas, 0, 0, Screen.width, Screen.height, false);
            level.m_LevelUI = ui.gameObject;

            RectTransform up = Kit.UI("UpPanel", ui, 0, 540, Screen.width, 200);
            MenuUpPanel upPanel = up.gameObject.AddComponent<MenuUpPanel>();
            upPanel.m_PanelBg = up.gameObject.AddComponent<Image>();
            upPanel.m_GroupTitle = Kit.Image("GroupTitle", up);
            // All four backgrounds are the same blank sprite, so switching between them shows no
            // change here.
            upPanel.m_BgTextures = new Sprite[] { Kit.BlankSprite(1, 1), Kit.BlankSprite(1, 1), Kit.BlankSprite(1, 1), Kit.BlankSprite(1, 1) };
            level.m_UpPanel = upPanel;
            level.m_TotalStarCount = Kit.Text("TotalStarCount", up);
            level.m_TotalBestCount = Kit.Text("TotalBestCount", up);
            Kit.Button("ReturnBtn", up, level.OnReturnButton);

            // Category pages: one view width per group type, side by side in a horizontal scroller.
            RectTransform list = Kit.UI("CategoryListUI", ui, 0, 0, Screen.width, Screen.height);
            level.m_CategoryListUI = list.gameObject;
            RectTransform view = Kit.UI("CategoryListView", list, 0, -60, Screen.width, 900);
            RectTransform root = TopLeftContent("CategoryListRoot", view);
            ScrollRect scroller = view.gameObject.AddComponent<ScrollRect>();
            scroller.content = root;
            scroller.onValueChanged.AddListener(level.OnCategoryScrollerValueChanged);
            level.m_CategoryListView = view;
            level.m_CategoryListRoot = root;
            level.m_CategoryListScrollRect = scroller;
            level.m_CurCategoryGlow = Kit.Image("CurCategoryGlow", root).gameObject;
            level.m_CategoryPageLeft = Kit.Button("CategoryPageLeftBtn", list, level.OnClickCategoryLeftArrow);
            level.m_CategoryPageRight = Kit.Button("CategoryPageRightBtn", list, level.OnClickCategoryRightArrow);
            level.m_CategoryListPageText = Kit.Text("CategoryPageText", list);

            // Packs of the open category: one page of level icons per pack.
            RectTransform packUI = Kit.UI("PackUI", ui, 0, -60, Screen.width, 900, false);
            PackBoxMgr packs = packUI.gameObject.AddComponent<PackBoxMgr>();
            level.m_PackUI = packUI.gameObject;
            RectTransform packView = Kit.UI("PackBoxListView", packUI, 0, 0, Screen.width, 900);
            RectTransform packContent = TopLeftContent("PackBoxListContent", packView);
            ScrollRect packScroller = packView.gameObject.AddComponent<ScrollRect>();
            packScroller.content = packContent;
            packScroller.onValueChanged.AddListener(packs.OnScrollerValueChanged);
            packs.m_PackBoxListScrollRectTrans = packView;
            packs.m_PackBoxScroller = packScroller;
            packs.m_PackBoxListContentRoot = packContent;
            packs.m_PageText = Kit.Text("PackPageText", packUI);

            UnlockPanel unlock = Kit.UI<UnlockPanel>("UnlockPanel", ui, false);
            level.m_UnlockPanel = unlock;
            unlock.m_BlackBg = Kit.Image("UnlockBlackBg", unlock.transform);
            RectTransform body = Kit.UI("UnlockPanelBody", unlock.transform, 0, 0, 600, 500);
            unlock.m_Panel = body.gameObject;
            unlock.m_OwenedStarCountText = Kit.Text("OwnedStarCount", body);
            unlock.m_NeedStarCountText = Kit.Text("NeedStarCount", body);
            unlock.m_WatchAdBtn = Kit.Button("UnlockWatchAdBtn", body, unlock.OnWatchAdBtn);
            Kit.Button("UnlockCloseBtn", body, unlock.OnCloseBtn);
        }

        /// <summary>Scroll content anchored and pivoted at the view's top-left corner.</summary>
        static RectTransform TopLeftContent(string name, Transform view)
        {
            RectTransform rt = Kit.UI(name, view);
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);
            rt.pivot = new Vector2(0, 1);
            rt.anchoredPosition = Vector2.zero;
            return rt;
        }

        static void BuildRate(Transform canvas)
        {
            RateMgr rate = Kit.Obj<RateMgr>("RateMgr");
            RectTransform ui = Kit.UI("RateUI", canvas, 0, 0, Screen.width, Screen.height);
            rate.m_RateUI = ui.gameObject;
            RatePanel panel = Kit.UI<RatePanel>("RatePanel", ui);
            Kit.Text("RateText", panel.transform, "Enjoying the game? Please rate it!");
            Kit.Button("RateYesBtn", panel.transform, rate.OnYesBtn);
            Kit.Button("RateNoBtn", panel.transform, rate.OnNoBtn);
        }

        /// <summary>
        /// The shop lives in the menu, its only caller: ShopMgr checks the rewarded ad each time it is
        /// enabled, i.e. on each menu visit. This build's channel shows the GooglePlay panel.
        /// </summary>
        static void BuildShop()
        {
            RectTransform canvas = Kit.Canvas("ShopCanvas", null, true);
            ShopMgr shop = Kit.Obj<ShopMgr>("ShopMgr", canvas);

            RectTransform gp = Kit.UI("ShopGP", canvas, 0, 0, Screen.width, Screen.height);
            shop.m_ShopCanvasGP = gp.gameObject;
            ShopPanel gpPanel = Kit.UI<ShopPanel>("ShopPanel", gp);
            shop.m_TipCountText_GP = Kit.Text("ShopTipCount", gpPanel.transform);
            shop.m_WatchAdBtn_GP = Kit.Button("ShopWatchAdBtn", gpPanel.transform, shop.OnWatchAdBtn);
            Kit.Button("ShopReturnBtn", gpPanel.transform, shop.OnReturnBtn);

            RectTransform appStore = Kit.UI("ShopAppStore", canvas, 0, 0, Screen.width, Screen.height);
            shop.m_ShopCanvasAppStore = appStore.gameObject;
            // The App Store panel gets only its tip-count text. Unlike the GooglePlay panel above,
            // it has no watch-ad or return button wired.
            ShopPanel asPanel = Kit.UI<ShopPanel>("ShopPanel", appStore);
            shop.m_TipCountText_AppStore = Kit.Text("AppStoreTipCount", asPanel.transform);
        }
    }

    /// <summary>Stand-in for the EventTrigger entries of the play button: pointer down and up call PlayButton.</summary>
    public class PointerRelay : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public PlayButton m_Target;

        public void OnPointerDown(PointerEventData eventData)
        {
            m_Target.OnPointerDown();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            m_Target.OnPointerUp();
        }
    }
}
