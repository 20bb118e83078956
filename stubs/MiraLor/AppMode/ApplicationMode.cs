// Stand-in for the account and licensing platform: unpaid (not premium, no one-off edition) until a test's own ChangeMode call.
using MiraLor.License;
using QuareFen.Logging;
using System;

namespace MiraLor.AppMode
{
    public class ApplicationMode
    {
        public ApplicationMode()
        { }

        private ApplicationMode(string oneOffEdition, bool isPremium)
        {
            OneOffEdition = oneOffEdition;
            IsPremium = isPremium;
        }

        public string OneOffEdition { get; private set; }

        public bool IsPremium { get; private set; }

        public bool IsOneOff => OneOffEdition != null;

        public event EventHandler<ApplicationModeChangedEventArgs> ModeChanged;

        /// <summary>
        /// Only tests call this; the event carries snapshots, so later changes do not alter them.
        /// </summary>
        public void ChangeMode(string oneOffEdition, bool isPremium)
        {
            var oldMode = new ApplicationMode(OneOffEdition, IsPremium);
            OneOffEdition = oneOffEdition;
            IsPremium = isPremium;
            Log.WriteRelease("ApplicationMode", "Mode changed: one-off edition '{0}', premium {1}", oneOffEdition, isPremium);
            ModeChanged?.Invoke(this, new ApplicationModeChangedEventArgs(oldMode, new ApplicationMode(oneOffEdition, isPremium)));
        }
    }
}
