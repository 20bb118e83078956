// Stand-in for analytics: reports an update found through MSGA4Analytics, which only logs it.
using System;
using System.Collections.Generic;

namespace MiraLor.Utils.Analytics
{
    public interface IGA4Analytics
    {
        void TrackUpdateFound(bool isAutoUpdate, bool isSilentUpdateSupported, string version, string fallbackReason);
    }

    public class GA4Analytics : IGA4Analytics
    {
        private enum UpdateFoundParameter
        {
            IsAutoUpdate,
            IsSilentUpdateSupported,
            FallbackReason
        }

        public void TrackUpdateFound(bool isAutoUpdate, bool isSilentUpdateSupported, string version, string fallbackReason)
        {
            MSGA4Analytics.TrackEvent(SystemEvents.UpdateFound, new Dictionary<Enum, object>()
            {
                { UpdateFoundParameter.IsAutoUpdate, isAutoUpdate },
                { UpdateFoundParameter.IsSilentUpdateSupported, isSilentUpdateSupported },
                { EventParameter.NewAppVersion, version },
                { UpdateFoundParameter.FallbackReason, fallbackReason }
            });
        }
    }
}
