// Rule tests of the board data: moves and ranges, snapshots, level files, recorded moves, the solver and the builder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataOfBoard;
using Xunit;
using static GlobalDefine;

public class RuleTests_Board
{
    /// <summary>A size x size board with the blocks placed in order (ids 1, 2, ...).</summary>
    static BoardData Make(byte size, params (EBlockType type, int row, int col, bool red)[] blocks)
    {
        BoardData board = new BoardData(size, size);
        foreach (var b in blocks)
        {
            // Each placement must succeed, so overlapping or off-board tuples fail the test while
            // the board is being built.
            Assert.True(board.TryAddBlockFromTemplate(BlockTemplate.GetTemplateBlock(b.type, b.red), (byte)b.row, (byte)b.col, b.red));
        }
        return board;
    }

    static string Cells(BlockData block)
    {
        // Sorting the strings makes the comparison independent of the order Cells yields them,
        // e.g. "2,1 2,2"; with boards of at most 7 cells, single digits keep the string order
        // consistent.
        return string.Join(" ", block.Cells.Select(c => c.mRow + "," + c.mCol).OrderBy(s => s));
    }

    static string Range(BlockMoveableData r)
    {
        // Gives e.g. "L1 R1 U0 D0" for a block that can step one cell left or right only.
        return "L" + r.mLeftSteps + " R" + r.mRightSteps + " U" + r.mUpSteps + " D" + r.mDownSteps;
    }

    static BoardMoves.BlockMoveData Move(byte id, EMoveDir dir, byte step)
    {
        return new BoardMoves.BlockMoveData { mBlockID = id, mMoveDir = dir, mStep = step };
    }

    static string Describe(BoardMoves moves)
    {
        // Each move reads as id, direction name and steps, e.g. "2:Up2 1:Right4".
        return string.Join(" ", moves.mBlockMoveDataList.Select(m => m.mBlockID + ":" + m.mMoveDir + m.mStep));
    }

    [Fact]
    public void BlockMoves_GoOneCellAlongTheBlocksAxisOnly_AndFreeTheCellLeft()
    {
        // 1 = red H_2 at 2,0; 2 = V_2 at 0,4; 3 = SQ_2 at 4,2
        BoardData board = Make(6, (EBlockType.H_2, 2, 0, true), (EBlockType.V_2, 0, 4, false), (EBlockType.SQ_2, 4, 2, false));

        // The horizontal red block refuses both vertical moves; right takes it from 2,0-2,1 to
        // 2,1-2,2 and frees 2,0.
        Assert.False(board.TryBlockMoveUp(1));
        Assert.False(board.TryBlockMoveDown(1));
        Assert.True(board.TryBlockMoveRight(1));
        Assert.Equal("2,1 2,2", Cells(board.mBlockDic[1]));
        Assert.True(board.GetCell(2, 0).IsEmpty);

        // The V_2 at 0,4-1,4 refuses horizontal moves; one step down gives 1,4-2,4.
        Assert.False(board.TryBlockMoveLeft(2));
        Assert.False(board.TryBlockMoveRight(2));
        Assert.True(board.TryBlockMoveDown(2));
        Assert.Equal("1,4 2,4", Cells(board.mBlockDic[2]));

        // The square slides both ways.
        Assert.True(board.TryBlockMoveUp(3));
        // The square went from 4,2 up to 3,2, then right to 3,3.
        Assert.True(board.TryBlockMoveRight(3));
        Assert.Equal("3,3 3,4 4,3 4,4", Cells(board.mBlockDic[3]));

        // An unknown id gives false rather than an exception.
        Assert.False(board.TryBlockMoveRight(9));
    }

    [Fact]
    public void BlockMoves_StopAtEdgesAndOtherBlocks_UntilTheRedBlockReachesTheExit()
    {
        // 1 = red H_2 at 2,0; 2 = V_2 at 2,3 in the red block's way.
        BoardData board = Make(6, (EBlockType.H_2, 2, 0, true), (EBlockType.V_2, 2, 3, false));
        BoardSnapshot start = board.CreateSnapshot();

        Assert.False(board.TryBlockMoveLeft(1));
        Assert.False(board.IsClearToExit());
        Assert.True(board.TryBlockMoveRight(1));
        // The red block now fills 2,1-2,2 and touches the V_2 at 2,3, so the next right fails
        // without changing any cell.
        BoardSnapshot blocked = board.CreateSnapshot();
        Assert.False(board.TryBlockMoveRight(1));
        Assert.True(blocked.IsEqual(board.CreateSnapshot()));
        Assert.False(start.IsEqual(blocked));

        // The V_2 at 2,3-3,3 goes up twice to 0,3-1,3; a third step would leave the board, and row
        // 2 is then open.
        Assert.True(board.TryBlockMoveUp(2));
        Assert.True(board.TryBlockMoveUp(2));
        Assert.False(board.TryBlockMoveUp(2));
        Assert.True(board.IsClearToExit());

        // From 2,1-2,2, three steps bring the red block to 2,4-2,5, which holds the exit cell 2,5;
        // the fourth is refused at the edge.
        int steps = 0;
        while (board.TryBlockMoveRight(1))
        {
            steps++;
        }
        Assert.Equal(3, steps);
        Assert.True(board.GetRedBlock().HasCell(board.GetExitCell()));
    }

    [Theory]
    [InlineData(6, 2)]
    [InlineData(7, 3)]
    public void ExitCell_IsTheRightmostCellOfTheMiddleRow(byte size, byte row)
    {
        CellData exit = new BoardData(size, size).GetExitCell();

        // Both cases fit (size - 1) / 2 in integer division: 5 / 2 = 2 and 6 / 2 = 3.
        Assert.Equal(row, exit.mRow);
        Assert.Equal(size - 1, exit.mCol);
    }

    [Fact]
    public void MoveRanges_CountTheFreeCellsEachWayAlongTheBlocksAxis()
    {
        // 1 = red at 2,1; 2 = V_2 at 2,4; 3 = H_3 at 5,0; 4 = V_2 at 0,1 boxed in above the red block.
        BoardData board = Make(6, (EBlockType.H_2, 2, 1, true), (EBlockType.V_2, 2, 4, false),
            (EBlockType.H_3, 5, 0, false), (EBlockType.V_2, 0, 1, false));

        var ranges = board.GetAllBlockMoveData();

        // One entry per block, looked up by block id.
        Assert.Equal(4, ranges.Count);
        // Red at 2,1-2,2: column 0 is free (L1); 2,3 is free but 2,4 is block 2 (R1).
        Assert.Equal("L1 R1 U0 D0", Range(ranges[1]));
        // Block 2 at 2,4-3,4: rows 1 and 0 are free (U2), and rows 4 and 5 too, as the H_3 ends at
        // column 2 (D2).
        Assert.Equal("L0 R0 U2 D2", Range(ranges[2]));
        // The H_3 at 5,0-5,2 has columns 3 to 5 free on its right.
        Assert.Equal("L0 R3 U0 D0", Range(ranges[3]));
        // Block 4 at 0,1-1,1 is held by the top edge and by the red block at 2,1.
        Assert.False(ranges[4].IsMoveable);
    }

    [Fact]
    public void PutBlockTo_TakesCellsThatAreFreeOrItsOwn_AndRefusesOthersAndOffBoard()
    {
        // 1 = red at 2,0; 2 = V_2 at 2,4.
        BoardData board = Make(6, (EBlockType.H_2, 2, 0, true), (EBlockType.V_2, 2, 4, false));

        // The left-top cell goes to 2,1: the block's own cell 2,1 and the free 2,2 are accepted.
        Assert.True(board.TryPutBlockTo(1, 2, 1));
        Assert.Equal("2,1 2,2", Cells(board.mBlockDic[1]));
        // Cells 2,3-2,4 would overlap block 2 at 2,4, so the block stays where it was.
        Assert.False(board.TryPutBlockTo(1, 2, 3));
        Assert.Equal("2,1 2,2", Cells(board.mBlockDic[1]));
        // Its right cell would be off the board (the map editor drops blocks anywhere).
        Assert.False(board.TryPutBlockTo(1, 0, 5));
        Assert.Equal("2,1 2,2", Cells(board.mBlockDic[1]));
    }

    [Fact]
    public void Snapshots_AreEqualForTheSameLayout_DifferAfterAMove_AndRestoreTheBoard()
    {
        BoardData a = Make(6, (EBlockType.H_2, 2, 0, true), (EBlockType.V_3, 1, 3, false));
        BoardData b = Make(6, (EBlockType.H_2, 2, 0, true), (EBlockType.V_3, 1, 3, false));
        // Same cells as the others, with only the red flag off; the snapshots then differ, so a
        // snapshot keeps which block is red.
        BoardData notRed = Make(6, (EBlockType.H_2, 2, 0, false), (EBlockType.V_3, 1, 3, false));
        BoardSnapshot original = b.CreateSnapshot();

        Assert.True(a.CreateSnapshot().IsEqual(original));
        // Equal layouts give equal Hash values.
        Assert.Equal(a.CreateSnapshot().Hash, original.Hash);
        Assert.False(notRed.CreateSnapshot().IsEqual(original));

        a.TryBlockMoveDown(2);
        a.mBoardMoves = new BoardMoves();
        Assert.False(a.CreateSnapshot().IsEqual(original));
        // Cells that read the same when written one after another are still different boards.
        BoardSnapshot oneTwelve = new BoardSnapshot(1, 2), elevenTwo = new BoardSnapshot(1, 2);
        oneTwelve.mData = new ushort[] { 1, 12 };
        elevenTwo.mData = new ushort[] { 11, 2 };
        Assert.False(oneTwelve.IsEqual(elevenTwo));

        // Back onto the same board (its cells are reused), and onto a new one.
        a.LoadFromSnapshot(original);
        BoardData c = BoardData.CreateFromSnapshot(original);
        foreach (BoardData restored in new[] { a, c })
        {
            Assert.True(restored.CreateSnapshot().IsEqual(original));
            // Boards restored from a snapshot carry no recorded moves.
            Assert.Null(restored.mBoardMoves);
            Assert.Equal(EBlockType.H_2, restored.GetRedBlock().mType);
            // The V_3 is back at 1,3-3,3, so the move down was undone.
            Assert.Equal("1,3 2,3 3,3", Cells(restored.mBlockDic[2]));
            Assert.Equal(EBlockType.V_3, restored.mBlockDic[2].mType);
        }
    }

    [Fact]
    public void LevelFile_WrittenAndReadBack_KeepsTheBlocksAndTheMoves()
    {
        BoardData board = Make(6, (EBlockType.H_2, 2, 0, true), (EBlockType.V_2, 2, 3, false), (EBlockType.SQ_2, 4, 0, false));
        board.mBoardMoves = new BoardMoves();
        board.mBoardMoves.mBlockMoveDataList.Add(Move(2, EMoveDir.Up, 2));
        board.mBoardMoves.mBlockMoveDataList.Add(Move(1, EMoveDir.Right, 4));
        // A random folder keeps runs from reading each other's files.
        string path = Path.Combine(Path.GetTempPath(), "puzzle-tests", Path.GetRandomFileName(), "Levels", "7.bytes");

        BinaryWriter writer = IOHelper.CreateFileStreamWriter(path, FileMode.Create);
        board.WriteToStream(writer);
        writer.Close();
        BinaryReader reader = IOHelper.CreateFileStreamReader(path);
        BoardData read = new BoardData();
        read.ReadFromStream(reader);
        reader.Close();

        // 85 bytes, as 2, then 2 for each of the 36 cells, then 1 + 4, then 3 for each of the 2
        // moves.
        Assert.Equal(2 + 6 * 6 * 2 + 1 + 4 + 2 * 3, new FileInfo(path).Length);
        Assert.True(read.CreateSnapshot().IsEqual(board.CreateSnapshot()));
        Assert.True(read.mBlockDic[1].IsRed);
        Assert.Equal(EBlockType.SQ_2, read.mBlockDic[3].mType);
        Assert.Equal("2:Up2 1:Right4", Describe(read.mBoardMoves));
        // Equals the number of recorded moves (2), not the sum of their steps (2 + 4 = 6).
        Assert.Equal(2, read.mUseSteps);
        // A missing file gives null rather than an exception.
        Assert.Null(IOHelper.CreateFileStreamReader(path + ".missing"));
    }

    [Fact]
    public void BoardMoves_FromSnapshots_RecordEachMovedBlockWithDirectionAndDistance_AndReplay()
    {
        BoardData board = Make(6, (EBlockType.H_2, 2, 0, true), (EBlockType.V_2, 2, 3, false));
        List<BoardSnapshot> snapshots = new List<BoardSnapshot> { board.CreateSnapshot() };
        // Block 2 goes from 2,3 up to 0,3, red to 2,1, block 2 back down to 1,3 and red back to
        // 2,0.
        board.TryPutBlockTo(2, 0, 3);
        snapshots.Add(board.CreateSnapshot());
        board.TryPutBlockTo(1, 2, 1);
        snapshots.Add(board.CreateSnapshot());
        board.TryPutBlockTo(2, 1, 3);
        snapshots.Add(board.CreateSnapshot());
        board.TryPutBlockTo(1, 2, 0);
        snapshots.Add(board.CreateSnapshot());

        // Each pair of consecutive snapshots gives one move, so five snapshots give four moves.
        BoardMoves moves = BoardMoves.CreateFromSnapshotList(snapshots);

        Assert.Equal("2:Up2 1:Right1 2:Down1 1:Left1", Describe(moves));
        BoardData replay = BoardData.CreateFromSnapshot(snapshots[0]);
        foreach (var move in moves.mBlockMoveDataList)
        {
            // SimulateMove returns the board after the move, so the result is carried forward each
            // time.
            replay = replay.SimulateMove(move);
        }
        Assert.True(replay.CreateSnapshot().IsEqual(snapshots[4]));
        // A move the board does not allow (through the V_2 block) gives no board.
        Assert.Null(BoardData.CreateFromSnapshot(snapshots[0]).SimulateMove(Move(1, EMoveDir.Right, 2)));
    }

    [Fact]
    public void Solver_FindsTheShortestSolution()
    {
        // Every solver and builder test boots the Start scene and loads BoardHashLibrary before
        // running.
        TestKit.Boot("Start");
        BoardHashLibrary.Load();
        // The red block's way is shut by a V_3 that can only go down once the H_2 below it has moved left.
        BoardData board = Make(6, (EBlockType.H_2, 2, 0, true), (EBlockType.V_3, 0, 4, false), (EBlockType.H_2, 4, 4, false));
        List<BoardSnapshot> solution = new List<BoardSnapshot>();

        Assert.True(AutomaticBoardBuilder.SolveBoard(board, solution));

        // The starting board plus one snapshot per move: three moves.
        Assert.Equal(4, solution.Count);
        Assert.True(solution[0].IsEqual(board.CreateSnapshot()));
        // The H_2 at 4,4-4,5 must go two cells left to clear column 4; the V_3 at 0,4-2,4 then
        // goes down three to 3,4-5,4, leaving row 2 open for red's four steps to 2,4-2,5.
        Assert.Equal("3:Left2 2:Down3 1:Right4", Describe(BoardMoves.CreateFromSnapshotList(solution)));
        BoardData end = BoardData.CreateFromSnapshot(solution[3]);
        Assert.True(end.GetRedBlock().HasCell(end.GetExitCell()));
    }

    [Fact]
    public void Solver_ReportsNoSolution_WhenAnotherHorizontalBlockSitsInTheExitRow()
    {
        TestKit.Boot("Start");
        BoardHashLibrary.Load();
        // Block 2 at 2,3-2,4 can only slide within row 2, so it always stands between the red
        // block and the exit.
        BoardData board = Make(6, (EBlockType.H_2, 2, 0, true), (EBlockType.H_2, 2, 3, false), (EBlockType.V_2, 0, 2, false));
        List<BoardSnapshot> solution = new List<BoardSnapshot>();

        Assert.False(AutomaticBoardBuilder.SolveBoard(board, solution));
        // On failure the list is left empty.
        Assert.Empty(solution);
    }

    [Fact]
    public void Builder_MeetsASmallTarget_WithTheAllowedBlockTypes()
    {
        TestKit.Boot("Start");
        BoardHashLibrary.Load();
        // The test then expects every built block to be an H_2 or a V_2.
        EBlockType[] excluded = { EBlockType.H_3, EBlockType.H_4, EBlockType.V_3, EBlockType.V_4, EBlockType.SQ_2 };

        // Several builds, so that one keeps the board from before its last block: the moves handed out
        // must be those of the board returned, as the batch build saves them.
        for (int i = 0; i < 20; i++)
        {
            List<BoardSnapshot> moves = new List<BoardSnapshot>();
            BoardData built = AutomaticBoardBuilder.BuildABoard(5, 6, 6, moves, excluded);

            Assert.NotNull(built);
            // The built board's recorded move count must fall within 4 to 6.
            Assert.InRange(built.mUseSteps, 4, 6);
            // The red block starts with a cell in column 0 of the exit row.
            Assert.True(built.GetRedBlock().HasCell(built.GetExitCell().mRow, 0));
            Assert.All(built.mBlockDic.Values, b => Assert.Contains(b.mType, new[] { EBlockType.H_2, EBlockType.V_2 }));
            // Replaying the handed-out moves on the returned board must put the red block on the
            // exit cell.
            BoardData replay = built;
            foreach (var move in BoardMoves.CreateFromSnapshotList(moves).mBlockMoveDataList)
            {
                replay = replay.SimulateMove(move);
            }
            Assert.Equal(replay.GetRedBlock().BlockID, replay.GetExitCell().mBlockID);
        }
    }

    [Fact]
    public void Builder_GivesUp_WhenNoBlockOfTheAllowedTypesCanBeKept()
    {
        TestKit.Boot("Start");
        BoardHashLibrary.Load();
        // H_2 only: one in the exit row shuts the exit, one elsewhere leaves the red block's way as it was.
        EBlockType[] excluded = { EBlockType.H_3, EBlockType.H_4, EBlockType.V_2, EBlockType.V_3, EBlockType.V_4, EBlockType.SQ_2 };

        // Running on a task turns a build that never ends into a timeout of 30000 ms (30 s)
        // instead of a hung test.
        var build = System.Threading.Tasks.Task.Run(() => AutomaticBoardBuilder.BuildABoard(5, 6, 6, new List<BoardSnapshot>(), excluded));

        Assert.True(build.Wait(30000), "the build never ends");
        // Null is the builder's way of giving up.
        Assert.Null(build.Result);
    }
}
