/// <summary>
/// What one store channel of the app is built with (see VersionInfo.mChannelInfos). Only the
/// store page url is read, by the rate dialog.
/// </summary>
public class ChannelInfo
{
    public string mShareUrl;

    public ChannelInfo(string channelName, string appName, string version, int versionCode, string bundleID, string umengChannel, string[] iapProductIDs, string shareUrl)
    {
        mShareUrl = shareUrl;
    }
}
