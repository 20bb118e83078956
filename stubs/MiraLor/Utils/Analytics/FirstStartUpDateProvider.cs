// Stand-in for analytics: counts whole days since the first start-up time it is given.
using System;
using System.Globalization;

namespace MiraLor.Utils.Analytics
{
    public interface IFirstStartUpDateProvider
    {
        string GetDaysSinceFirstStartUp();
    }

    public class FirstStartUpDateProvider : IFirstStartUpDateProvider
    {
        private readonly DateTime firstStartUpUtc;

        public FirstStartUpDateProvider(DateTime firstStartUpUtc)
        {
            this.firstStartUpUtc = firstStartUpUtc;
        }

        public string GetDaysSinceFirstStartUp()
        {
            return ((int)(DateTime.UtcNow - firstStartUpUtc).TotalDays).ToString(CultureInfo.InvariantCulture);
        }
    }
}
