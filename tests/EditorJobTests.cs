// Job tests of the map editor: editing and generating levels.
using System.IO;
using System.Linq;
using DataOfBoard;
using UnityEngine;
using Xunit;

public class EditorJobTests
{
    /// <summary>A click at the middle of two cells of the editor's board: a new block held there drops with its left-top cell on the first.</summary>
    static string ClickBetween(int r1, int c1, int r2, int c2)
    {
        Vector2 a = Player.Commands.CellScreenPos(TestKit.Board, r1, c1), b = Player.Commands.CellScreenPos(TestKit.Board, r2, c2);
        return "click " + (int)((a.x + b.x) / 2) + " " + (int)((a.y + b.y) / 2);
    }

    static string ClickOn(int row, int col)
    {
        Vector2 p = Player.Commands.CellScreenPos(TestKit.Board, row, col);
        return "click " + (int)p.x + " " + (int)p.y;
    }

    static string Level(int id)
    {
        return TestKit.PathOf("Assets/Resources/Levels/" + id + ".bytes");
    }

    /// <summary>Typed editor command: InputCmd opens the input, Return confirms.</summary>
    static string Cmd(string text)
    {
        return TestKit.Run("key InputCmd", "type " + text, "key Return");
    }

    /// <summary>Frames until the editor's worker threads and coroutines have printed the line.</summary>
    static void WaitFor(string line)
    {
        Assert.True(TestKit.WaitUntil(() => TestKit.Output.Contains(line)), "no line " + line);
    }

    static bool StoredMovesSolve(BoardData data)
    {
        foreach (var move in data.mBoardMoves.mBlockMoveDataList)
        {
            for (int i = 0; i < move.mStep; i++)
            {
                bool moved = move.mMoveDir == GlobalDefine.EMoveDir.Left ? data.TryBlockMoveLeft(move.mBlockID)
                    : move.mMoveDir == GlobalDefine.EMoveDir.Right ? data.TryBlockMoveRight(move.mBlockID)
                    : move.mMoveDir == GlobalDefine.EMoveDir.Up ? data.TryBlockMoveUp(move.mBlockID)
                    : data.TryBlockMoveDown(move.mBlockID);
                if (!moved)
                {
                    return false;
                }
            }
        }
        return data.GetExitCell().mBlockID == data.GetRedBlock().BlockID;
    }

    [Fact]
    public void MapEditor_NewBoard_AddSelectDeleteUndo_SaveSolvesAndWrites_OpenAndStep()
    {
        TestKit.Boot("MapEditor");
        File.Delete(Level(3));
        TestKit.Run("wait 0.5", "key New", "type 3", "key Return");
        Assert.Equal("当前地图:3", TestKit.Text("CurMapNameText"));
        Assert.Equal(5, TestKit.Board.mBoardData.Row);

        // The red block, then a second red one (added as a normal block) in its way: no solution, no file.
        Cmd("h2");
        Cmd("red");
        TestKit.Run("key Add", ClickBetween(2, 0, 2, 1), "key Add", ClickBetween(2, 3, 2, 4));
        Assert.True(TestKit.Board.mBoardData.mBlockDic[1].IsRed);
        Assert.False(TestKit.Board.mBoardData.mBlockDic[2].IsRed);
        Assert.Contains("盘面无解", TestKit.Run("key Save"));
        Assert.False(File.Exists(Level(3)));

        TestKit.Run(ClickOn(2, 3), "key Delete");
        Assert.Equal(0, TestKit.Cell(2, 3));
        TestKit.Run("key Undo");
        Assert.Equal(2, TestKit.Cell(2, 3));
        TestKit.Run(ClickOn(2, 3), "key Delete");

        // A vertical block instead, and the red block dragged one cell: saved with its 2-move solution.
        Cmd("v2");
        TestKit.Run("key Add", ClickBetween(1, 3, 2, 3), "drag 2 0 2 1");
        Assert.Equal(1, TestKit.Cell(2, 2));
        Assert.Contains("Board Saved:3", TestKit.Run("key Save"));
        BoardData saved = BoardLoader.LoadBoardDataFromFile(3);
        Assert.Equal(2, saved.mBlockDic.Count);
        Assert.Equal(2, saved.mBoardMoves.mBlockMoveDataList.Count);
        // The preview draws the red block at row 2: its middle row has the red texture's colour.
        Texture2D preview = TestKit.Find("PreviewImage").GetComponent<UnityEngine.UI.Image>().sprite.texture;
        Assert.Contains(Enumerable.Range(0, preview.width), x => preview.GetPixel(x, preview.height / 2).r > 0.9f);

        TestKit.Run("key Open", "type 5", "key Return");
        Assert.Equal("当前地图:5", TestKit.Text("CurMapNameText"));
        Assert.Equal(3, TestKit.Cell(0, 2));
        TestKit.Run("key RightArrow");
        Assert.Equal("当前地图:6", TestKit.Text("CurMapNameText"));
        Assert.Equal(4, TestKit.Cell(0, 0));
        // A loaded level starts its own undo history.
        BoardSnapshot level6 = TestKit.Board.mBoardData.CreateSnapshot();
        TestKit.Run("key Undo");
        Assert.True(level6.IsEqual(TestKit.Board.mBoardData.CreateSnapshot()));

        // A new block dropped onto other blocks goes back: it is no longer held.
        Cmd("h2");
        TestKit.Run("key Add", ClickBetween(1, 1, 1, 2));
        Assert.Null(BlockPicker.CurDragInfo);
        Assert.True(level6.IsEqual(TestKit.Board.mBoardData.CreateSnapshot()));

        // New on a level that has a file keeps the open one: Save writes level 6, not level 3.
        byte[] level3 = File.ReadAllBytes(Level(3));
        Assert.Contains("Name already exists", TestKit.Run("key New", "type 3", "key Return"));
        Assert.Contains("Board Saved:6", TestKit.Run("key Save"));
        Assert.Equal(level3, File.ReadAllBytes(Level(3)));
    }

    [Fact]
    public void MapEditor_BuildAndPlayItsMoves_BatchBuild_Solve_Check_Recycle_Refill_Previews()
    {
        TestKit.Boot("MapEditor");
        TestKit.Run("wait 0.5", "key Open", "type 1", "key Return", "key Build");
        WaitFor("Board Saved:1");
        TestKit.Run("wait 0.1");
        Assert.Equal(2, BoardLoader.LoadBoardDataFromFile(1).mBoardMoves.mBlockMoveDataList.Count);
        TestKit.Run("tap StartPlayMapMoves");
        string steps = TestKit.Text("PlayMovesIndexText");
        Assert.StartsWith("1/", steps);
        TestKit.Run("tap PlayMapMoves_Next");
        Assert.StartsWith("2/", TestKit.Text("PlayMovesIndexText"));
        TestKit.Run("tap PlayMapMoves_Last");
        Assert.Equal(steps, TestKit.Text("PlayMovesIndexText"));
        TestKit.Run("tap StopPlayMapMoves");
        Assert.Equal("未播放", TestKit.Text("PlayMovesIndexText"));
        Assert.Contains("有解:2步", Cmd("so"));

        // "b" builds only the missing files of the range.
        File.Delete(Level(2));
        File.Delete(Level(3));
        Cmd("b 1 3");
        WaitFor("所有任务完成");
        Assert.Contains("关卡已保存:</color>2", TestKit.Output);
        Assert.Contains("关卡已保存:</color>3", TestKit.Output);
        Assert.DoesNotContain("开始计算关卡1", TestKit.Output);

        // "check" keeps stored moves that solve the board and recomputes the others on the level's own board.
        BoardData cut = BoardLoader.LoadBoardDataFromFile(3);
        BoardSnapshot level3 = cut.CreateSnapshot();
        cut.mBoardMoves.mBlockMoveDataList.RemoveAt(cut.mBoardMoves.mBlockMoveDataList.Count - 1);
        using (BinaryWriter writer = new BinaryWriter(File.Create(Level(3))))
        {
            cut.WriteToStream(writer);
        }
        Cmd("check 1 3");
        WaitFor("所有关卡检查完成");
        Assert.Contains("关卡没问题1", TestKit.Output);
        Assert.Contains("关卡重算完成:</color>3", TestKit.Output);
        Assert.True(level3.IsEqual(BoardLoader.LoadBoardDataFromFile(3).CreateSnapshot()));
        Assert.All(new ushort[] { 1, 2, 3 }, id => Assert.True(StoredMovesSolve(BoardLoader.LoadBoardDataFromFile(id)), "level " + id));

        Cmd("pre");
        Assert.Equal(72, Directory.GetFiles(TestKit.PathOf("Assets/Resources/LevelPreviews"), "*.png").Length);

        // "r" moves a level file to the recycle folder, "rc" fills a level missing its file from it.
        byte[] level2 = File.ReadAllBytes(Level(2));
        Cmd("r 2 2");
        WaitFor("回收完成");
        Assert.False(File.Exists(Level(2)));
        Assert.Single(Directory.GetFiles(TestKit.PathOf("RecycledLevels"), "*", SearchOption.AllDirectories));
        Cmd("rc");
        WaitFor("检查关卡数据并从回收站恢复完成");
        Assert.Equal(level2, File.ReadAllBytes(Level(2)));
    }
}
