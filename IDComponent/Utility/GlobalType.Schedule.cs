namespace IDComponent.Utility
{
    /// <summary>
    /// Structures shared by the service, the tray and the GUI. Partial: other parts add their own
    /// nested types beside these.
    /// </summary>
    public partial class GlobalType
    {
        /// <summary>
        /// One scheduled job, one line of the schedule file (resource schDataFile). Times are
        /// "MM-dd-yyyy H:mm:ss"; ScheduledForDay lists the day numbers 1 (Sunday) to 7 (Saturday),
        /// e.g. "1234567" for every day.
        /// </summary>
        public struct Scheduledval
        {
            public string recordno;
            public string username;
            public string ProfileUser;
            public string BackupsetName;
            public string Nexttransfer;
            public string Actualtransfer;
            public string ScheduledForDay;
            public string CuttOffTime;
            public string Mailto;
            public string mailnoti;
            public string Mirroring;
            public string destination;
            public string EncOption;
            public string Drive;
        }
    }
}
