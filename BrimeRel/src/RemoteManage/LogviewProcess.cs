/*
 * Serves the console's log requests in two encodings: attribute-string items for polling and JSON
 * for websocket. Both encodings share the same helpers. LatestLogs chooses and sorts the files,
 * Status marks them, and ReadLog and DeleteLog resolve a requested name to a file inside
 * LogFolder. Errors are traced, and the caller gets empty text, a partial list or a failure reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using IDComponent.AppResource;
using IDComponent.Utility;
using Newtonsoft.Json.Linq;
using RemoteManagement.RemoteManageUtil;

namespace BrimeRel.RemoteManage
{
    /// <summary>
    /// The session logs (IBCOMMON\LOGS\*.txt, see Util.CreateTimeStampFile) for the web
    /// console: the list of the latest days, one log's text and log deletion.
    /// </summary>
    internal class LogviewProcess
    {
        private string APPPATH, EXEPATH;

        public LogviewProcess(string appPath, string exePath)
        {
            APPPATH = appPath;
            EXEPATH = exePath;
        }

        private string LogFolder
        {
            // The folder path is built again from the resource dictionary on every access.
            get { return APPPATH + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\LOGS\\"; }
        }

        private IEnumerable<FileInfo> LatestLogs(int days)
        {
            // A missing log folder gives an empty list instead of an exception.
            if (!Directory.Exists(LogFolder))
                return new FileInfo[0];
            // The window starts at today's midnight minus days. With days = 0 only files written
            // since midnight are kept; with days = 2 the files of today and the two previous days
            // are kept.
            DateTime from = DateTime.Now.Date.AddDays(-days);
            // Newest first, ordered by last write time. GetFiles runs here, but both callers call
            // this method inside their own try blocks.
            return new DirectoryInfo(LogFolder).GetFiles("*.txt").Where(f => f.LastWriteTime >= from).OrderByDescending(f => f.LastWriteTime);
        }

        /// <summary>
        /// Reads the whole file. "1" means the text contains "[ERROR]" or the file could not be
        /// read, for example because it is locked; otherwise the result is "0".
        /// </summary>
        private static string Status(FileInfo log)
        {
            try
            {
                return File.ReadAllText(log.FullName).Contains("[ERROR]") ? "1" : "0";
            }
            catch (Exception)
            {
                return "1";
            }
        }

        /// <summary>"&lt;item time= file= status=/&gt;" lines of the logs of the last days (status 0 ok, 1 errors).</summary>
        public string ReadLatestLogs(string username, int days)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                foreach (FileInfo log in LatestLogs(days))
                    sb.AppendLine(string.Format("<item time=\"{0}\" file=\"{1}\" status=\"{2}\"/>", log.LastWriteTime.ToString("MM-dd-yyyy H:mm:ss"), SecurityElement.Escape(log.Name), Status(log)));
            }
            catch (Exception ex)
            {
                // If an error happens partway, the lines already built are still returned.
                RemoteLog.Write_Trace("LogviewProcess.ReadLatestLogs: " + ex.Message);
            }
            return sb.ToString();
        }

        /// <summary>The same list as JSON objects {time, file, status}.</summary>
        public JArray ReadLatestJsonLogs(string username, int days)
        {
            JArray logs = new JArray();
            try
            {
                foreach (FileInfo log in LatestLogs(days))
                    logs.Add(new JObject { { "time", log.LastWriteTime.ToString("MM-dd-yyyy H:mm:ss") }, { "file", log.Name }, { "status", Status(log) } });
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("LogviewProcess.ReadLatestJsonLogs: " + ex.Message);
            }
            return logs;
        }

        /// <summary>Text of the log named by file="..." in the request.</summary>
        public string ReadLogfile(string request, string profilename)
        {
            return ReadLog(Util.GetAttributeValue("file=\"", request));
        }

        public string ReadJsonLogfile(object request, string profilename)
        {
            return ReadLog(RemoteUtil.ConvertFromJObject(request)["file"]);
        }

        private string ReadLog(string name)
        {
            try
            {
                // Path.GetFileName keeps only the last part of the name, so "..\x.txt" or a full
                // path still resolves inside LogFolder. A null name becomes empty and points at
                // the folder itself, which File.Exists rejects, so the result is empty text.
                string file = LogFolder + Path.GetFileName(name ?? string.Empty);
                return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("LogviewProcess.ReadLog: " + ex.Message);
                // A read error gives the same empty text as a missing file.
                return string.Empty;
            }
        }

        /// <summary>Deletes the log named by file="..." in the request.</summary>
        public string LogDelete(string profilename, string request)
        {
            // The polling reply is an item carrying cmd="ok" or cmd="failed"; the JSON form below
            // returns plain "success" or "failed".
            return DeleteLog(Util.GetAttributeValue("file=\"", request)) ? "<item cmd=\"ok\"/>" : "<item cmd=\"failed\"/>";
        }

        public string LogJsonDelete(string profilename, object request)
        {
            return DeleteLog(RemoteUtil.ConvertFromJObject(request)["file"]) ? "success" : "failed";
        }

        private bool DeleteLog(string name)
        {
            // A null or empty name is refused before it reaches Path.GetFileName, so the folder
            // path alone is never passed to DeleteFileEx.
            if (string.IsNullOrEmpty(name))
                return false;
            return Util.DeleteFileEx(LogFolder + Path.GetFileName(name));
        }
    }
}
