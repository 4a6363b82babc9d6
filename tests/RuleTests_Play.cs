// Rule tests of play in the Game scene: move counting and undo (GS_Game), the move guide's restriction and snapping (BlockPicker).
using DataOfBoard;
using Xunit;

public class RuleTests_Play
{
    /// <summary>
    /// A fresh game with its data loaded, playing the level: Ready is over, the Game state takes drags, and the
    /// level's opening notice (the pass-level task) has gone, so no panel lies over the board.
    /// </summary>
    internal static void PlayLevel(ushort levelID)
    {
        TestKit.Boot("Start");
        TestKit.Run("wait 0.1");
        GameLogic.LoadLevel(levelID);
        TestKit.Run("wait 1");
        for (int i = 0; i < 600 && TestKit.IsActive("TextIconTipPanel"); i++)
        {
            UnityEngine.EngineHost.Step();
        }
        Assert.False(TestKit.IsActive("TextIconTipPanel"));
        Assert.True(GS_Game.mInstance != null && GS_Game.mInstance.gameObject.activeInHierarchy);
    }

    static string BlockCells(int id)
    {
        BlockData block = TestKit.Board.mBoardData.mBlockDic[(byte)id];
        string s = "";
        foreach (CellData c in block.Cells)
        {
            s += (s == "" ? "" : " ") + c.mRow + "," + c.mCol;
        }
        return s;
    }

    [Fact]
    public void Moves_CountEachDrop_ButNotARepeatOfTheLastBlockAndAxisNorADropInPlace_AndUndoStepsBack()
    {
        // Level 3: red 1 at 2,0-1; V_2 block 3 at rows 1-2 of col 3; V_2 block 2 at rows 1-2 of col 4; best 3.
        PlayLevel(3);

        TestKit.Run("drag 2 3 3 3");
        Assert.Equal("1/3", TestKit.Text("TopBar/MovesText"));
        TestKit.Run("drag 3 3 4 3");
        Assert.Equal("3,3 4,3", BlockCells(3));
        Assert.Equal("1/3", TestKit.Text("TopBar/MovesText"));
        TestKit.Run("drag 1 4 0 4");
        Assert.Equal("2/3", TestKit.Text("TopBar/MovesText"));
        TestKit.Run("drag 1 4 0 4");
        Assert.Equal("0,4 1,4", BlockCells(2));
        Assert.Equal("2/3", TestKit.Text("TopBar/MovesText"));
        TestKit.Run("drag 3 3 2 3");
        Assert.Equal("3/3", TestKit.Text("TopBar/MovesText"));

        // Undo loads the board before the last move, and the exit light follows it.
        TestKit.Run("tap OnUndoBtn");
        Assert.Equal("2/3", TestKit.Text("TopBar/MovesText"));
        Assert.Equal("3,3 4,3", BlockCells(3));
        Assert.Contains("Exit light on", TestKit.Run("show"));
        TestKit.Run("tap OnUndoBtn");
        Assert.Equal("1/3", TestKit.Text("TopBar/MovesText"));
        Assert.Equal("1,4 2,4", BlockCells(2));
        Assert.Equal("3,3 4,3", BlockCells(3));
        Assert.DoesNotContain("Exit light on", TestKit.Run("show"));
        // After an undo the same block and axis count again.
        TestKit.Run("drag 3 3 2 3");
        Assert.Equal("2/3", TestKit.Text("TopBar/MovesText"));
        TestKit.Run("tap OnUndoBtn", "tap OnUndoBtn", "tap OnUndoBtn");
        Assert.Equal("0/3", TestKit.Text("TopBar/MovesText"));
        Assert.Equal("1,3 2,3", BlockCells(3));
    }

    [Fact]
    public void MoveGuide_OnlyTheGuidedBlockMoves_AndADropShortOfTheTargetSnapsToIt()
    {
        // Level 1 opens with the guide: block 2 (V_2 at rows 2-3 of col 4) up 2, then red 1 right 3.
        PlayLevel(1);
        BoardSnapshot start = TestKit.Board.mBoardData.CreateSnapshot();

        TestKit.Run("drag 2 1 2 2");
        TestKit.Run("drag 3 4 4 4");
        Assert.True(start.IsEqual(TestKit.Board.mBoardData.CreateSnapshot()));
        Assert.Equal("0/2", TestKit.Text("TopBar/MovesText"));

        TestKit.Run("drag 3 4 2 4");
        Assert.Equal("0,4 1,4", BlockCells(2));
        Assert.Equal("1/2", TestKit.Text("TopBar/MovesText"));

        // The guide moved on to the red block: a drop one short of its target wins the level.
        TestKit.Run("drag 2 0 2 2");
        BoardData data = TestKit.Board.mBoardData;
        Assert.True(data.GetRedBlock().HasCell(data.GetExitCell()));
        Assert.Equal(EGameResult.Win, GameLogic.mInstance.mGameResult);
    }
}
