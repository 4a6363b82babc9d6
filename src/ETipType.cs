/// <summary>
/// One tip panel per type in GameTipMgr.
/// </summary>
public enum ETipType
{
    TextOnly,
    TextIcon,
    Progress,
}
