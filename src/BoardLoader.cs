/*
 * Four static loaders turn a level's binary data into a BoardData and, in two of them, into a
 * Board scene object of the type recorded for that level in StaticDataMgr. Two read the path
 * Assets/Resources/Levels/<id>.bytes through IOHelper's file reader, and two read the resource
 * named by the ID in the Levels folder. Each loader returns null when the reader is null or when
 * mLevelDataMap lacks the ID, even the loaders that only need the data. The Board variants call
 * Board.CreateBoard first, so the board's scale is set before LoadBoardData lays out the borders
 * and blocks.
 */
using UnityEngine;
using System.IO;
using DataOfBoard;

public class BoardLoader{

	static public Board LoadBoardFromFile(ushort levelID)
    {
        Board board = null;
        using BinaryReader reader = IOHelper.CreateFileStreamReader("Assets/Resources/Levels/" +  levelID.ToString() + ".bytes");
        if(reader != null)
        {
            // The static level entry is required for the board type; when missing the method
            // returns null, and the reader is closed on the way out.
            if (!StaticData.StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(levelID))
            {
                Debug.LogError("No LevelData in StaticDataMgr with id:" + levelID);
                return null;
            }

            // The board type comes from static level data, not from the level file.
            var levelData = StaticData.StaticDataMgr.mInstance.mLevelDataMap[levelID];

            board = Board.CreateBoard(levelData.mBoardType);

            if(board == null)
            {
                Debug.LogError("CreateBoard game object failed :" + levelID);
                return null;
            }

            BoardData boardData = new BoardData();

            // The reader fills a fresh BoardData before it is handed to the board.
            boardData.ReadFromStream(reader);

            board.LoadBoardData(boardData);

            reader.Close();
        }

        return board;
    }

    static public BoardData LoadBoardDataFromFile(ushort levelID)
    {
        // With the using declaration the reader is disposed however the method exits.
        BoardData data = null;
        using BinaryReader reader = IOHelper.CreateFileStreamReader("Assets/Resources/Levels/" + levelID.ToString() + ".bytes");
        if (reader != null)
        {
            if (!StaticData.StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(levelID))
            {
                Debug.LogError("No LevelData in StaticDataMgr with id:" + levelID);
                return null;
            }

            var levelData = StaticData.StaticDataMgr.mInstance.mLevelDataMap[levelID];

            data = new BoardData();

            data.ReadFromStream(reader);

            reader.Close();
        }

        return data;
    }

    static public Board LoadBoardFromResources( ushort levelID,bool showWithAnimation = false)
    {
        Board board = null;
        // Reads the level from the Levels resources folder instead of a path on disk.
        BinaryReader reader = IOHelper.CreateFileStreamReaderFromResources(levelID.ToString(),"Levels");
        if (reader != null)
        {
            if (!StaticData.StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(levelID))
            {
                Debug.LogError("No LevelData in StaticDataMgr with id:" + levelID);
                return null;
            }

            var levelData = StaticData.StaticDataMgr.mInstance.mLevelDataMap[levelID];

            board = Board.CreateBoard(levelData.mBoardType);

            if (board == null)
            {
                Debug.LogError("CreateBoard game object failed :" + levelID);
                return null;
            }

            BoardData boardData = new BoardData();
            boardData.ReadFromStream(reader);

            // The animation flag is forwarded, so blocks appear with the staggered delay when it
            // is true.
            board.LoadBoardData(boardData,showWithAnimation);

            reader.Close();
        }

        return board;
    }

    static public BoardData LoadBoardDataFromResources(ushort levelID)
    {
        BoardData data = null;
        BinaryReader reader = IOHelper.CreateFileStreamReaderFromResources(levelID.ToString(), "Levels");

        if (reader != null)
        {
            // The data-only load still needs the static entry and returns null without it.
            if (!StaticData.StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(levelID))
            {
                Debug.LogError("No LevelData in StaticDataMgr with id:" + levelID);
                return null;
            }

            data = new BoardData();
            data.ReadFromStream(reader);

            reader.Close();
        }

        return data;
    }
}
