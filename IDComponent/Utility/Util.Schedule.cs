using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using IDComponent.AppResource;

namespace IDComponent.Utility
{
    /// <summary>
    /// The schedule file (resource schDataFile, in IBCOMMON): a first line status="N" (0 idle,
    /// 1 a scheduled job runs, 2 a job is ending) and then one line per scheduled job:
    /// &lt;item recordno="1" uname="user" ProfileUser="profile" bksetname="set" nxttrftime="..."
    /// acttrftime="..." freq="1234567" cutoff="" email="" mailnoti="0" mirror="1" dest="/" enc="0"
    /// drive=""/&gt;. A " in a value is written as &amp;quot;.
    /// </summary>
    public partial class Util
    {
        private static readonly object schFileLock = new object();

        /// <summary>Held while the schedule file is read and rewritten in this process.</summary>
        internal static object SchFileLock
        {
            get { return schFileLock; }
        }

        #region Schedule file
        /// <summary>Full name of the schedule file under localPath.</summary>
        internal static string GetSchFilePath(string localPath, string ibcommon)
        {
            return localPath + ibcommon + @"\" + ResourceDictionary.Resources.GetResource("schDataFile");
        }

        /// <summary>The lines of the schedule file, without empty lines; empty when it is missing.</summary>
        internal static List<string> ReadSchLines(string schFile)
        {
            lock (schFileLock)
            {
                List<string> lines = new List<string>();
                if (File.Exists(schFile))
                {
                    foreach (string line in File.ReadAllText(schFile, Encoding.Default).Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (line.Trim().Length > 0)
                            lines.Add(line.Trim());
                    }
                }
                return lines;
            }
        }

        /// <summary>
        /// Rewrites the schedule file: the status line first (kept from the file when status is
        /// null), then the job lines. No line break follows the last line, so a file with no jobs
        /// is the 10 characters status="0", which the tray counts as no schedule.
        /// </summary>
        internal static void WriteSchLines(string schFile, string status, List<string> jobLines)
        {
            lock (schFileLock)
            {
                if (status == null)
                {
                    status = GetAttributeValue("status=\"", string.Join(Environment.NewLine, ReadSchLines(schFile).ToArray()));
                    if (status.Length == 0)
                        status = "0";
                }
                List<string> lines = new List<string>();
                lines.Add("status=\"" + status + "\"");
                lines.AddRange(jobLines);
                CreateDirStructure(Path.GetDirectoryName(schFile));
                File.WriteAllText(schFile, string.Join("\r\n", lines.ToArray()), Encoding.Default);
            }
        }

        /// <summary>The job lines of the file, that is every line but the status line.</summary>
        internal static List<string> GetSchJobLines(List<string> lines)
        {
            return lines.FindAll(x => x.StartsWith("<item"));
        }

        /// <summary>The schedule file line of a job.</summary>
        internal static string BuildSchedulerLine(GlobalType.Scheduledval sv)
        {
            StringBuilder line = new StringBuilder("<item");
            AppendSchAttribute(line, "recordno", sv.recordno);
            AppendSchAttribute(line, "uname", sv.username);
            AppendSchAttribute(line, "ProfileUser", sv.ProfileUser);
            AppendSchAttribute(line, "bksetname", sv.BackupsetName);
            AppendSchAttribute(line, "nxttrftime", sv.Nexttransfer);
            AppendSchAttribute(line, "acttrftime", sv.Actualtransfer);
            AppendSchAttribute(line, "freq", sv.ScheduledForDay);
            AppendSchAttribute(line, "cutoff", sv.CuttOffTime);
            AppendSchAttribute(line, "email", sv.Mailto);
            AppendSchAttribute(line, "mailnoti", sv.mailnoti);
            AppendSchAttribute(line, "mirror", sv.Mirroring);
            AppendSchAttribute(line, "dest", sv.destination);
            AppendSchAttribute(line, "enc", sv.EncOption);
            AppendSchAttribute(line, "drive", sv.Drive);
            return line.Append("/>").ToString();
        }

        private static void AppendSchAttribute(StringBuilder line, string name, string value)
        {
            line.Append(' ').Append(name).Append("=\"").Append((value ?? string.Empty).Replace("\"", "&quot;")).Append('"');
        }

        private static string GetSchAttribute(string name, string line)
        {
            return GetAttributeValue(" " + name + "=\"", line).Replace("&quot;", "\"");
        }
        #endregion

        #region Scheduler structure
        /// <summary>Fills sv from one line of the schedule file.</summary>
        public static void LoadSchedulerStructure(string line, ref GlobalType.Scheduledval sv)
        {
            sv.recordno = GetSchAttribute("recordno", line);
            sv.username = GetSchAttribute("uname", line);
            sv.ProfileUser = GetSchAttribute("ProfileUser", line);
            sv.BackupsetName = GetSchAttribute("bksetname", line);
            sv.Nexttransfer = GetSchAttribute("nxttrftime", line);
            sv.Actualtransfer = GetSchAttribute("acttrftime", line);
            sv.ScheduledForDay = GetSchAttribute("freq", line);
            sv.CuttOffTime = GetSchAttribute("cutoff", line);
            sv.Mailto = GetSchAttribute("email", line);
            sv.mailnoti = GetSchAttribute("mailnoti", line);
            sv.Mirroring = GetSchAttribute("mirror", line);
            sv.destination = GetSchAttribute("dest", line);
            sv.EncOption = GetSchAttribute("enc", line);
            sv.Drive = GetSchAttribute("drive", line);
        }

        public void LoadToSchedulerStruct(string line, ref GlobalType.Scheduledval sv)
        {
            try
            {
                LoadSchedulerStructure(line, ref sv);
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.LoadToSchedulerStruct: " + ex.Message);
            }
        }

        /// <summary>The job of a schedule line as the web console's JSON keys.</summary>
        public static void LoadJsonSchedulerStructure(string line, ref IDictionary<string, string> output)
        {
            GlobalType.Scheduledval sv = new GlobalType.Scheduledval();
            LoadSchedulerStructure(line, ref sv);
            foreach (KeyValuePair<string, string> item in GetRemoteManageValues(sv))
                output[item.Key] = item.Value;
        }

        /// <summary>The job as the web console's &lt;item .../&gt; line (the same keys as the JSON form).</summary>
        public static void BuildRemoteManageXMLOutput(GlobalType.Scheduledval sv, ref string output)
        {
            StringBuilder line = new StringBuilder("<item");
            foreach (KeyValuePair<string, string> item in GetRemoteManageValues(sv))
                AppendSchAttribute(line, item.Key, item.Value);
            output = line.Append("/>").ToString();
        }

        private static List<KeyValuePair<string, string>> GetRemoteManageValues(GlobalType.Scheduledval sv)
        {
            List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
            values.Add(new KeyValuePair<string, string>("recordno", sv.recordno ?? string.Empty));
            values.Add(new KeyValuePair<string, string>("bksetname", sv.BackupsetName ?? string.Empty));
            values.Add(new KeyValuePair<string, string>("profileuser", sv.ProfileUser ?? string.Empty));
            values.Add(new KeyValuePair<string, string>("nxttrftime", sv.Nexttransfer ?? string.Empty));
            values.Add(new KeyValuePair<string, string>("freq", sv.ScheduledForDay ?? string.Empty));
            values.Add(new KeyValuePair<string, string>("cutoff", sv.CuttOffTime ?? string.Empty));
            values.Add(new KeyValuePair<string, string>("email", sv.Mailto ?? string.Empty));
            values.Add(new KeyValuePair<string, string>("mailnoti", sv.mailnoti ?? string.Empty));
            return values;
        }
        #endregion

        #region Status and next job
        /// <summary>
        /// Sets the status line of the schedule file (0 idle, 1 running, 2 ending). When schData
        /// is given, its lines replace the jobs of the file. A missing file is left missing.
        /// </summary>
        public void ChangeSchFileData(string status, string schData)
        {
            try
            {
                string schFile = GetSchFilePath(m_localPath, ResourceDictionary.Resources.GetResource("IBCOMMON"));
                lock (schFileLock)
                {
                    if (!File.Exists(schFile))
                        return;
                    List<string> jobs = string.IsNullOrEmpty(schData) ? GetSchJobLines(ReadSchLines(schFile)) : GetSchJobLines(new List<string>(schData.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)));
                    WriteSchLines(schFile, status, jobs);
                }
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.ChangeSchFileData: " + ex.Message);
            }
        }

        /// <summary>
        /// The next scheduled run of the user's jobs; null when the user has none (or all
        /// schedulers are disabled). isImmediate is set when that run is already due.
        /// </summary>
        public DateTime? GetImmediateSchedulerData(string userName, ref bool isImmediate)
        {
            try
            {
                GlobalType.Scheduledval sv = new GlobalType.Scheduledval();
                DateTime next;
                if (Scheduler.Scheduler.FindNextJob(this, m_localPath, ResourceDictionary.Resources.GetResource("IBCOMMON"), userName, ref sv, out next))
                {
                    isImmediate = next <= DateTime.Now;
                    return next;
                }
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.GetImmediateSchedulerData: " + ex.Message);
            }
            return null;
        }
        #endregion
    }
}
