/*
 * Generates sliding-block boards whose shortest solution, moving the red block onto the exit cell,
 * is close to a requested step count, and solves given boards. BuildABoard starts from a board
 * holding only the red two-cell block, adds random blocks one at a time, and judges each addition
 * by a cached count from BoardHashLibrary or a fresh CalculateBoardMoves search, rolling back
 * through snapshots when it does not help. CalculateBoardMoves runs a level-by-level breadth-first
 * search, with DeriveChildren building each level, and writes the winning path into the caller's
 * list. A search that finishes records the start board's step count, or -1, in the static
 * BoardHashLibrary, which later builds read first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DataOfBoard;
using static GlobalDefine;
using Random = System.Random;

public class AutomaticBoardBuilder
{
    /// <summary>
    /// Switches on the per-attempt and per-step logs in BuildABoard; volatile, so a value set from
    /// another thread is read fresh at each check.
    /// </summary>
    public static volatile bool mDetailLog = false;

    /// <summary>
    /// 构建一个棋盘
    /// </summary>
    /// <param name="maxSteps"></param> 最大步数
    /// <param name="row"></param> 行数
    /// <param name="col"></param> 列数
    /// <param name="outSnapshotOfMoves"></param> 成功后，假如要获得棋盘移动过程，传入的List
    /// <param name="excludeTypes"></param> 创建的时候，不包含的方块类型
    /// <returns></returns>
    public static BoardData BuildABoard(
        int maxSteps,
        byte row,
        byte col,
        List<BoardSnapshot> outSnapshotOfMoves,
        EBlockType[] excludeTypes
        )
    {
        DateTime startTime = System.DateTime.Now;
        // The generator is seeded from the millisecond part of the start time, so it gets one of
        // 1000 seeds (0 to 999), and builds started at the same millisecond value draw the same
        // random sequence.
        Random random = new Random(startTime.Millisecond);

        // Boards below 4 rows or 4 columns are refused with null before anything is built.
        if (row < 4 || col < 4)
        {
            Debug.LogError("row and col can't be less than 4");
            return null;
        }

        DateTime time1 = DateTime.Now;

        BoardData boardData = new BoardData(row, col);
        CellData exitCell = boardData.GetExitCell();

        // The red block is a horizontal two-cell block placed at column 0 of the exit's row.
        bool putRedSuccess = boardData.TryAddBlockFromTemplate(BlockTemplate.GetTemplateBlock(EBlockType.H_2, true), exitCell.mRow, 0, true);
        // Every attempt below starts again from this red-only snapshot, so the red block starts in
        // the same position in every attempt.
        BoardSnapshot rootSnapshot = boardData.CreateSnapshot();

        BoardData resultBoard = null;
        int count = 0;
        // Tolerance around maxSteps, by integer division: maxSteps 20 gives 4, maxSteps 4 gives 0.
        // Searches run to maxSteps plus this tolerance, and some results over the target by at
        // most this much are accepted.
        int errorStepRange = maxSteps / 5;
        // Up to 50 attempts; the outer loop ends as soon as an attempt sets resultBoard.
        while (resultBoard == null && count++ < 50)
        {
            if (mDetailLog)
            {
                Debug.Log("  <color=blue>尝试第" + count + "填充方案</color>");
            }

            BoardData tempResultBoard = BoardData.CreateFromSnapshot(rootSnapshot);

            // reachGoalBoard is the latest solved result under the target, the baseline a new
            // block must change; failSnapshot is the board before the latest addition, the point a
            // rejected block is rolled back to.
            BoardData reachGoalBoard = null;
            BoardSnapshot failSnapshot = null;
            // Allows five rollbacks in a row after unhelpful additions: the post-decrement lets
            // the values 5 down to 1 pass, so the sixth failure ends the attempt. It is reset to 5
            // whenever an addition gives a new count below the target.
            int failCount = 5;
            // Placements rolled back before any search have a budget of their own, so an attempt
            // where every placement is rolled back ends instead of running forever.
            int rejectCount = 0;
            DateTime time2 = System.DateTime.Now;
            // Each pass tries to add one block; continue keeps the current board, either rolled
            // back or with the new block, and break leaves the attempt with resultBoard set or
            // with a budget spent.
            while (resultBoard == null)
            {
                failSnapshot = tempResultBoard.CreateSnapshot();
                // The board and every block's movement room are captured before the addition, so a
                // rejected block can be undone and the room before and after it compared.
                Dictionary<byte, BlockMoveableData> oldBlockMoveDataDic = tempResultBoard.GetAllBlockMoveData();

                // False means no block type fitted in any tried cell; that costs failCount like an
                // unhelpful addition.
                if (AddOneRandBlockToBoard(tempResultBoard, random, excludeTypes))
                {
                    // A board searched before may have a cached result: -1 means proved
                    // unsolvable, a positive value is its step count, and any other value falls
                    // through to the checks and the search below.
                    short resultUseSteps = BoardHashLibrary.CheckHash(tempResultBoard.CreateSnapshot().Hash);
                    if (resultUseSteps == -1)
                    {
                        if (failCount-- > 0)
                        {
                            tempResultBoard.LoadFromSnapshot(failSnapshot);
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (resultUseSteps > 0)
                    {
                        // With a cached count the board is judged without a search: exactly the
                        // target ends the build, the baseline's count again means the block
                        // changed nothing, below the target keeps the block, and over the target
                        // is kept only within the tolerance.
                        if (resultUseSteps == maxSteps)
                        {
                            resultBoard = tempResultBoard;
                            resultBoard.mUseSteps = (ushort)resultUseSteps;
                            break;
                        }
                        else if (reachGoalBoard != null && resultUseSteps == reachGoalBoard.mUseSteps)
                        {
                            if (failCount-- > 0)
                            {
                                tempResultBoard.LoadFromSnapshot(failSnapshot);
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (resultUseSteps < maxSteps)
                        {
                            // The block is kept without a search and the next pass adds another;
                            // reachGoalBoard is not updated here, so the baseline stays at the
                            // last searched result.
                            failCount = 5;
                            continue;
                        }
                        else if (Mathf.Abs(resultUseSteps - maxSteps) <= errorStepRange)
                        {
                            resultBoard = tempResultBoard;
                            resultBoard.mUseSteps = (ushort)resultUseSteps;
                            break;
                        }
                        else
                        {
                            // Too far over the target: rolled back while failCount lasts,
                            // otherwise the attempt ends.
                            if (failSnapshot != null && failCount-- > 0)
                            {
                                tempResultBoard.LoadFromSnapshot(failSnapshot);
                                continue;
                            }
                            else if (mDetailLog)
                            {
                                Debug.Log("    方案失败：步数超了");
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    {
                        // Reached only when the cache gave no usable value; these structural
                        // checks run before the costly search.
                        Dictionary<byte, BlockMoveableData> newBlockMoveDataDic = tempResultBoard.GetAllBlockMoveData();

                        //检查退出口周边是否块被木块全部卡死
                        if (IsExitTotallyBlocked(tempResultBoard))
                        {
                            // Rejections by these two checks count against rejectCount, not
                            // failCount, and it is never reset within an attempt: values 0 to 499
                            // pass, so the 501st rejection ends the attempt.
                            if (rejectCount++ < 500)
                            {
                                tempResultBoard.LoadFromSnapshot(failSnapshot);
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }

                        //如果添加木块后，木块活动范围不曾缩小，则放弃这次添加
                        if (!F_新列表的Block可移动性和范围是否比旧列表减小了(oldBlockMoveDataDic, newBlockMoveDataDic))
                        {
                            // The added block must shrink the left-right or up-down room of at
                            // least one block already on the board; the new block has no old entry
                            // and is not compared.
                            if (rejectCount++ < 500)
                            {
                                tempResultBoard.LoadFromSnapshot(failSnapshot);
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    // A board holding fewer than two blocks skips the search and the next pass
                    // adds another block.
                    if (tempResultBoard.mBlockDic.Count < 2)
                    {
                        continue;
                    }
                    else
                    {
                        if (mDetailLog)
                        {
                            Debug.Log("    添加木块:" + tempResultBoard.mBlockDic.Count);
                        }

                        // Searching to maxSteps plus the tolerance lets boards slightly over the
                        // target still get a count; null means no solution within that depth.
                        BoardData calculateResultBoard = CalculateBoardMoves(tempResultBoard, maxSteps + errorStepRange, outSnapshotOfMoves, IsSnapshotReachTheGoal_RedFindExit);
                        if (calculateResultBoard != null)
                        {
                            if (mDetailLog)
                            {
                                Debug.Log("<color=grey>    步数:" + calculateResultBoard.mUseSteps + "</color>");
                            }

                            // The first solvable result becomes the baseline; the checks below
                            // compare later boards with it, not the baseline with itself.
                            if (reachGoalBoard == null)
                            {
                                reachGoalBoard = calculateResultBoard;
                            }

                            // Exactly the target: the board with its new block is the result.
                            if (calculateResultBoard.mUseSteps == maxSteps)
                            {
                                resultBoard = tempResultBoard;
                                resultBoard.mUseSteps = calculateResultBoard.mUseSteps;
                                break;
                            }
                            else if (reachGoalBoard != calculateResultBoard && calculateResultBoard.mUseSteps == reachGoalBoard.mUseSteps)
                            {
                                // Same count as the baseline: the new block did not change the
                                // solution length, so it is rolled back.
                                if (failCount-- > 0)
                                {
                                    tempResultBoard.LoadFromSnapshot(failSnapshot);
                                    continue;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else if (calculateResultBoard.mUseSteps < maxSteps)
                            {
                                // Under the target: this result becomes the baseline the next
                                // block must move away from, and the fail budget is restored.
                                reachGoalBoard = calculateResultBoard;
                                failCount = 5;
                                continue;
                            }
                            else
                            {
                                // Over the target. If a baseline from an earlier block is itself
                                // within tolerance below the target, the board from before the
                                // last block is returned with the baseline's count: maxSteps 20,
                                // tolerance 4, baseline 17 and new count 23 give the earlier
                                // board.
                                if (reachGoalBoard != calculateResultBoard && maxSteps - reachGoalBoard.mUseSteps <= errorStepRange)
                                {
                                    // The board is rebuilt from failSnapshot because
                                    // tempResultBoard now holds the extra block that pushed the
                                    // count too high.
                                    resultBoard = BoardData.CreateFromSnapshot(failSnapshot);
                                    resultBoard.mUseSteps = reachGoalBoard.mUseSteps;
                                    break;
                                }
                                else if (calculateResultBoard.mUseSteps - maxSteps <= errorStepRange)
                                {
                                    // Otherwise the new board is kept when it is at most the
                                    // tolerance over: baseline 15 (20 - 15 = 5, over the
                                    // tolerance) and new count 23 (3 over) keep the new board.
                                    resultBoard = tempResultBoard;
                                    resultBoard.mUseSteps = calculateResultBoard.mUseSteps;
                                    break;
                                }
                                else
                                {
                                    if (failSnapshot != null && failCount-- > 0)
                                    {
                                        tempResultBoard.LoadFromSnapshot(failSnapshot);
                                        continue;
                                    }
                                    else if (mDetailLog)
                                    {
                                        Debug.Log("    方案失败：步数超了");
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No solution within the search depth: rolled back while failCount
                            // lasts, otherwise the attempt ends.
                            if (failSnapshot != null && failCount-- > 0)
                            {
                                tempResultBoard.LoadFromSnapshot(failSnapshot);
                                continue;
                            }
                            else if (mDetailLog)
                            {
                                Debug.Log("    方案失败：无解");
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // No block could be placed: handled like a failed addition, rolling back while
                    // failCount lasts.
                    if (failSnapshot != null && failCount-- > 0)
                    {
                        tempResultBoard.LoadFromSnapshot(failSnapshot);
                        continue;
                    }
                    else if (mDetailLog)
                    {
                        Debug.Log("    方案失败：无解");
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        // The moves are solved again for the board returned: it may be the board from before the
        // last block was added, or one taken from the hash cache, and the search above left the
        // moves of another board.
        if (resultBoard != null && CalculateBoardMoves(resultBoard, maxSteps + errorStepRange, outSnapshotOfMoves, IsSnapshotReachTheGoal_RedFindExit) == null)
        {
            // If this final search finds no solution, the caller gets null.
            resultBoard = null;
        }

        if (resultBoard != null)
        {
            // The board is labelled with the length of its own solution: a board taken back from
            // before its last block carries the baseline's count, which a cache hit leaves stale.
            resultBoard.mUseSteps = (ushort)(outSnapshotOfMoves.Count - 1);

            // Elapsed time is taken from time1, set after the size check; TotalSeconds divided by
            // 60 is printed as minutes with two decimals.
            TimeSpan timeUseSpan = DateTime.Now - time1;
            Debug.Log("<color=green>成功:步数 " + resultBoard.mUseSteps + "/" + maxSteps + "</color> | 用时" + (timeUseSpan.TotalSeconds / 60).ToString("f2") + "分");
        }
        else
        {
            Debug.Log("<color=red>未找到方案</color> | " + DateTime.Now.ToString());
        }
        return resultBoard;
    }

    /// <summary>
    /// 检查一个棋盘是否可解
    /// </summary>
    public static bool SolveBoard(BoardData inBoardData, List<BoardSnapshot> outSnapshotOfMoves)
    {
        DateTime startTime = System.DateTime.Now;
        // Searches at most 50 levels with the red-exit goal. On success outSnapshotOfMoves holds
        // the path from the given board; on failure the list is left untouched. Either way the
        // outcome may enter BoardHashLibrary.
        BoardData resultBoard = CalculateBoardMoves(inBoardData, 50, outSnapshotOfMoves, IsSnapshotReachTheGoal_RedFindExit);
        TimeSpan timeUseSpan = DateTime.Now - startTime;
        Debug.Log("解题时间:" + timeUseSpan.TotalSeconds.ToString("f2") + "秒");

        return resultBoard != null;
    }

    /// <summary>
    /// 往棋盘里塞满木块
    /// </summary>
    /// <param name="boardData"></param>
    /// <param name="emptySlotCount"></param>
    /// <param name="random"></param>
    /// <param name="excludeTypes"></param>
    private static void FillBoardWithRandBlocks(BoardData boardData, int emptySlotCount, Random random, params EBlockType[] excludeTypes)
    {
        // Each outer round places at most one block and then rereads the empty cells, until no
        // more than emptySlotCount cells are empty or 500 rounds have passed.
        int count = 0;
        List<CellData> emptyCellList = boardData.GetAllEmptyCells();
        //把棋盘塞满，如果塞不满，就重试
        while (emptyCellList.Count > emptySlotCount && count++ < 500)
        {
            bool success = false;

            // Within a round, cells are drawn at random without repeats until one takes a block; a
            // round where none does still ends with a fresh empty-cell list, and the next round
            // tries again.
            while (emptyCellList.Count > 0)
            {
                int randomIndex = random.Next(0, emptyCellList.Count);
                CellData cellData = emptyCellList[randomIndex];
                emptyCellList.RemoveAt(randomIndex);
                List<EBlockType> blockTypeList = MakeBlockTypeRandomList(random, excludeTypes);

                foreach (EBlockType type in blockTypeList)
                {
                    // Types that would leave fewer than emptySlotCount cells in the candidate list
                    // are skipped: with 5 cells still listed (6 counting this one) and
                    // emptySlotCount 3, a 4-cell block (6 - 4 = 2) is skipped and a 3-cell block
                    // (6 - 3 = 3) is tried. Cells already tried are out of the list and do not
                    // count.
                    if (emptyCellList.Count + 1 - GetTypeUseCellCount(type) < emptySlotCount)
                    {
                        continue;
                    }

                    if (boardData.TryAddBlockFromTemplate(BlockTemplate.GetTemplateBlock(type, false), cellData.mRow, cellData.mCol, false))
                    {
                        success = true;
                        break;
                    }
                }

                if (success)
                {
                    break;
                }
            }

            emptyCellList = boardData.GetAllEmptyCells();
        }
    }

    private static bool AddOneRandBlockToBoard(BoardData boardData, Random random, EBlockType[] excludeTypes)
    {
        // Tries random empty cells, each at most once, placing the first type from a shuffled list
        // that fits; returns whether a block was placed.
        int count = 0;
        List<CellData> emptyCellList = boardData.GetAllEmptyCells();
        int cellCount = emptyCellList.Count;
        bool success = false;
        while (count++ < cellCount && !success)
        {
            // Stops once one or no candidate cells remain in the list.
            if (emptyCellList.Count <= 1)
            {
                break;
            }

            int randomIndex = random.Next(0, emptyCellList.Count);
            CellData cellData = emptyCellList[randomIndex];
            emptyCellList.RemoveAt(randomIndex);
            List<EBlockType> blockTypeList = MakeBlockTypeRandomList(random, excludeTypes);

            foreach (EBlockType type in blockTypeList)
            {
                // A type is skipped if it needs as many cells as the current cell plus those still
                // listed: with 2 cells listed, 3-cell and 4-cell blocks give 0 or less and are
                // skipped, while a 2-cell block gives 1 and may be tried.
                if (emptyCellList.Count + 1 - GetTypeUseCellCount(type) < 1)
                {
                    continue;
                }

                if (boardData.TryAddBlockFromTemplate(BlockTemplate.GetTemplateBlock(type, false), cellData.mRow, cellData.mCol, false))
                {
                    success = true;
                    break;
                }
            }

            if (success)
            {
                break;
            }
        }

        return success;
    }

    private static BoardData RandomMoveBlockOfBoard(BoardData oriBoardData, Random random, int expectSteps, int maxTryCount)
    {
        //隨機移動非紅色方塊，直到步數達到期望值
        int count = 0;
        BoardData resultBoardData = null;
        // The slides are made on a board created from a snapshot of oriBoardData.
        BoardData tempResultBoardData = BoardData.CreateFromSnapshot(oriBoardData.CreateSnapshot());
        List<byte> blockIDList = new List<byte>();
        // Only non-red blocks are candidates for the random slides.
        foreach (var item in oriBoardData.mBlockDic)
        {
            if (!item.Value.IsRed)
            {
                blockIDList.Add(item.Key);
            }
        }
        // Each pass picks a random block and one of four directions; only a slide that succeeds
        // raises count and triggers a search to depth expectSteps + 5.
        while (count < maxTryCount)
        {
            byte randomBlockID = blockIDList[random.Next(0, blockIDList.Count)]; //得到一個隨機的方塊ID
            int randomDirection = random.Next(0, 4);

            if (randomDirection == 0)
            {
                if (tempResultBoardData.TryBlockMoveLeft(randomBlockID))
                {
                    count++;
                    List<BoardSnapshot> outSnapshotOfMoves = new List<BoardSnapshot>();
                    // A fresh path list per search keeps these trial paths apart from any list the
                    // caller holds.
                    BoardData calculateResultBoardData = CalculateBoardMoves(tempResultBoardData, expectSteps + 5, outSnapshotOfMoves, IsSnapshotReachTheGoal_RedFindExit);
                    //步數正好是expectSteps則結束，不足則繼續移動，超過則放棄
                    if (calculateResultBoardData.mUseSteps == expectSteps)
                    {
                        resultBoardData = tempResultBoardData;
                        break;
                    }
                    else if (calculateResultBoardData.mUseSteps <= expectSteps)
                    {
                        continue;
                    }
                    else if (calculateResultBoardData.mUseSteps > expectSteps)
                    {
                        break;
                    }
                }
            }
            else if (randomDirection == 1)
            {
                if (tempResultBoardData.TryBlockMoveRight(randomBlockID))
                {
                    count++;
                    List<BoardSnapshot> outSnapshotOfMoves = new List<BoardSnapshot>();
                    BoardData calculateResultBoardData = CalculateBoardMoves(tempResultBoardData, expectSteps + 5, outSnapshotOfMoves, IsSnapshotReachTheGoal_RedFindExit);
                    //步數正好是expectSteps則結束，不足則繼續移動，超過則放棄
                    if (outSnapshotOfMoves.Count == expectSteps)
                    {
                        resultBoardData = tempResultBoardData;
                        resultBoardData.mUseSteps = (ushort)outSnapshotOfMoves.Count;
                        break;
                    }
                    else if (calculateResultBoardData.mUseSteps <= expectSteps)
                    {
                        continue;
                    }
                    else if (calculateResultBoardData.mUseSteps > expectSteps)
                    {
                        break;
                    }
                }
            }
            else if (randomDirection == 2)
            {
                if (tempResultBoardData.TryBlockMoveUp(randomBlockID))
                {
                    count++;
                    List<BoardSnapshot> outSnapshotOfMoves = new List<BoardSnapshot>();
                    BoardData calculateResultBoardData = CalculateBoardMoves(tempResultBoardData, expectSteps + 5, outSnapshotOfMoves, IsSnapshotReachTheGoal_RedFindExit);
                    //步數正好是expectSteps則結束，不足則繼續移動，超過則放棄
                    if (calculateResultBoardData.mUseSteps == expectSteps)
                    {
                        resultBoardData = tempResultBoardData;
                        break;
                    }
                    else if (calculateResultBoardData.mUseSteps <= expectSteps)
                    {
                        continue;
                    }
                    else if (calculateResultBoardData.mUseSteps > expectSteps)
                    {
                        break;
                    }
                }
            }
            else if (randomDirection == 3)
            {
                if (tempResultBoardData.TryBlockMoveDown(randomBlockID))
                {
                    count++;
                    List<BoardSnapshot> outSnapshotOfMoves = new List<BoardSnapshot>();
                    BoardData calculateResultBoardData = CalculateBoardMoves(tempResultBoardData, expectSteps + 5, outSnapshotOfMoves, IsSnapshotReachTheGoal_RedFindExit);
                    //步數正好是expectSteps則結束，超過則放棄
                    if (calculateResultBoardData.mUseSteps == expectSteps)
                    {
                        resultBoardData = tempResultBoardData;
                        break;
                    }
                    else if (calculateResultBoardData.mUseSteps > expectSteps)
                    {
                        break;
                    }
                }
            }
        }

        return resultBoardData;
    }

    /// <summary>
    /// Goal test run on each newly reached snapshot in DeriveChildren; true ends the search at that
    /// snapshot.
    /// </summary>
    private delegate bool CheckGoalDelegate(BoardSnapshot snapshort);

    /// <summary>
    /// Optional per-block filter for DeriveChildren: a block for which it returns false is not
    /// moved at all, and null lets every block move.
    /// </summary>
    private delegate bool BlockMoveFilterDelegate(BoardData board, BlockData block);

    /// <summary>
    /// 获得一个棋盘最优解
    /// </summary>
    /// <param name="oriBoard"></param>
    /// <param name="checkGoalFunction"></param>
    /// <param name="blockMoveFilter"></param>
    /// <returns></returns>
    private static BoardData CalculateBoardMoves(
        BoardData oriBoard,
        int maxSteps,
        List<BoardSnapshot> outSnapshotOfMoves,
        CheckGoalDelegate checkGoalFunction,
        BlockMoveFilterDelegate blockMoveFilter = null)
    {
        //准备结果数据
        BoardSnapshot inBoardSnapshot = oriBoard.CreateSnapshot();
        // The root node carries the start board's movement room, which DeriveChildren compares the
        // first level's moves against.
        DepthTree depthTree = new DepthTree(inBoardSnapshot, oriBoard.GetAllBlockMoveData());

        // Hashes of every state already placed in a level or pruned, so no state is expanded
        // twice; the values are always 0. The start's hash goes in first so no path returns to it.
        // The capacities are only preallocation.
        Dictionary<int, int> allLevelNodeHashDic = new Dictionary<int, int>(300000);
        allLevelNodeHashDic.Add(depthTree.mRootNode.mBoardSnapshot.Hash, 0);
        List<DepthTreeNode> curLevelNodeList = new List<DepthTreeNode>(300000);
        List<DepthTreeNode> tempDiscardNodeList = new List<DepthTreeNode>(10000);
        curLevelNodeList.Add(depthTree.mRootNode);

        DepthTreeNode foundGoalNode = null; //找到目标状态的节点

        int count = 0;
        // Each pass builds one level, so at most maxSteps levels are searched; the loop also stops
        // on an empty level or a goal.
        while (foundGoalNode == null && count++ < maxSteps)
        {
            //从当前层繁衍下一层
            curLevelNodeList = DeriveChildren(curLevelNodeList, allLevelNodeHashDic, blockMoveFilter, checkGoalFunction, out foundGoalNode);

            if (curLevelNodeList.Count == 0)
            {
                //没有下一层了
                break;
            }

            if (foundGoalNode != null)
            {
                break;
            }

            tempDiscardNodeList.Clear();
            foreach (DepthTreeNode item in curLevelNodeList)
            {
                // A state in the new level that the cache marks -1 makes the search record the
                // start board as -1 as well and return null at once.
                short useStep = BoardHashLibrary.CheckHash(item.mBoardSnapshot.Hash);
                if (useStep == -1)
                {
                    BoardHashLibrary.Add(inBoardSnapshot.Hash, -1);
                    return null;
                }
                else if (item.TotalSteps() >= maxSteps)
                {
                    // Nodes whose TotalSteps reached maxSteps are removed after the scan, so the
                    // next level does not expand them; removing them inside the foreach would
                    // throw for a list changed during enumeration.
                    tempDiscardNodeList.Add(item);
                }
            }

            if (foundGoalNode != null)
            {
                break;
            }

            foreach (DepthTreeNode item in tempDiscardNodeList)
            {
                curLevelNodeList.Remove(item);
            }
        }

        BoardData resultBoardData = null;
        if (foundGoalNode != null)
        {
            // The result board is the goal state, not the start board, labelled with the goal
            // node's TotalSteps; callers in this class read only its mUseSteps.
            resultBoardData = new BoardData();
            resultBoardData.LoadFromSnapshot(foundGoalNode.mBoardSnapshot);
            resultBoardData.mUseSteps = (ushort)foundGoalNode.TotalSteps();

            // The path is rebuilt by walking parents from the goal and inserting at the front, so
            // index 0 is the start board and the list has one entry more than moves: 3 moves give
            // 4 entries.
            outSnapshotOfMoves.Clear();
            DepthTreeNode node = foundGoalNode;
            while (node != null)
            {
                outSnapshotOfMoves.Insert(0, node.mBoardSnapshot);
                node = node.mParent;
            }

            // The start board's hash is cached with its step count for later builds.
            BoardHashLibrary.Add(inBoardSnapshot.Hash, (short)resultBoardData.mUseSteps);
        }
        else if (count < maxSteps)
        {
            // Only a search that ran out of states before using its level budget proves no
            // solution: with maxSteps 3, an empty level on the first or second pass leaves count
            // at 1 or 2 and caches -1, while an empty third level or a spent budget caches
            // nothing.
            BoardHashLibrary.Add(inBoardSnapshot.Hash, -1);
        }

        return resultBoardData;
    }

    /// <summary>
    /// Expands one level: for each node, each block the filter allows is slid in each direction its
    /// type permits, one move at a time until it stops, and each position passed becomes a child
    /// one move deep. A goal returns at once with foundGoalNode set; otherwise foundGoalNode is
    /// null and the list holds the new, unseen nodes.
    /// </summary>
    private static List<DepthTreeNode> DeriveChildren(
         List<DepthTreeNode> curLevelNodeList,
         Dictionary<int, int> allLevelNodeHashDic,
         BlockMoveFilterDelegate blockMoveFilter,
         CheckGoalDelegate checkGoalFunction,
         out DepthTreeNode foundGoalNode)
    {
        List<DepthTreeNode> newCreatedNodeList = new List<DepthTreeNode>(curLevelNodeList.Count * 20);
        BoardData curBoardData = null;

        //遍历这一层的每个状态节点
        foreach (DepthTreeNode curNode in curLevelNodeList)
        {
            List<DepthTreeNode> curNewNodeList = new List<DepthTreeNode>(); //每遍历一个当前节点，就产生的新节点

            //把节点转化为棋盘
            if (curBoardData == null)
            {
                curBoardData = BoardData.CreateFromSnapshot(curNode.mBoardSnapshot);
            }
            else
            {
                curBoardData.LoadFromSnapshot(curNode.mBoardSnapshot);
            }

            // A second board performs the slides and is reloaded from the node's snapshot before
            // each block and direction, so every slide starts from the node's own position and the
            // board being enumerated is never moved.
            BoardData directionDispatchBoardData = new BoardData();
            foreach (KeyValuePair<byte, BlockData> itemKV in curBoardData.mBlockDic)
            {
                BlockData blockData = itemKV.Value;
                if (blockMoveFilter == null || blockMoveFilter(curBoardData, blockData))
                {
                    for (int directionIndex = 0; directionIndex < 4; directionIndex++)
                    {
                        // Directions 0 and 1 are left and right, 2 and 3 up and down, as the
                        // branches below show; a type that cannot move along an axis skips both
                        // its directions.
                        if ((BlockData.CanMoveHorizontally(blockData.mType) == false && (directionIndex == 0 || directionIndex == 1))
                        || (BlockData.CanMoveVertically(blockData.mType) == false && (directionIndex == 2 || directionIndex == 3)))
                        {
                            continue;
                        }

                        //棋盘的状态，木块的ID相当于行为，用左移动为例，循环左移动一个木块，直到移不动为止
                        directionDispatchBoardData.LoadFromSnapshot(curNode.mBoardSnapshot);
                        if (directionIndex == 0)
                        {
                            while (directionDispatchBoardData.TryBlockMoveLeft(blockData.BlockID))
                            {
                                Dictionary<byte, BlockMoveableData> curBlockMoveDataDic = directionDispatchBoardData.GetAllBlockMoveData();
                                BoardSnapshot newBoardSnapshot = directionDispatchBoardData.CreateSnapshot();
                                // The goal test runs on every position a slide passes, so a goal
                                // reached partway through a slide is found there; the return cuts
                                // the level short.
                                if (checkGoalFunction(newBoardSnapshot))
                                {
                                    foundGoalNode = curNode.AddChild(newBoardSnapshot, curBlockMoveDataDic);
                                    foundGoalNode.mMoveBlockID = blockData.BlockID;
                                    foundGoalNode.mMoveDir = EMoveDir.Left;
                                    newCreatedNodeList.Add(foundGoalNode);
                                    return newCreatedNodeList;
                                }
                                else if (blockData.IsRed
                                    || F_新列表的Block可移动性和范围是否比旧列表增加了(curNode.mBlockMoveableDataDic, curBlockMoveDataDic))
                                {
                                    // A new position becomes a node only if the moved block is red
                                    // or the move widens some block's left-right or up-down room
                                    // compared with the parent; non-red moves that widen nothing
                                    // are pruned.
                                    DepthTreeNode newNode = curNode.AddChild(newBoardSnapshot, curBlockMoveDataDic);
                                    newNode.mMoveBlockID = blockData.BlockID;
                                    newNode.mMoveDir = EMoveDir.Left;
                                    curNewNodeList.Add(newNode);
                                }
                                else if (allLevelNodeHashDic.ContainsKey(newBoardSnapshot.Hash) == false)
                                {
                                    // The pruned state is not expanded, but its hash is marked as
                                    // seen, so a node with the same hash found later in this
                                    // search is dropped by the dedup step below.
                                    allLevelNodeHashDic.Add(newBoardSnapshot.Hash, 0);
                                }
                            }
                        }
                        else if (directionIndex == 1)
                        {
                            while (directionDispatchBoardData.TryBlockMoveRight(blockData.BlockID))
                            {
                                Dictionary<byte, BlockMoveableData> curBlockMoveDataDic = directionDispatchBoardData.GetAllBlockMoveData();
                                BoardSnapshot newBoardSnapshot = directionDispatchBoardData.CreateSnapshot();
                                if (checkGoalFunction(newBoardSnapshot))
                                {
                                    foundGoalNode = curNode.AddChild(newBoardSnapshot, curBlockMoveDataDic);
                                    foundGoalNode.mMoveBlockID = blockData.BlockID;
                                    foundGoalNode.mMoveDir = EMoveDir.Right;
                                    newCreatedNodeList.Add(foundGoalNode);
                                    return newCreatedNodeList;
                                }
                                else if (blockData.IsRed || F_新列表的Block可移动性和范围是否比旧列表增加了(curNode.mBlockMoveableDataDic, curBlockMoveDataDic))
                                {
                                    DepthTreeNode newNode = curNode.AddChild(newBoardSnapshot, curBlockMoveDataDic);
                                    newNode.mMoveBlockID = blockData.BlockID;
                                    newNode.mMoveDir = EMoveDir.Right;
                                    curNewNodeList.Add(newNode);
                                }
                                else if (allLevelNodeHashDic.ContainsKey(newBoardSnapshot.Hash) == false)
                                {
                                    allLevelNodeHashDic.Add(newBoardSnapshot.Hash, 0);
                                }
                            }
                        }
                        else if (directionIndex == 2)
                        {
                            while (directionDispatchBoardData.TryBlockMoveUp(blockData.BlockID))
                            {
                                Dictionary<byte, BlockMoveableData> curBlockMoveDataDic = directionDispatchBoardData.GetAllBlockMoveData();
                                BoardSnapshot newBoardSnapshot = directionDispatchBoardData.CreateSnapshot();
                                if (checkGoalFunction(newBoardSnapshot))
                                {
                                    foundGoalNode = curNode.AddChild(newBoardSnapshot, curBlockMoveDataDic);
                                    foundGoalNode.mMoveBlockID = blockData.BlockID;
                                    foundGoalNode.mMoveDir = EMoveDir.Up;
                                    newCreatedNodeList.Add(foundGoalNode);
                                    return newCreatedNodeList;
                                }
                                else if (blockData.IsRed || F_新列表的Block可移动性和范围是否比旧列表增加了(curNode.mBlockMoveableDataDic, curBlockMoveDataDic))
                                {
                                    DepthTreeNode newNode = curNode.AddChild(newBoardSnapshot, curBlockMoveDataDic);
                                    newNode.mMoveBlockID = blockData.BlockID;
                                    newNode.mMoveDir = EMoveDir.Up;
                                    curNewNodeList.Add(newNode);
                                }
                                else if (allLevelNodeHashDic.ContainsKey(newBoardSnapshot.Hash) == false)
                                {
                                    allLevelNodeHashDic.Add(newBoardSnapshot.Hash, 0);
                                }
                            }
                        }
                        else if (directionIndex == 3)
                        {
                            while (directionDispatchBoardData.TryBlockMoveDown(blockData.BlockID))
                            {
                                Dictionary<byte, BlockMoveableData> curBlockMoveDataDic = directionDispatchBoardData.GetAllBlockMoveData();
                                BoardSnapshot newBoardSnapshot = directionDispatchBoardData.CreateSnapshot();
                                if (checkGoalFunction(newBoardSnapshot))
                                {
                                    foundGoalNode = curNode.AddChild(newBoardSnapshot, curBlockMoveDataDic);
                                    foundGoalNode.mMoveBlockID = blockData.BlockID;
                                    foundGoalNode.mMoveDir = EMoveDir.Down;
                                    newCreatedNodeList.Add(foundGoalNode);
                                    return newCreatedNodeList;
                                }
                                else if (blockData.IsRed || F_新列表的Block可移动性和范围是否比旧列表增加了(curNode.mBlockMoveableDataDic, curBlockMoveDataDic))
                                {
                                    DepthTreeNode newNode = curNode.AddChild(newBoardSnapshot, curBlockMoveDataDic);
                                    newNode.mMoveBlockID = blockData.BlockID;
                                    newNode.mMoveDir = EMoveDir.Down;
                                    curNewNodeList.Add(newNode);
                                }
                                else if (allLevelNodeHashDic.ContainsKey(newBoardSnapshot.Hash) == false)
                                {
                                    allLevelNodeHashDic.Add(newBoardSnapshot.Hash, 0);
                                }
                            }
                        }
                    }
                }
            }

            // Dedup runs once per node, after all its slides: a child whose hash is already seen,
            // from any level or an earlier child of this node, is detached with DeleteChild and
            // not returned.
            foreach (DepthTreeNode newNode in curNewNodeList)
            {
                if (allLevelNodeHashDic.ContainsKey(newNode.mBoardSnapshot.Hash) == false)
                {
                    newCreatedNodeList.Add(newNode);
                    allLevelNodeHashDic.Add(newNode.mBoardSnapshot.Hash, 0);
                }
                else
                {
                    newNode.mParent.DeleteChild(newNode);
                }
            }
        }

        // No goal was reached in this level.
        foundGoalNode = null;
        return newCreatedNodeList;
    }

    private static bool IsSnapshotReachTheGoal_RedLeftAndBlocked(BoardSnapshot snapshot)
    {
        // Alternative goal test: true when the red block covers column 0 of the exit row and at
        // most one cell from column 2 to the exit's column in that row is empty. Example: exit at
        // column 5, with one empty cell among columns 2 to 5, gives true.
        BoardData boardData = BoardData.CreateFromSnapshot(snapshot);
        CellData outCell = boardData.GetExitCell();
        byte exitRow = outCell.mRow;
        BlockData redBlock = boardData.GetRedBlock();

        if (redBlock == null)
        {
            Debug.LogError("IsSnapshotReachTheGoal: No red block on the board!");
            return false;
        }
        else
        {
            if (redBlock.HasCell(exitRow, 0))
            {
                int rightRowEmptyCellCount = 0;
                for (byte col = 2; col <= outCell.mCol; col++)
                {
                    CellData cellData = boardData.GetCell(exitRow, col);
                    if (cellData.mBlockID == CellData.EmptyCellID)
                    {
                        rightRowEmptyCellCount++;
                    }
                }

                if (rightRowEmptyCellCount <= 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// 红木块是否到达出口
    /// </summary>
    private static bool IsSnapshotReachTheGoal_RedFindExit(BoardSnapshot snapshot)
    {
        // Builds a full board from the snapshot for every test; the goal is met once the red block
        // covers the exit cell, and a board without a red block logs an error and counts as not
        // reached.
        BoardData boardData = BoardData.CreateFromSnapshot(snapshot);
        CellData exitCell = boardData.GetExitCell();
        byte exitRow = exitCell.mRow;
        BlockData redBlock = boardData.GetRedBlock();

        if (redBlock == null)
        {
            Debug.LogError("IsSnapshotReachTheGoal: No red block on the board!");
            return false;
        }
        else if (redBlock.HasCell(exitRow, exitCell.mCol))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private static bool MoveFilter_RedNotMove(BoardData boardData, BlockData block)
    {
        // Filter for CalculateBoardMoves that keeps the red block still and lets every other block
        // move.
        if (block.IsRed)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 生成打乱顺序的木块类型列表
    /// </summary>
    private static List<EBlockType> MakeBlockTypeRandomList(Random random, params EBlockType[] excludeTypes)
    {
        List<EBlockType> typeList = new List<EBlockType>();
        // Type values 1 to 7 are listed and 0 is left out.
        for (byte typeIndex = 0; typeIndex < 8; typeIndex++)
        {
            if (typeIndex != 0)
            {
                typeList.Add((EBlockType)typeIndex);
            }
        }

        // Seven random pair swaps; a draw of the same index twice changes nothing.
        for (int i = 0; i < typeList.Count; i++)
        {
            int indexA = random.Next(0, typeList.Count);
            int indexB = random.Next(0, typeList.Count);
            if (indexA != indexB)
            {
                EBlockType temp = typeList[indexA];
                typeList[indexA] = typeList[indexB];
                typeList[indexB] = temp;
            }
        }

        // Excluded types are removed after shuffling, so the rest keep their shuffled order; a
        // null array excludes nothing.
        if (excludeTypes != null)
        {
            foreach (EBlockType excludeType in excludeTypes)
            {
                if (typeList.Contains(excludeType))
                {
                    typeList.Remove(excludeType);
                }
            }
        }

        return typeList;
    }

    private static int GetTypeUseCellCount(EBlockType type)
    {
        // Cell counts used by the room checks in the two fill methods; any other type gives 0, so
        // those checks never skip it.
        switch (type)
        {
            case EBlockType.H_2:
            case EBlockType.V_2:
                return 2;
            case EBlockType.H_3:
            case EBlockType.V_3:
                return 3;
            case EBlockType.H_4:
            case EBlockType.V_4:
            case EBlockType.SQ_2:
                return 4;
            default:
                return 0;
        }
    }

    private static bool F_新列表的Block可移动性和范围是否比旧列表增加了(Dictionary<byte, BlockMoveableData> oldBlockMoveDataDic, Dictionary<byte, BlockMoveableData> newBlockMoveDataDic)
    {
        // True as soon as one block's combined left-plus-right or up-plus-down room exceeds its
        // old value: old left 1, right 0 against new left 2, right 0 gives 2 > 1. A key missing
        // from the old map logs an error and returns false. DeriveChildren uses this to keep only
        // widening moves of non-red blocks.
        foreach (KeyValuePair<byte, BlockMoveableData> newItem in newBlockMoveDataDic)
        {
            if (!oldBlockMoveDataDic.ContainsKey(newItem.Key))
            {
                Debug.LogError("Blocks in oldBlockMoveDataDic are not the same with those in oldBlockMoveDataDic");
                return false;
            }

            BlockMoveableData newData = newItem.Value;
            BlockMoveableData oldData = oldBlockMoveDataDic[newItem.Key];
            if (newData.mLeftSteps + newData.mRightSteps > oldData.mLeftSteps + oldData.mRightSteps
                || newData.mUpSteps + newData.mDownSteps > oldData.mUpSteps + oldData.mDownSteps)
            {
                return true;
            }
        }
        return false;
    }

    private static bool F_新列表的Block可移动性和范围是否比旧列表减小了(Dictionary<byte, BlockMoveableData> oldBlockMoveDataDic, Dictionary<byte, BlockMoveableData> newBlockMoveDataDic)
    {
        // True as soon as a block present in both maps has a smaller left-plus-right or
        // up-plus-down total; a block only in the new map, such as one just added, is skipped.
        // BuildABoard rolls back an addition when this is false.
        foreach (KeyValuePair<byte, BlockMoveableData> newItem in newBlockMoveDataDic)
        {
            if (oldBlockMoveDataDic.ContainsKey(newItem.Key))
            {
                BlockMoveableData newData = newItem.Value;
                BlockMoveableData oldData = oldBlockMoveDataDic[newItem.Key];
                if (newData.mLeftSteps + newData.mRightSteps < oldData.mLeftSteps + oldData.mRightSteps
                    || newData.mUpSteps + newData.mDownSteps < oldData.mUpSteps + oldData.mDownSteps)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private static bool F_新列表的Block可移动性和范围是否和已有的数据一样(List<Dictionary<byte, BlockMoveableData>> oldBlockMoveDataDicList, Dictionary<byte, BlockMoveableData> newBlockMoveDataDic)
    {
        // True only if the new map matches every map in the list: the same keys and the same four
        // step counts per block. An empty list gives false, and the first mismatch returns false
        // at once.
        if (oldBlockMoveDataDicList.Count == 0)
        {
            return false;
        }

        foreach (Dictionary<byte, BlockMoveableData> oldBlockMoveDataDic in oldBlockMoveDataDicList)
        {
            if (oldBlockMoveDataDic.Count != newBlockMoveDataDic.Count)
            {
                return false;
            }

            foreach (KeyValuePair<byte, BlockMoveableData> newItem in newBlockMoveDataDic)
            {
                if (!oldBlockMoveDataDic.ContainsKey(newItem.Key))
                {
                    return false;
                }

                BlockMoveableData newData = newItem.Value;
                BlockMoveableData oldData = oldBlockMoveDataDic[newItem.Key];
                if (newData.mLeftSteps != oldData.mLeftSteps
                    || newData.mRightSteps != oldData.mRightSteps
                    || newData.mUpSteps != oldData.mUpSteps
                    || newData.mDownSteps != oldData.mDownSteps)
                {
                    return false;
                }
            }

            foreach (KeyValuePair<byte, BlockMoveableData> oldItem in oldBlockMoveDataDic)
            {
                if (!newBlockMoveDataDic.ContainsKey(oldItem.Key))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 检查出口所在行及红木块右侧是否被木块完全堵死
    /// </summary>
    private static bool IsExitTotallyBlocked(BoardData board)
    {
        // Two tests, where true means blocked: a non-red horizontal block lying on the exit row,
        // then, for each column right of the red block, whether the vertical blocks in it leave no
        // way to clear the exit row.
        CellData exitCell = board.GetExitCell();
        BlockData redBlock = board.GetRedBlock();
        byte rowCount = board.Row;

        //出口所在行有横向木块，红木块无法通过
        foreach (KeyValuePair<byte, BlockData> itemKV in board.mBlockDic)
        {
            BlockData blockData = itemKV.Value;
            if (!blockData.IsRed)
            {
                if (blockData.mType == EBlockType.H_2 || blockData.mType == EBlockType.H_3 || blockData.mType == EBlockType.H_4)
                {
                    // A horizontal block whose top-left cell is on the exit row occupies cells of
                    // that row.
                    if (blockData.GetLeftTopCell().mRow == exitCell.mRow)
                    {
                        return true;
                    }
                }
            }
        }

        // For the two-cell red block, its left cell's column plus one is its right cell's column,
        // so the scan starts at the first column past the red block.
        int redRightCol = redBlock.GetLeftBottomCell().mCol + 1;
        List<BlockData> verticalBlockList = new List<BlockData>();
        for (byte col = (byte)(redRightCol + 1); col < board.Col; col++)
        {
            verticalBlockList.Clear();
            // Rows are scanned top to bottom and each block is added once, so the list holds the
            // column's vertical blocks in top-to-bottom order; horizontal blocks in the column are
            // ignored.
            for (byte row = 0; row < board.Row; row++)
            {
                CellData cellData = board.GetCell(row, col);
                if (cellData.mBlockID != CellData.EmptyCellID)
                {
                    BlockData blockData = board.mBlockDic[cellData.mBlockID];
                    if (blockData.mType == EBlockType.V_2 || blockData.mType == EBlockType.V_3 || blockData.mType == EBlockType.V_4)
                    {
                        if (!verticalBlockList.Contains(blockData))
                        {
                            verticalBlockList.Add(blockData);
                        }
                    }
                }
            }

            if (verticalBlockList.Count == 2)
            {
                // Blocked when the upper block is too long to fit above the exit row (length at
                // least exitRow + 1) or the lower one too long to fit below it. Example: 6 rows,
                // exit row 2: an upper block of 3 cells (3 >= 3) or a lower block of 4 cells (4 >=
                // 6 - 2) gives true.
                if (verticalBlockList[0].Cells.Count >= exitCell.mRow + 1
                    || verticalBlockList[1].Cells.Count >= rowCount - exitCell.mRow)
                {
                    return true;
                }
            }
            else if (verticalBlockList.Count == 3)
            {
                // Blocked when the top two together cannot fit above the exit row and the bottom
                // two together cannot fit below it, or when the top or bottom block alone cannot
                // fit on its side.
                if (verticalBlockList[0].Cells.Count + verticalBlockList[1].Cells.Count >= exitCell.mRow + 1
                    && verticalBlockList[1].Cells.Count + verticalBlockList[2].Cells.Count >= rowCount - exitCell.mRow)
                {
                    return true;
                }

                if (verticalBlockList[0].Cells.Count >= exitCell.mRow + 1
                    || verticalBlockList[2].Cells.Count >= rowCount - exitCell.mRow)
                {
                    return true;
                }
            }
            else if (verticalBlockList.Count > 3)
            {
                // Four or more vertical blocks in one column count as blocked.
                return true;
            }
        }

        return false;
    }
}
