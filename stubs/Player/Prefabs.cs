// Stand-in for the prefab files under Assets/Resources/Prefabs (boards, blocks, category UI, effects), blank art.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Prefabs
    {
        /// <summary>Block types by prefab name with their size in cells (width, height).</summary>
        public static readonly (string name, int w, int h)[] BlockShapes =
        {
            ("H_2", 2, 1), ("H_3", 3, 1), ("H_4", 4, 1), ("V_2", 1, 2), ("V_3", 1, 3), ("V_4", 1, 4), ("SQ_2", 2, 2),
        };

        /// <summary>Inner size of every board prefab in its local units, and the bordering colliders' thickness.</summary>
        public const float BoardInnerSize = 6f;
        const float BorderThickness = 0.3f;

        /// <summary>EngineHost.PrefabProvider: the prefab at a Resources path, null when there is none.</summary>
        public static GameObject Load(string path)
        {
            int slash = path.LastIndexOf('/');
            string folder = slash < 0 ? "" : path.Substring(0, slash);
            string name = path.Substring(slash + 1);
            switch (folder)
            {
                case "Prefabs/Boards":
                    if (name.StartsWith("Board_") && int.TryParse(name.Substring(6), out int n) && n >= 5 && n <= 8)
                    {
                        return Board(name, n);
                    }
                    return null;
                case "Prefabs/Blocks":
                    foreach (var s in BlockShapes)
                    {
                        if (s.name == name)
                        {
                            return Block(s.name, s.w, s.h);
                        }
                    }
                    return null;
                case "Prefabs/Category":
                    switch (name)
                    {
                        case "CategoryItem": return CategoryItem();
                        case "PackBox": return PackBox();
                        case "LevelIcon": return LevelIcon();
                    }
                    return null;
                case "Prefabs/Effects":
                    switch (name)
                    {
                        case "Win": return Effect(name, 3f);
                        case "StarGlow": return Effect(name, 0f);
                    }
                    return null;
            }
            return null;
        }

        /// <summary>Board_N: four bordering colliders around a square of BoardInnerSize, the BlockRoot and the ExitLight at the exit row.</summary>
        static GameObject Board(string name, int n)
        {
            GameObject go = Kit.Obj(name);
            Board board = go.AddComponent<Board>();
            float half = BoardInnerSize / 2, t = BorderThickness;
            board.m_Boarder_Up = Border("Boarder_Up", go.transform, new Vector3(0, half + t / 2, 0), new Vector3(BoardInnerSize + 2 * t, t, 1));
            board.m_Boarder_Down = Border("Boarder_Down", go.transform, new Vector3(0, -half - t / 2, 0), new Vector3(BoardInnerSize + 2 * t, t, 1));
            board.m_Boarder_Left = Border("Boarder_Left", go.transform, new Vector3(-half - t / 2, 0, 0), new Vector3(t, BoardInnerSize, 1));
            board.m_Boarder_Right = Border("Boarder_Right", go.transform, new Vector3(half + t / 2, 0, 0), new Vector3(t, BoardInnerSize, 1));
            board.m_BlockRoot = Kit.Obj("BlockRoot", go.transform).transform;

            // An invisible sprite over the inner area clips the blocks (ClipObj) to it, so the red block
            // leaving through the exit disappears at the border.
            GameObject clip = Kit.Obj("ClipRect", go.transform);
            clip.AddComponent<SpriteRenderer>().sprite = Kit.BlankSprite((int)BoardInnerSize, (int)BoardInnerSize);
            clip.AddComponent<ClipRect>().clipRootObj = board.m_BlockRoot.gameObject.AddComponent<ClipObj>();

            // The exit is the rightmost cell of the middle row (BoardData.GetExitCell).
            int exitRow = n % 2 == 0 ? n / 2 - 1 : (n - 1) / 2;
            float unit = BoardInnerSize / n;
            GameObject exitLight = Kit.Obj("ExitLight", go.transform, false);
            exitLight.transform.localPosition = new Vector3(half + t / 2, half - (exitRow + 0.5f) * unit, -0.05f);
            exitLight.AddComponent<SpriteRenderer>().sprite = Kit.BlankSprite(1, 1);
            board.m_ExitLight = exitLight;
            return go;
        }

        static GameObject Border(string name, Transform parent, Vector3 localPos, Vector3 size)
        {
            GameObject go = Kit.Obj(name, parent);
            go.transform.localPosition = localPos;
            go.AddComponent<BoxCollider>().size = size;
            return go;
        }

        /// <summary>A block: blank sprite of its shape (1 unit a cell), a collider of that size, the Block, on layer Block.</summary>
        static GameObject Block(string name, int w, int h)
        {
            GameObject go = Kit.Obj(name);
            go.layer = LayerMask.NameToLayer("Block");
            go.AddComponent<SpriteRenderer>().sprite = Kit.BlankSprite(w, h);
            go.AddComponent<BoxCollider>().size = new Vector3(w, h, 0.2f);
            go.AddComponent<ClipObj>();
            Block block = go.AddComponent<Block>();
            block.m_SpritesForRed = new Sprite[5];
            for (int i = 0; i < block.m_SpritesForRed.Length; i++)
            {
                block.m_SpritesForRed[i] = Kit.BlankSprite(w, h);
            }
            return go;
        }

        /// <summary>A category row of the level select: the row is the button, with name, progress and lock/play icons.</summary>
        static GameObject CategoryItem()
        {
            Button button = Kit.Button("CategoryItem", null, null);
            ((RectTransform)button.transform).sizeDelta = new Vector2(600, 110);
            // MS_Level places rows from the list's top-left corner.
            TopLeftAnchors(button.transform);
            CategoryItem item = button.gameObject.AddComponent<CategoryItem>();
            Transform root = button.transform;
            item.m_CategoryName = Kit.Image("Name", root);
            item.m_Progress = Kit.UI<Slider>("Progress", root);
            item.m_ProgressImage = Kit.Image("Fill", item.m_Progress.transform);
            item.m_ProgressText = Kit.Text("ProgressText", root);
            item.m_PlayIcon = Kit.Text("PlayIcon", root, "Play").gameObject;
            item.m_LockIcon = Kit.Text("LockIcon", root, "Locked").gameObject;
            item.m_ProgressSprites = new Sprite[5];
            for (int i = 0; i < item.m_ProgressSprites.Length; i++)
            {
                item.m_ProgressSprites[i] = Kit.BlankSprite(1, 1);
            }
            return button.gameObject;
        }

        /// <summary>A page of 12 level icons: the icon frame (icons are made under it), unlock text, ad button and the current-level glow.</summary>
        static GameObject PackBox()
        {
            RectTransform root = Kit.UI("PackBox", null, 0, 0, 600, 700);
            // PackBoxMgr places a page's top-centre from the list's top-left corner.
            TopLeftAnchors(root);
            root.pivot = new Vector2(0.5f, 1);
            PackBox box = root.gameObject.AddComponent<PackBox>();
            box.m_LevelIconFrame = Kit.Image("Frame", root);
            ((RectTransform)box.m_LevelIconFrame.transform).sizeDelta = new Vector2(560, 450);
            box.m_CurLevelGlow = Kit.Image("CurLevelGlow", box.m_LevelIconFrame.transform).gameObject;
            // PackBox places the icons, and the glow on one of them, from the frame's top-left corner.
            TopLeftAnchors(box.m_CurLevelGlow.transform);
            box.m_NeedStarsToUnlockText = Kit.Text("NeedStarsToUnlockText", root);
            box.m_WatchAdButton = Kit.Button("WatchAdButton", root, null, false);
            return root.gameObject;
        }

        /// <summary>A level icon: the icon is the button (OnClicked), with number, preview, stars, crown and lock.</summary>
        static GameObject LevelIcon()
        {
            Button button = Kit.Button("LevelIcon", null, null);
            TopLeftAnchors(button.transform);
            LevelIcon icon = button.gameObject.AddComponent<LevelIcon>();
            Transform root = button.transform;
            icon.m_Button = button;
            icon.m_IconBgImage = button.GetComponent<Image>();
            icon.m_LevelNumber = Kit.Text("Number", root);
            icon.m_Preview = Kit.Image("Preview", root);
            icon.m_Stars = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                icon.m_Stars[i] = Kit.Image("Star" + i, root);
            }
            icon.m_BestSign = Kit.Text("BestSign", root, "Crown").gameObject;
            icon.m_LockSign = Kit.Text("LockSign", root, "Locked").gameObject;
            icon.m_BgForNormal = Kit.BlankSprite(1, 1);
            icon.m_BgForCrowned = Kit.BlankSprite(1, 1);
            icon.m_YellowStartSprite = Kit.BlankSprite(1, 1);
            icon.m_GreyStartSprite = Kit.BlankSprite(1, 1);
            button.onClick.AddListener(icon.OnClicked);
            return button.gameObject;
        }

        static void TopLeftAnchors(Transform t)
        {
            RectTransform rt = (RectTransform)t;
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);
        }

        /// <summary>An effect: a blank sprite, removed after lifeTime seconds (0: stays with its scene).</summary>
        static GameObject Effect(string name, float lifeTime)
        {
            GameObject go = Kit.Obj(name);
            go.AddComponent<SpriteRenderer>().sprite = Kit.BlankSprite(1, 1);
            if (lifeTime > 0)
            {
                go.AddComponent<AutoDestroy>().time = lifeTime;
            }
            return go;
        }
    }
}
