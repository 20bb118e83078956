// Stand-in for the account and licensing platform: carries the mode before and after a ChangeMode call.
using MiraLor.AppMode;
using System;

namespace MiraLor.License
{
    public class ApplicationModeChangedEventArgs : EventArgs
    {
        public ApplicationModeChangedEventArgs(ApplicationMode oldMode, ApplicationMode newMode)
        {
            OldMode = oldMode;
            NewMode = newMode;
        }

        public ApplicationMode OldMode { get; }

        public ApplicationMode NewMode { get; }
    }
}
