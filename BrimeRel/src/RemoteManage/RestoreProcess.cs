/*
 * Runs a restore that the web console asks for, in either the XML-attribute form or the JSON form.
 * Both entry points pull out the "files" text and hand it to Restore. Restore splits the text into
 * paths and saves them, one per line, as the user's restore set file. It then starts the profile's
 * restore job through the scheduler. Every failure, including an exception, comes back to the
 * caller as "failed" and never as an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IDComponent.AppResource;
using IDComponent.Utility;
using Newtonsoft.Json.Linq;
using RemoteManagement.RemoteManageUtil;

namespace BrimeRel.RemoteManage
{
    /// <summary>
    /// A restore asked for from the web console: the paths to restore ("files", separated by
    /// "&lt;&lt;") become the user's "Restore ItemSet", and the scheduler runs the profile's restore
    /// job at once. The answer is the job's outcome.
    /// </summary>
    internal class RestoreProcess
    {
        private const string RESTORESET = "Restore ItemSet";
        private string APPPATH, EXEPATH;

        public RestoreProcess(string appPath, string exePath)
        {
            APPPATH = appPath;
            EXEPATH = exePath;
        }

        public string ProcessRestoreRequest(WebsockRequest request, bool isWebsock)
        {
            // A null request text is treated as empty, so no paths are found and the answer is
            // "failed". The websocket caller gets the bare word, and other callers get it wrapped
            // in an item element.
            bool restored = Restore(request, Util.GetAttributeValue("files=\"", request.request ?? string.Empty));
            return isWebsock ? (restored ? "success" : "failed") : string.Format("<item restore=\"{0}\"/>", restored ? "success" : "failed");
        }

        public object ProcessJsonRestoreRequest(WebsockRequest request)
        {
            // A JSON request with no "files" key passes an empty string, which Restore rejects
            // before touching any file.
            Dictionary<string, string> values = RemoteUtil.ConvertFromJObject(request.JObjectContent);
            bool restored = Restore(request, values.ContainsKey("files") ? values["files"] : string.Empty);
            return new JObject { { "restore", restored ? "success" : "failed" } };
        }

        private bool Restore(WebsockRequest request, string files)
        {
            try
            {
                // For example, " C:\a << <<D:\b " gives ["C:\a", "D:\b"]. Empty pieces between
                // separators and pieces holding only spaces are both dropped.
                List<string> paths = files.Split(new string[] { "<<" }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
                if (paths.Count == 0)
                    return false;
                Util util = new Util(APPPATH, EXEPATH, request.profilename);
                // The folder is APPPATH + IBCOMMON + "\" + user name + "\", which is the per-user
                // folder where the set file is written.
                string dir = APPPATH + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\" + request.username + "\\";
                // The paths are written in Unicode, one per line. If the write fails, no job is
                // started, so the scheduler never runs against a stale or missing set.
                if (!util.WriteFile(dir, util.GetBackupsetFilename(RESTORESET, request.username, false) + "_bkpdata.txt", string.Join(Environment.NewLine, paths), Encoding.Unicode))
                    return false;
                // The exe folder with its closing separator, as the service gives it to its scheduler.
                IDComponent.Scheduler.SchBackup scheduler = new IDComponent.Scheduler.SchBackup(APPPATH, EXEPATH.TrimEnd('\\', '/') + Path.DirectorySeparatorChar);
                bool result;
                // The job's outcome comes back through the out parameter and becomes the answer.
                scheduler.ExecuteSchBackup("Remote", request.profilename, "restore", 100, true, out result);
                RemoteLog.Write_Trace("Restore of " + paths.Count + " path(s) asked for " + request.profilename + ": " + (result ? "done" : "failed"));
                return result;
            }
            catch (Exception ex)
            {
                // Any exception, from splitting through scheduling, is logged and reported as a
                // failed restore.
                RemoteLog.Write_Trace("RestoreProcess: " + ex.Message);
                return false;
            }
        }
    }
}
