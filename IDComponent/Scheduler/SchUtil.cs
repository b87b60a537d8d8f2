using System;
using System.Globalization;
using IDComponent.Utility;

namespace IDComponent.Scheduler
{
    /// <summary>Dates and record numbers of scheduled jobs.</summary>
    public class SchUtil
    {
        /// <summary>The text form of every time in the schedule file.</summary>
        public const string SCHDATEFORMAT = "MM-dd-yyyy H:mm:ss";

        /// <summary>The hour of the day that a new default schedule runs at.</summary>
        private const int RECOMMENDED_HOUR = 20;

        private string m_path = string.Empty;

        public SchUtil(string path)
        {
            m_path = path ?? string.Empty;
        }

        /// <summary>The recommended time of day for a new schedule: today at 8 PM.</summary>
        public DateTime RecommendedTimeDefault()
        {
            return DateTime.Today.AddHours(RECOMMENDED_HOUR);
        }

        /// <summary>
        /// The first time after from that falls on one of the days of mode ("1,2,3,4,5,6,7" or
        /// "1234567", 1 being Sunday) at the time of day of schTime, as "MM-dd-yyyy H:mm:ss";
        /// empty when mode names no day.
        /// </summary>
        public string pSch_Build_Date(string mode, DateTime from, DateTime schTime)
        {
            mode = mode ?? string.Empty;
            for (int day = 0; day <= 7; day++)
            {
                DateTime candidate = from.Date.AddDays(day).Add(schTime.TimeOfDay);
                if (candidate > from && mode.IndexOf((char)('1' + (int)candidate.DayOfWeek)) >= 0)
                    return candidate.ToString(SCHDATEFORMAT, CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }

        /// <summary>One more than the highest record number in the schedule file under path + ibcommon.</summary>
        public int GetNewSchRecordNo(string ibcommon)
        {
            int max = 0;
            foreach (string line in Util.GetSchJobLines(Util.ReadSchLines(Util.GetSchFilePath(m_path, ibcommon))))
            {
                GlobalType.Scheduledval sv = new GlobalType.Scheduledval();
                Util.LoadSchedulerStructure(line, ref sv);
                int no;
                if (int.TryParse(sv.recordno, out no) && no > max)
                    max = no;
            }
            return max + 1;
        }

        /// <summary>Parses a schedule file time; false when it is not in that form.</summary>
        internal static bool TryParseSchDate(string value, out DateTime date)
        {
            return DateTime.TryParseExact((value ?? string.Empty).Trim(), SCHDATEFORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }
    }
}
