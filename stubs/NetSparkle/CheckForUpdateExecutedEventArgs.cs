// Stand-in for the NetSparkle library's CheckForUpdateExecutedEventArgs: the library is not served here; it only carries the check time.
using System;

namespace NetSparkle
{
    public class CheckForUpdateExecutedEventArgs : EventArgs
    {
        public CheckForUpdateExecutedEventArgs(DateTime dateTimeUtc)
        {
            DateTimeUtc = dateTimeUtc;
        }

        public DateTime DateTimeUtc { get; }
    }
}
