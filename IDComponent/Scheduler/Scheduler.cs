using System;
using System.Globalization;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace IDComponent.Scheduler
{
    /// <summary>The scheduled jobs of the schedule file (schDataFile under IBCOMMON).</summary>
    public partial class Scheduler
    {
        private string m_localPath = string.Empty;

        public Scheduler(string localPath)
        {
            m_localPath = localPath ?? string.Empty;
        }

        /// <summary>
        /// The next job of the user: nextDateTime as "MM-dd-yyyy H:mm:ss", smallDate as
        /// yyyyMMddHHmm ("000000010000" for a job that starts at once, "000000000000" when the
        /// user has none), its backup set and this computer's name; bImmediate for a job that
        /// starts at once. All are left empty (smallDate "000000000000") with no job.
        /// </summary>
        public void GetImmediateSchedulerData(string userName, Util objUtil, string ibcommon, ref string nextDateTime, ref string smallDate, ref string backupsetName, ref string desktopName, ref bool bImmediate)
        {
            nextDateTime = string.Empty;
            smallDate = "000000000000";
            backupsetName = string.Empty;
            desktopName = Environment.MachineName;
            bImmediate = false;
            string data = string.Empty;
            objUtil.Read_File(m_localPath + ibcommon + @"\", ResourceDictionary.Resources.GetResource("schDataFile"), ref data);
            DateTime best = DateTime.MaxValue;
            foreach (string line in data.Split('\n'))
            {
                GlobalType.Scheduledval schedule = new GlobalType.Scheduledval();
                objUtil.LoadToSchedulerStruct(line, ref schedule);
                if (string.IsNullOrEmpty(schedule.BackupsetName) || !string.Equals(schedule.username, userName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (schedule.Immediate == "1")
                {
                    nextDateTime = DateTime.Now.ToString("MM-dd-yyyy H:mm:ss", CultureInfo.InvariantCulture);
                    smallDate = "000000010000";
                    backupsetName = schedule.BackupsetName;
                    bImmediate = true;
                    return;
                }
                DateTime next = NextRun(schedule);
                if (next < best)
                {
                    best = next;
                    backupsetName = schedule.BackupsetName;
                }
            }
            if (best != DateTime.MaxValue)
            {
                nextDateTime = best.ToString("MM-dd-yyyy H:mm:ss", CultureInfo.InvariantCulture);
                smallDate = best.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture);
            }
        }

        // The first day from today (at the job's time, later than now) whose short English name
        // is in ScheduledForDay; MaxValue when the job has no valid day or time.
        private static DateTime NextRun(GlobalType.Scheduledval schedule)
        {
            DateTime time;
            if (string.IsNullOrEmpty(schedule.ScheduledForDay) || !DateTime.TryParseExact(schedule.ScheduledTime ?? string.Empty, "H:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                return DateTime.MaxValue;
            }
            for (int i = 0; i <= 7; i++)
            {
                DateTime candidate = DateTime.Today.AddDays(i).Add(time.TimeOfDay);
                string day = candidate.ToString("ddd", CultureInfo.InvariantCulture);
                if (candidate > DateTime.Now && schedule.ScheduledForDay.IndexOf(day, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return candidate;
                }
            }
            return DateTime.MaxValue;
        }
    }
}
