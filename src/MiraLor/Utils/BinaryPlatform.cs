using System;

namespace MiraLor.Utils
{
    public class BinaryPlatform
    {
        /// <summary>
        /// The platform the running process was built for, "x64" or "x86".
        /// </summary>
        public string GetPlatform()
        {
            return Environment.Is64BitProcess ? "x64" : "x86";
        }
    }
}
