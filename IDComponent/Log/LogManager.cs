/*
 * Reads the two sections of a session log and builds a table of sessions from the XML index files
 * in a log folder. A session file that is missing reads as empty text, so both section getters
 * then return an empty string. GetLogDetails collects the matching records from every index file,
 * maps optype to an operation name and index, and returns a copy sorted by time.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace IDComponent.Log
{
    /// <summary>
    /// The activity logs: session files with a "[SUMMARY:]" and a "[DETAILS:]" section, and index
    /// files in the log folder whose /records/record entries (DateTime "MM-dd-yyyy H:mm:ss",
    /// optype: the operation's index, 0 backup or 1 restore, as the activity log deletes by it;
    /// logfile, duration, status, files) list the sessions.
    /// </summary>
    public class LogManager
    {
        public const string SUMMARYTAG = "[SUMMARY:]";
        public const string DETAILSTAG = "[DETAILS:]";

        private static readonly LogManager instance = new LogManager();

        public static LogManager Instance
        {
            get { return instance; }
        }

        private LogManager()
        {
        }

        /// <summary>
        /// For "[SUMMARY:]a\n[DETAILS:]b" this returns "a\n": the text between the two tags, with
        /// ordinal matching.
        /// </summary>
        public string GetLogSummarySection(string sessionFile)
        {
            string text = ReadSession(sessionFile);
            int start = text.IndexOf(SUMMARYTAG, StringComparison.Ordinal);
            if (start < 0)
                return string.Empty;
            start += SUMMARYTAG.Length;
            // The details tag is searched only after the summary, and without it the summary runs
            // to the end of the text.
            int end = text.IndexOf(DETAILSTAG, start, StringComparison.Ordinal);
            return end < 0 ? text.Substring(start) : text.Substring(start, end - start);
        }

        public string GetLogDetailsSection(string sessionFile)
        {
            string text = ReadSession(sessionFile);
            int start = text.IndexOf(DETAILSTAG, StringComparison.Ordinal);
            return start < 0 ? string.Empty : text.Substring(start + DETAILSTAG.Length);
        }

        /// <summary>
        /// One row per indexed session at or after since (newest first when sortDescending):
        /// LogFilePath, Operation, DateTime, Duration, Status, Files and OperationIndex (0 backup,
        /// 1 restore, 2 other).
        /// </summary>
        public DataTable GetLogDetails(string logFolder, DateTime since, bool sortDescending)
        {
            DataTable table = new DataTable("Logs");
            table.Columns.Add("LogFilePath", typeof(string));
            table.Columns.Add("Operation", typeof(string));
            table.Columns.Add("DateTime", typeof(DateTime));
            table.Columns.Add("Duration", typeof(string));
            table.Columns.Add("Status", typeof(string));
            table.Columns.Add("Files", typeof(int));
            table.Columns.Add("OperationIndex", typeof(int));
            foreach (string file in Directory.GetFiles(logFolder, "*.xml"))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while loading.
                doc.XmlResolver = null;
                // A malformed index file throws here and ends the whole call.
                doc.Load(file);
                foreach (XmlNode record in doc.SelectNodes("/records/record"))
                {
                    DateTime time;
                    // Records whose DateTime is missing, doesn't match the exact format (hour may
                    // be one digit) or lies before since are skipped.
                    if (record["DateTime"] == null || !DateTime.TryParseExact(record["DateTime"].InnerText, "MM-dd-yyyy H:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time) || time < since)
                        continue;
                    string optype = Text(record, "optype");
                    int files;
                    // A missing or non-numeric files value leaves 0.
                    int.TryParse(Text(record, "files"), out files);
                    // Any optype other than "0" or "1" gets index 2, and its raw text is shown as
                    // the Operation.
                    int index = optype == "0" ? 0 : optype == "1" ? 1 : 2;
                    table.Rows.Add(Text(record, "logfile"), index == 0 ? "Backup" : index == 1 ? "Restore" : optype, time, Text(record, "duration"), Text(record, "status"), files, index);
                }
            }
            // The sort applies only to the view; ToTable returns a new table with the rows in that
            // order.
            table.DefaultView.Sort = "DateTime " + (sortDescending ? "DESC" : "ASC");
            return table.DefaultView.ToTable();
        }

        public void CopyLogFile(string sourceFile, string destinationFile)
        {
            // An existing destination file is overwritten.
            File.Copy(sourceFile, destinationFile, true);
        }

        public void DeleteSessionFile(string sessionFile)
        {
            // A missing file is ignored, so deleting twice is harmless.
            if (File.Exists(sessionFile))
                File.Delete(sessionFile);
        }

        private static string Text(XmlNode record, string name)
        {
            return record[name] != null ? record[name].InnerText : string.Empty;
        }

        private static string ReadSession(string sessionFile)
        {
            return File.Exists(sessionFile) ? File.ReadAllText(sessionFile, Encoding.Default) : string.Empty;
        }
    }
}
