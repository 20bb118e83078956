using System;

namespace OfficeSuite.TagManager.MsTagManager.Fetch
{
    /// <summary>
    /// Where the tag-manager downloader keeps the UTC time of its last container check.
    /// </summary>
    public interface ITagManagerSettingsStorage
    {
        DateTime GetLastCheckTime();

        void SetLastCheckTime();
    }
}
