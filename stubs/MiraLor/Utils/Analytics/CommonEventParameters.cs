// Stand-in for analytics: the parameters added to every event, empty unless a caller adds some.
using System.Collections.Generic;

namespace MiraLor.Utils.Analytics
{
    public interface ICommonEventParameters
    {
        IDictionary<string, string> Parameters { get; }
    }

    public class CommonEventParameters : ICommonEventParameters
    {
        public IDictionary<string, string> Parameters { get; } = new Dictionary<string, string>();
    }
}
