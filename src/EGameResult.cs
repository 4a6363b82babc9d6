/// <summary>
/// The two ways a game can end; as ints, Win is 0 and Lose is 1.
/// </summary>
public enum EGameResult
{
    Win,
    Lose,
}
