// Stand-in for Unity's player: registers the scenes and prefabs, starts a scene and feeds a user's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        /// <summary>dotnet run --project stubs/Player -- [SceneName] [script]</summary>
        public static int Main(string[] args)
        {
            string scene = args.Length > 0 ? args[0] : "Start";
            Host.Boot(scene);
            // The first frame runs at once, as Unity's player would, even when no command follows.
            EngineHost.Step();
            TextReader reader = args.Length > 1 ? new StreamReader(args[1]) : Console.In;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                Commands.Execute(line);
            }
            // The player quits when the input ends; work queued at quit (the map editor saves its hash
            // library on a pool thread) finishes before the process ends, as in the editor's process.
            EngineHost.Quit();
            ThreadPool.GetMaxThreads(out int maxThreads, out int ioThreads);
            int freeThreads;
            do
            {
                Thread.Sleep(20);
                ThreadPool.GetAvailableThreads(out freeThreads, out ioThreads);
            }
            while (ThreadPool.PendingWorkItemCount > 0 || freeThreads < maxThreads);
            return 0;
        }
    }

    public static class Host
    {
        /// <summary>Registers every scene builder and the prefab provider.</summary>
        public static void Register()
        {
            EngineHost.SceneBuilders["Start"] = StartScene.Build;
            EngineHost.SceneBuilders["Award"] = AwardScene.Build;
            EngineHost.SceneBuilders["Menu"] = MenuScene.Build;
            EngineHost.SceneBuilders["Game"] = GameScene.Build;
            EngineHost.SceneBuilders["MapEditor"] = MapEditorScene.Build;
            EngineHost.SceneBuilders["Entry"] = DemoScenes.BuildEntry;
            EngineHost.SceneBuilders["AnalyticsEntry"] = DemoScenes.BuildAnalyticsEntry;
            // A developer's scene holding ClearData alone: opening it wipes the saved progress.
            EngineHost.SceneBuilders["ClearData"] = () => Kit.Obj<ClearData>("ClearData");
            EngineHost.PrefabProvider = Prefabs.Load;
        }

        public static void Boot(string scene)
        {
            Register();
            EngineHost.Start(scene);
        }
    }

    /// <summary>The Player's commands, one a line (see README.md).</summary>
    public static class Commands
    {
        public static void Execute(string line)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#"))
            {
                return;
            }
            Console.WriteLine("> " + line);
            int space = line.IndexOf(' ');
            string cmd = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (cmd)
                {
                    case "wait": EngineHost.Run(Num(a[0]), true); break;
                    case "tap": Tap(rest); break;
                    case "drag": Drag(int.Parse(a[0]), int.Parse(a[1]), int.Parse(a[2]), int.Parse(a[3])); break;
                    case "click": Click(Num(a[0]), Num(a[1])); break;
                    case "key": Key(rest); break;
                    case "type": Type(rest); break;
                    case "show": Show(); break;
                    default: Console.WriteLine("Unknown command: " + cmd + " (wait S | tap NAME | drag R1 C1 R2 C2 | click X Y | key NAME | type TEXT | show)"); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                Console.WriteLine("Bad arguments for " + cmd + ": " + rest);
            }
        }

        static float Num(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>Path of an object from its root, e.g. "Canvas/PauseUI/PausePanel/OnContinueBtn".</summary>
        public static string PathOf(Transform t)
        {
            string path = t.name;
            for (Transform p = t.parent; p != null; p = p.parent)
            {
                path = p.name + "/" + path;
            }
            return path;
        }

        /// <summary>The active object whose path is NAME or ends with "/NAME"; null when none.</summary>
        public static GameObject FindActive(string name)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                string path = PathOf(t);
                if (path == name || path.EndsWith("/" + name))
                {
                    found.Add(t.gameObject);
                }
            }
            if (found.Count > 1)
            {
                Console.WriteLine("Several objects match " + name + ", using the first: " + string.Join(", ", found.Select(g => PathOf(g.transform))));
            }
            return found.Count > 0 ? found[0] : null;
        }

        /// <summary>Screen pixel under an object's centre: an overlay canvas (unit scale) lays UI out in pixels, else the camera maps it.</summary>
        static Vector2 ScreenPosOf(GameObject go)
        {
            Transform canvas = go.transform;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (t is RectTransform)
                {
                    canvas = t;
                }
            }
            if (canvas is RectTransform && canvas.lossyScale.x > 0.5f)
            {
                return go.transform.position;
            }
            return Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(go.transform.position) : Vector2.zero;
        }

        /// <summary>
        /// Runs the handlers of type T on the nearest object (itself or a parent) that has any, as Unity's
        /// ExecuteEvents.ExecuteHierarchy does; a Selectable (Button, Toggle...) takes pointer events itself.
        /// </summary>
        static void Send<T>(GameObject go, Action<T> call) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                T[] handlers = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.enabled).ToArray();
                foreach (T h in handlers)
                {
                    call(h);
                }
                if (handlers.Length > 0 || t.GetComponent<Selectable>() != null)
                {
                    return;
                }
            }
        }

        /// <summary>Pointer down, up and click on the named object; a Button's click runs its onClick when it is active and interactable.</summary>
        public static void Tap(string name)
        {
            GameObject go = FindActive(name);
            if (go == null)
            {
                Console.WriteLine("tap: no active object named " + name);
                return;
            }
            Vector2 pos = ScreenPosOf(go);
            EngineHost.SetPointer(pos);
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = pos;
            data.pressPosition = pos;
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            EngineHost.Step();
        }

        /// <summary>The live board: the game's, else any active one (the map editor's).</summary>
        public static Board CurrentBoard()
        {
            if (GameLogic.mInstance != null && GameLogic.mInstance.mBoard != null)
            {
                return GameLogic.mInstance.mBoard;
            }
            return UnityEngine.Object.FindObjectOfType<Board>();
        }

        /// <summary>World centre of a cell, from the board's own corner markers (as IsScreenPositionOnBoard reads them).</summary>
        public static Vector3 CellWorldPos(Board board, int row, int col)
        {
            Vector3 min = board.mBoardRect_Min.transform.position;
            Vector3 max = board.mBoardRect_Max.transform.position;
            float unit = (max.x - min.x) / board.mBoardData.Row;
            return new Vector3(min.x + (col + 0.5f) * unit, max.y - (row + 0.5f) * unit, board.m_BlockRoot.position.z);
        }

        public static Vector2 CellScreenPos(Board board, int row, int col)
        {
            return Camera.main.WorldToScreenPoint(CellWorldPos(board, row, col));
        }

        public static void Drag(int r1, int c1, int r2, int c2)
        {
            Board board = CurrentBoard();
            if (board == null || board.mBoardData == null)
            {
                Console.WriteLine("drag: no board in the scene");
                return;
            }
            Vector2 from = CellScreenPos(board, r1, c1);
            Vector2 to = CellScreenPos(board, r2, c2);
            EngineHost.SetPointer(from);
            EngineHost.PointerDown();
            EngineHost.Step();
            const int steps = 8;
            for (int i = 1; i <= steps; i++)
            {
                EngineHost.SetPointer(Vector2.Lerp(from, to, (float)i / steps));
                EngineHost.Step();
            }
            EngineHost.PointerUp();
            EngineHost.Step();
            EngineHost.Step();
        }

        public static void Click(float x, float y)
        {
            EngineHost.SetPointer(new Vector2(x, y));
            EngineHost.PointerDown();
            EngineHost.Step();
            EngineHost.PointerUp();
            EngineHost.Step();
        }

        /// <summary>A KeyCode is pressed as a key; any name is also pressed as the virtual button of that name (as Unity's input manager maps them).</summary>
        public static void Key(string name)
        {
            KeyCode key;
            if (Enum.TryParse(name, true, out key) && !int.TryParse(name, out _))
            {
                EngineHost.PressKey(key);
            }
            EngineHost.PressButton(name);
            EngineHost.Step();
        }

        /// <summary>Text into the focused input field (else the only/first active one).</summary>
        public static void Type(string text)
        {
            InputField[] fields = UnityEngine.Object.FindObjectsOfType<InputField>();
            InputField field = fields.FirstOrDefault(f => f.isFocused) ?? fields.FirstOrDefault();
            if (field == null)
            {
                Console.WriteLine("type: no active input field");
                return;
            }
            field.text = text;
            EngineHost.Step();
        }

        public static void Show()
        {
            foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                Console.WriteLine(PathOf(t.transform) + ": " + t.text);
            }
            Board board = CurrentBoard();
            if (board == null || board.mBoardData == null)
            {
                return;
            }
            DataOfBoard.BoardData data = board.mBoardData;
            DataOfBoard.BlockData red = data.GetRedBlock();
            DataOfBoard.CellData exit = data.GetExitCell();
            Vector2 p0 = CellScreenPos(board, 0, 0);
            Vector2 p1 = CellScreenPos(board, 0, 1);
            Console.WriteLine("Board " + data.Row + "x" + data.Col + " (ids, * = red block, > = exit), cell 0,0 at screen "
                + p0.x.ToString("0") + "," + p0.y.ToString("0") + ", cell size " + (p1.x - p0.x).ToString("0") + " px:");
            for (int r = 0; r < data.Row; r++)
            {
                string row = "";
                for (int c = 0; c < data.Col; c++)
                {
                    byte id = data.GetCell((byte)r, (byte)c).mBlockID;
                    string mark = red != null && id == red.BlockID ? "*" : " ";
                    row += (id == 0 ? "." : id.ToString()).PadLeft(3) + mark;
                }
                if (exit != null && exit.mRow == r)
                {
                    row += ">";
                }
                Console.WriteLine(row);
            }
            if (board.m_ExitLight != null && board.m_ExitLight.activeInHierarchy)
            {
                Console.WriteLine("Exit light on");
            }
            ShowGuide(board);
        }

        /// <summary>The move guide's arrow and frame: the frame marks where the guided block goes (its left-top cell).</summary>
        static void ShowGuide(Board board)
        {
            MoveGuide guide = UnityEngine.Object.FindObjectOfType<MoveGuide>();
            if (guide == null)
            {
                return;
            }
            foreach (Transform t in guide.transform)
            {
                if (!t.gameObject.activeSelf)
                {
                    continue;
                }
                if (t.name.StartsWith("Arrow_"))
                {
                    Console.WriteLine("Guide arrow: " + t.name.Substring(6));
                }
                foreach (var shape in Prefabs.BlockShapes)
                {
                    if (t.name == "Frame_" + shape.name)
                    {
                        float unit = Block.mBlockWorldUnitSize;
                        Vector3 leftTop = t.position + new Vector3(-(shape.w - 1) / 2f * unit, (shape.h - 1) / 2f * unit, 0);
                        byte row, col;
                        if (board.IsScreenPositionOnBoard(Camera.main.WorldToScreenPoint(leftTop), out row, out col))
                        {
                            Console.WriteLine("Guide frame: " + shape.name + " to row " + row + ", col " + col);
                        }
                    }
                }
            }
        }
    }
}
