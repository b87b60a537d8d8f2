namespace IDComponent.Utility
{
    public partial class GlobalType
    {
        /// <summary>One job of the schedule file, as Util.LoadToSchedulerStruct reads it.</summary>
        public struct Scheduledval
        {
            public string BackupsetName;
            public string username;
            /// <summary>Days the job runs, e.g. "Mon,Wed,Fri".</summary>
            public string ScheduledForDay;
            /// <summary>Time of day, "H:mm".</summary>
            public string ScheduledTime;
            /// <summary>"1" when the job is to start at once.</summary>
            public string Immediate;
        }
    }
}
