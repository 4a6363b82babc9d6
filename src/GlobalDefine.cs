/// <summary>
/// Enums shared by the board data, the map editor and the game screens. A static class, so files
/// can use it both as GlobalDefine.EBlockType and through "using static GlobalDefine;".
/// </summary>
public static class GlobalDefine
{
    /// <summary>
    /// Block shapes; the value is stored in level files, so the order must not change.
    /// </summary>
    public enum EBlockType
    {
        None = 0,
        H_2,
        H_3,
        H_4,
        V_2,
        V_3,
        V_4,
        SQ_2,
    }

    /// <summary>
    /// Written to level files as a byte.
    /// </summary>
    public enum EMoveDir
    {
        None = 0,
        Up,
        Down,
        Left,
        Right,
    }

    /// <summary>
    /// The names are the board prefab names in Resources/Prefabs/Boards.
    /// </summary>
    public enum EBoardType
    {
        Board_5,
        Board_6,
        Board_7,
        Board_8,
    }

    /// <summary>
    /// Where tip items came from; sent to analytics as an int.
    /// </summary>
    public enum EItemSource
    {
        Default,
        WatchAd,
        DailyAward,
        GameResult,
    }

    public enum EIAPFunction
    {
        BuyItem,
        RemoveAd,
    }

    /// <summary>
    /// Used as the index into VersionInfo.mChannelInfos, so it follows that array's order.
    /// </summary>
    public enum EChannel
    {
        AppStore,
        GooglePlay,
    }
}
