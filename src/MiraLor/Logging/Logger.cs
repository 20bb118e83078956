using QuareFen.Logging;

namespace MiraLor.Logging
{
    /// <summary>
    /// Logger handed to components that take a logger instance; writes through Log.
    /// </summary>
    public class Logger
    {
        public void Write(string tag, string message)
        {
            Log.WriteRelease(tag, message);
        }
    }
}
