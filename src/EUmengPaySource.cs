/// <summary>
/// Umeng's pay source numbers, passed to the plugin as an int by UmengMgr.Pay. Nothing in this
/// build pays, so no source is named yet.
/// </summary>
public enum EUmengPaySource
{
}
