/*
 * Holds the tag manager's last check time as a settable DateTime.
 */
using System;

namespace OfficeSuite.TagManager.MsTagManager.Fetch
{
    public interface ITagManagerSettings
    {
        DateTime TagManagerLastCheckTime { get; set; }
    }
}
