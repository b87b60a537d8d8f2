using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using IDComponent.AppResource;
using IDComponent.Utility;
using Newtonsoft.Json.Linq;
using RemoteManagement.RemoteManageUtil;

namespace BrimeRel.RemoteManage
{
    /// <summary>
    /// A restore asked for from the web console: the paths to restore ("files", separated by
    /// "&lt;&lt;") become the user's "Restore ItemSet", and the scheduler runs the profile's restore
    /// job at once. The answer tells whether the restore was started.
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
            bool started = Start(request, Util.GetAttributeValue("files=\"", request.request ?? string.Empty));
            return isWebsock ? (started ? "success" : "failed") : string.Format("<item restore=\"{0}\"/>", started ? "started" : "failed");
        }

        public object ProcessJsonRestoreRequest(WebsockRequest request)
        {
            Dictionary<string, string> values = RemoteUtil.ConvertFromJObject(request.JObjectContent);
            bool started = Start(request, values.ContainsKey("files") ? values["files"] : string.Empty);
            return new JObject { { "restore", started ? "started" : "failed" } };
        }

        private bool Start(WebsockRequest request, string files)
        {
            try
            {
                List<string> paths = files.Split(new string[] { "<<" }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
                if (paths.Count == 0)
                    return false;
                Util util = new Util(APPPATH, EXEPATH, request.profilename);
                string dir = APPPATH + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\" + request.username + "\\";
                if (!util.WriteFile(dir, util.GetBackupsetFilename(RESTORESET, request.username, false) + "_bkpdata.txt", string.Join(Environment.NewLine, paths), Encoding.Unicode))
                    return false;
                IDComponent.Scheduler.SchBackup scheduler = new IDComponent.Scheduler.SchBackup(APPPATH, EXEPATH);
                new Thread(() => scheduler.ExecuteSchBackup("Remote", request.profilename, "restore", 100, true)) { IsBackground = true }.Start();
                RemoteLog.Write_Trace("Restore of " + paths.Count + " path(s) asked for " + request.profilename);
                return true;
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("RestoreProcess: " + ex.Message);
                return false;
            }
        }
    }
}
