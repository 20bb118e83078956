using Microsoft.Win32;
using System.Globalization;

namespace QuareFen.Core
{
    /// <summary>
    /// Values an installer or administrator leaves under Software\QuareFen: the current user's key
    /// first, the machine's key when the user has none.
    /// </summary>
    public class QuarefenRegistries
    {
        private const string KeyPath = @"Software\QuareFen";

        public bool TryReadReferrer(out string referrer)
        {
            referrer = ReadValue("Referrer") as string;
            return referrer != null;
        }

        /// <summary>
        /// Accepts a DWORD (non-zero is true) or a string holding a number or "true"/"false".
        /// </summary>
        public bool TryReadNoUpdates(out bool noUpdates)
        {
            noUpdates = false;
            object value = ReadValue("NoUpdates");
            if (value == null)
            {
                return false;
            }

            string text = System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (bool.TryParse(text, out noUpdates))
            {
                return true;
            }

            int number;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                noUpdates = number != 0;
                return true;
            }
            return false;
        }

        internal static object ReadValue(string name)
        {
            foreach (RegistryKey root in new[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                using (RegistryKey key = root.OpenSubKey(KeyPath))
                {
                    object value = key?.GetValue(name);
                    if (value != null)
                    {
                        return value;
                    }
                }
            }
            return null;
        }
    }
}
