using System;
using System.Globalization;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace IDComponent.Scheduler
{
    /// <summary>What the tray and the GUI show of the next scheduled job.</summary>
    public class Scheduler
    {
        /// <summary>Small date of a job that is already due (it starts at once).</summary>
        public const string SMALLDATE_IMMEDIATE = "000000010000";
        /// <summary>Small date when there is no scheduled job.</summary>
        public const string SMALLDATE_NONE = "000000000000";

        private string m_localPath = string.Empty;

        public Scheduler(string localPath)
        {
            m_localPath = localPath ?? string.Empty;
        }

        /// <summary>
        /// The user's next scheduled job: its time ("MM-dd-yyyy H:mm:ss", empty when there is
        /// none), its small date ("yyyyMMddHHmm", SMALLDATE_IMMEDIATE when already due,
        /// SMALLDATE_NONE when there is none), its backup set, the profile it runs for, and
        /// whether it starts at once.
        /// </summary>
        public void GetImmediateSchedulerData(string userName, Util objUtil, string ibcommon, ref string schDateTime, ref string smallDate, ref string backupsetName, ref string profileUser, ref bool startNow)
        {
            GlobalType.Scheduledval sv = new GlobalType.Scheduledval();
            GetNextJobData(userName, objUtil, ibcommon, ref sv, ref schDateTime, ref smallDate, ref startNow);
            backupsetName = sv.BackupsetName ?? string.Empty;
            profileUser = sv.ProfileUser ?? string.Empty;
        }

        /// <summary>
        /// As above, giving the days of the job (its ScheduledForDay) in place of the profile, and
        /// whether it is hourly. The schedule file holds days and a time of day only, so no job is
        /// hourly.
        /// </summary>
        public void GetImmediateSchedulerData(string userName, Util objUtil, string ibcommon, ref string schDateTime, ref string smallDate, ref string backupsetName, ref string schFormat, ref bool isImmediate, ref bool isHourly)
        {
            GlobalType.Scheduledval sv = new GlobalType.Scheduledval();
            GetNextJobData(userName, objUtil, ibcommon, ref sv, ref schDateTime, ref smallDate, ref isImmediate);
            backupsetName = sv.BackupsetName ?? string.Empty;
            schFormat = sv.ScheduledForDay ?? string.Empty;
            isHourly = false;
        }

        private void GetNextJobData(string userName, Util objUtil, string ibcommon, ref GlobalType.Scheduledval sv, ref string schDateTime, ref string smallDate, ref bool startNow)
        {
            DateTime next;
            schDateTime = string.Empty;
            smallDate = SMALLDATE_NONE;
            startNow = false;
            if (!FindNextJob(objUtil, m_localPath, ibcommon, userName, ref sv, out next))
                return;

            schDateTime = next.ToString(SchUtil.SCHDATEFORMAT, CultureInfo.InvariantCulture);
            startNow = next <= DateTime.Now;
            smallDate = startNow ? SMALLDATE_IMMEDIATE : next.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The job of the user (of any user when userName is null) that runs next, and its time.
        /// Jobs without days or with an unreadable time never run; none runs while the
        /// DisableAllSchdulers setting is "1".
        /// </summary>
        internal static bool FindNextJob(Util objUtil, string localPath, string ibcommon, string userName, ref GlobalType.Scheduledval job, out DateTime next)
        {
            next = DateTime.MaxValue;
            bool found = false;
            try
            {
                if (IsAllDisabled(objUtil, localPath, ibcommon))
                    return false;

                foreach (string line in Util.GetSchJobLines(Util.ReadSchLines(Util.GetSchFilePath(localPath, ibcommon))))
                {
                    GlobalType.Scheduledval sv = new GlobalType.Scheduledval();
                    Util.LoadSchedulerStructure(line, ref sv);
                    DateTime when;
                    if (userName != null && !string.Equals(sv.username, userName, StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (string.IsNullOrEmpty(sv.ScheduledForDay) || !SchUtil.TryParseSchDate(sv.Nexttransfer, out when))
                        continue;
                    if (when < next)
                    {
                        next = when;
                        job = sv;
                        found = true;
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Scheduler.FindNextJob: " + ex.Message);
            }
            return found;
        }

        /// <summary>True when the user turned off all scheduled jobs (tray: disable all).</summary>
        internal static bool IsAllDisabled(Util objUtil, string localPath, string ibcommon)
        {
            string disabled = string.Empty;
            objUtil.ReadUserProfile(localPath + ibcommon + @"\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "DisableAllSchdulers", ref disabled);
            return disabled.Trim() == "1";
        }
    }
}
