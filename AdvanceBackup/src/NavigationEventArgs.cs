using System;
using IDComponent.Utility;

namespace AdvanceBackup
{
    /// <summary>Raised when the control moves between home and a page; the host shows HeaderText as its title.</summary>
    public delegate void ScreenNavigationHandler(NavigationEventArgs e);

    /// <summary>Raised when a page asks the host to open its scheduler.</summary>
    public delegate void LaunchScheduleHandler(ScheduleEventArgs e);

    /// <summary>Raised when a page asks the host to reload its scheduler.</summary>
    public delegate void RefreshScheduleHandler();

    public class NavigationEventArgs : EventArgs
    {
        /// <summary>True when a page was opened from the home screen, false when going back home.</summary>
        public bool FromHomeScreen { get; set; }

        public string HeaderText { get; set; }
    }

    public class ScheduleEventArgs : EventArgs
    {
        public ScheduleEventArgs(BackupSetType backupSetType)
        {
            BackupSetType = backupSetType;
        }

        /// <summary>The kind of backup set the scheduler is asked for.</summary>
        public BackupSetType BackupSetType { get; private set; }
    }

    /// <summary>Whether the host should show its version information.</summary>
    public class VersionInfoArgs : EventArgs
    {
        public VersionInfoArgs(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; private set; }
    }
}
