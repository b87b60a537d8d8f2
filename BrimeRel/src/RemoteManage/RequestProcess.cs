/*
 * Applies console messages to local files. isWebsock, fixed in the constructor, decides whether a
 * message is read as attribute strings through Attributes or as JSON through ToDictionary; the
 * status methods come in one variant per encoding instead. Values are written to the user's
 * IBCOMMON folder through Util, and a TCP command then tells the running clients to reload. Status
 * changes also raise RemotemanageStatusChanged. ParseRequest, propagation and reinstall catch and
 * trace their errors, while the status methods let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using IDComponent;
using IDComponent.AppResource;
using IDComponent.Connect;
using IDComponent.TCP;
using IDComponent.Utility;
using Newtonsoft.Json.Linq;
using RemoteManagement.RemoteManageUtil;

namespace BrimeRel.RemoteManage
{
    /// <summary>
    /// Receives the profile name whose remote-management state was just written.
    /// </summary>
    public delegate void RemotemanageStatusChangedHandler(string profilename);
    public delegate void BackupStatusHandler(WebManageDataDetails webManageData);

    /// <summary>
    /// Applies what the web console (or an admin's policy) sends to this machine: the remote
    /// management status, backup sets, settings, schedules and archive cleanup are written to
    /// the local files and announced to the local clients over TCP; "install" reinstalls the app.
    /// </summary>
    internal class RequestProcess
    {
        /// <summary>
        /// The resource names are read once in the constructor and reused to build every user path
        /// and profile key.
        /// </summary>
        private string APPPATH, EXEPATH, IBCOMMON, IBWINIDRIVEINI, IBWINSERVERINI, IBACKUPIDRIVE;
        private bool isWebsock;
        private Util objUtil;

        /// <summary>
        /// Raised by ApplyStatus after the new state has been written and sent over TCP.
        /// </summary>
        public event RemotemanageStatusChangedHandler RemotemanageStatusChanged;
        public event BackupStatusHandler BackupStatusEvent;

        public RequestProcess(string appPath, string exePath, bool isWebsock)
        {
            APPPATH = appPath;
            EXEPATH = exePath;
            this.isWebsock = isWebsock;
            objUtil = new Util(appPath, exePath);
            IBCOMMON = ResourceDictionary.Resources.GetResource("IBCOMMON");
            IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            IBACKUPIDRIVE = ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE");
        }

        #region status
        /// <summary>Polling form "&lt;item disable= block=/&gt;"; false when remote management is disabled.</summary>
        public bool ParseStatus(WebManageDataDetails details)
        {
            // In the polling form, both attributes are read from the item string held in
            // details.Data.
            return ApplyStatus(details, Util.GetAttributeValue("disable=\"", details.Data), Util.GetAttributeValue("block=\"", details.Data));
        }

        /// <summary>Websocket form {disable|dk, block|blc}; false when remote management is disabled.</summary>
        public bool ParseJsonStatus(WebManageDataDetails details)
        {
            // Each field accepts a long key or a short key, and the long key wins when both are
            // present. For {"dk":"1","blc":"0"}, disable is "1" and block is "0", so the call
            // returns false.
            Dictionary<string, string> values = ToDictionary(details.content);
            return ApplyStatus(details, Value(values, "disable", "dk"), Value(values, "block", "blc"));
        }

        private bool ApplyStatus(WebManageDataDetails details, string disable, string block)
        {
            string dir = APPPATH + IBCOMMON + "\\" + details.Username + "\\";
            // Only the exact text "1" disables. Empty, "0" or any other value leaves remote
            // management enabled.
            bool enabled = disable != "1";
            // RemoteManage is always written. RemoteLogout is written only when block is
            // non-empty, so a message without block keeps the stored value.
            objUtil.WriteUserProfile(dir, IBWINSERVERINI, IBACKUPIDRIVE, "RemoteManage", enabled ? "1" : "0");
            if (!string.IsNullOrEmpty(block))
                objUtil.WriteUserProfile(dir, IBWINSERVERINI, IBACKUPIDRIVE, "RemoteLogout", block);
            RemoteLog.Write_Trace("Remote manage status of " + details.Username + ": " + (enabled ? "enabled" : "disabled") + ", block " + block);
            // Clients hear the new state over TCP before the event handlers run.
            TCPIP.Instance.SendMessage(new TCPCommand(Commands.REMOTE_MANAGE_ENABLE_BACKUP, enabled ? "1" : "0") { ProfileName = details.ProfileName, IsProfileSpecific = true });
            if (RemotemanageStatusChanged != null)
                RemotemanageStatusChanged(details.ProfileName);
            return enabled;
        }
        #endregion

        #region console requests
        /// <summary>Writes a backup set, the settings, a schedule or the archive cleanup sent by the console.</summary>
        public void ParseRequest(WebManageDataDetails details)
        {
            try
            {
                // The three backup-set channels share one writer, which later picks the set type
                // from the set name.
                switch (details.DataType)
                {
                    case ChannelType.backupset:
                    case ChannelType.defaultbackupset:
                    case ChannelType.localbackupset:
                        WriteBackupset(details);
                        break;
                    case ChannelType.settings:
                        // Settings arrive as a JSON object in websocket mode and as item
                        // attributes in polling mode.
                        WriteSettings(details.Username, details.ProfileName, isWebsock ? ToDictionary(details.content) : Attributes(details.Data));
                        break;
                    case ChannelType.scheduler:
                        // Marked for the main GUI, so the service does not send it back to the console.
                        TCPIP.Instance.SendMessage(new RemoteManageSchCommand { UserName = details.Username, SchContent = isWebsock ? Convert.ToString(details.content) : details.Data, Contents = "SchCmdtoMainUI", ProfileName = details.ProfileName, IsProfileSpecific = true });
                        break;
                    case ChannelType.archivecleanup:
                        WriteArchiveCleanup(details);
                        break;
                    default:
                        // An unknown channel is only traced; nothing is written.
                        RemoteLog.Write_Trace("RequestProcess: nothing to do for " + details.DataType);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception is traced and goes no further, so the caller sees no error.
                RemoteLog.Write_Trace("RequestProcess.ParseRequest: " + ex.Message);
            }
        }

        /// <summary>
        /// Polling: "&lt;item channel= backupsetname=/&gt;" and the set's paths, a line each. Websocket:
        /// [{bkpsetname, bkpcontent: [{path}]}] (from the console or a policy), or [{path}] of the set named in Data (adoption).
        /// </summary>
        private void WriteBackupset(WebManageDataDetails details)
        {
            // Maps each set name to its paths. Items that share a name are merged into one set.
            Dictionary<string, List<string>> sets = new Dictionary<string, List<string>>();
            if (isWebsock)
            {
                // Content that is not a JSON array is read as an empty array, so nothing is
                // written.
                foreach (JToken item in details.content as JArray ?? new JArray())
                {
                    string name = item["bkpsetname"] != null ? (string)item["bkpsetname"] : details.Data;
                    // bkpcontent is parsed from its text, so it may arrive as an array or as a
                    // JSON string that holds one. Without bkpcontent the item itself counts as one
                    // path object, so [{"path":"C:\\a"},{"path":"C:\\b"}] with Data = "S" gives
                    // set S with two paths.
                    JArray paths = item["bkpcontent"] != null ? JArray.Parse(item["bkpcontent"].ToString()) : new JArray(item);
                    if (!sets.ContainsKey(name))
                        sets[name] = new List<string>();
                    // Entries with no path, or an empty path, are dropped.
                    sets[name].AddRange(paths.Select(x => (string)x["path"]).Where(x => !string.IsNullOrEmpty(x)));
                }
            }
            else
            {
                // Lines are split on both CRLF and LF and then trimmed; lines that are empty after
                // trimming are removed by the filter below.
                List<string> lines = (details.Data ?? string.Empty).Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
                string name = Util.GetAttributeValue("backupsetname=\"", lines.FirstOrDefault(x => x.StartsWith("<item")));
                // If no name is given, the set becomes "Default BackupSet_" plus the profile name
                // with special characters removed. Every line that does not start with "<item" is
                // taken as a path.
                sets[string.IsNullOrEmpty(name) ? "Default BackupSet_" + Util.StripSpecialChars(details.ProfileName) : name] = lines.Where(x => x.Length > 0 && !x.StartsWith("<item")).ToList();
            }
            foreach (KeyValuePair<string, List<string>> set in sets)
                WriteBackupset(details, set.Key, set.Value);
        }

        private void WriteBackupset(WebManageDataDetails details, string setName, List<string> paths)
        {
            // A Util bound to the request's profile, so the backup-set lookups work on that
            // profile.
            Util util = new Util(APPPATH, EXEPATH, details.ProfileName);
            // Set metadata is created only when GetBackupsetType returns null. A name that starts
            // with "LocalBackupSet", in any case, becomes a local set; any other name becomes
            // DEFAULT.
            if (util.GetBackupsetType(setName, details.Username) == null)
                util.WriteBackupSetXML(setName, details.Username, setName.StartsWith("LocalBackupSet", StringComparison.OrdinalIgnoreCase) ? BackupSetType.LocalBackupset : BackupSetType.DEFAULT);
            // The paths are written one per line in UTF-16 to the set's file name plus
            // "_bkpdata.txt". An empty list writes empty text.
            util.WriteFile(APPPATH + IBCOMMON + "\\" + details.Username + "\\", util.GetBackupsetFilename(setName, details.Username, false) + "_bkpdata.txt", string.Join(Environment.NewLine, paths), Encoding.Unicode);
            TCPIP.Instance.SendMessage(new RemoteManageBkpSetCommand(details.Username, setName, details.ProfileName, string.Empty) { IsProfileSpecific = true });
        }

        private void WriteSettings(string username, string profilename, Dictionary<string, string> values)
        {
            // Every received key is written under its own name, with no filtering. One TCP message
            // follows all the writes, so clients reload once.
            foreach (KeyValuePair<string, string> kv in values)
                objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, kv.Key, kv.Value);
            TCPIP.Instance.SendMessage(new RemoteManageSettingsCommand(username, profilename, IBACKUPIDRIVE, string.Empty, string.Empty, true));
        }

        private void WriteArchiveCleanup(WebManageDataDetails details)
        {
            Dictionary<string, string> values = isWebsock ? ToDictionary(details.content) : Attributes(details.Data);
            string dir = APPPATH + IBCOMMON + "\\" + details.Username + "\\";
            // Only keys that are present are written, each under a different profile name:
            // arch_cleanup_checked becomes AUTOSYNC, freq_days becomes AutoSyncDays and
            // freq_percent becomes AutoSyncPercent.
            if (values.ContainsKey("arch_cleanup_checked"))
                objUtil.WriteUserProfile(dir, IBWINSERVERINI, IBACKUPIDRIVE, "AUTOSYNC", values["arch_cleanup_checked"]);
            if (values.ContainsKey("freq_days"))
                objUtil.WriteUserProfile(dir, IBWINSERVERINI, IBACKUPIDRIVE, "AutoSyncDays", values["freq_days"]);
            if (values.ContainsKey("freq_percent"))
                objUtil.WriteUserProfile(dir, IBWINSERVERINI, IBACKUPIDRIVE, "AutoSyncPercent", values["freq_percent"]);
        }
        #endregion

        #region propagation
        /// <summary>Settings propagated from the console to all of the user's machines.</summary>
        public void ParasePropagationData(string username, string data, bool forceupdate)
        {
            ApplyPropagation(username, data);
        }

        /// <summary>An admin's policy for the sub-account; marks IBCOMMON\user\adminall once applied.</summary>
        public void ParaseMasterPropagationData(string username, string data, bool IsMemoryCall)
        {
            // adminall holds the FormatDate text and is written whenever at least one value was
            // parsed, even if no signed-in profile matched the user.
            if (ApplyPropagation(username, data))
                objUtil.WriteFile(APPPATH + IBCOMMON + "\\" + username + "\\", "adminall", objUtil.FormatDate(), Encoding.ASCII);
        }

        private bool ApplyPropagation(string username, string data)
        {
            try
            {
                // If the first non-blank character is { or [, the data is read as JSON, and for an
                // array only the first object is used; anything else is read as item attributes.
                Dictionary<string, string> values = data.TrimStart().StartsWith("{") || data.TrimStart().StartsWith("[") ? ToDictionary(JToken.Parse(data)) : Attributes(data);
                // If nothing was parsed, nothing is written and false is returned.
                if (values.Count == 0)
                    return false;
                // Users are matched by name without case. Each matching pair passes its Value as
                // the user name and its Key as the profile name, so a user who is not signed in
                // gets no settings.
                foreach (KeyValuePair<string, string> user in objUtil.GetLoggedInProfileUsers().Where(x => string.Equals(x.Value, username, StringComparison.OrdinalIgnoreCase)))
                    WriteSettings(user.Value, user.Key, values);
                return true;
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("RequestProcess.ApplyPropagation: " + ex.Message);
                return false;
            }
        }
        #endregion

        #region reinstall
        /// <summary>
        /// Asks the update server for the current setup, downloads it to IBCOMMON\Setup and runs it
        /// silently; auto tells an automatic update from one the console asked for.
        /// </summary>
        public void ReinstallDesktopApp(string profilename, bool auto)
        {
            try
            {
                string response;
                string server = ResourceDictionary.Resources.GetResource("UpdateServer");
                HttpConnect http = new HttpConnect(APPPATH, EXEPATH);
                // Posts the URL-encoded app name as form data; the JSON response is expected to
                // carry setupname.
                http.ExecutePost(server, "/brivedor/app/getAppVersionAndSetup?", "appname=" + System.Web.HttpUtility.UrlEncode(ResourceDictionary.Resources.GetResource("SAppName")), objUtil.GetProxyStatus(), "POST", out response, "application/x-www-form-urlencoded");
                string setup = Util.GetJsonAttribValue("setupname", response);
                if (string.IsNullOrEmpty(setup))
                {
                    RemoteLog.Write_Trace("ReinstallDesktopApp: no setup named by the update server.");
                    return;
                }
                string dir = APPPATH + IBCOMMON + "\\Setup\\";
                Util.CreateDirStructure(dir);
                // Only the last part of the returned name is kept, so the download always goes
                // into the Setup folder.
                string file = dir + Path.GetFileName(setup);
                http.DownloadFile(server, "/brivedor/app/setup/" + Uri.EscapeDataString(Path.GetFileName(setup)), file);
                RemoteLog.Write_Trace("ReinstallDesktopApp (" + (auto ? "auto update" : "console") + ") for " + profilename + ": running " + file);
                // Runs the downloaded file with /silent and does not wait. With UseShellExecute
                // off, the file has to be an executable.
                Process.Start(new ProcessStartInfo(file, "/silent") { UseShellExecute = false });
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("ReinstallDesktopApp: " + ex.Message);
            }
        }
        #endregion

        #region helpers
        private static string Value(Dictionary<string, string> values, string key, string otherKey)
        {
            // For {"dk":"1"}, Value(values, "disable", "dk") gives "1"; if neither key is present
            // it gives an empty string.
            return values.ContainsKey(key) ? values[key] : values.ContainsKey(otherKey) ? values[otherKey] : string.Empty;
        }

        /// <summary>The attributes of "&lt;item a=\"1\" b=\"2\"/&gt;".</summary>
        private static Dictionary<string, string> Attributes(string item)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            // Names may contain letters, digits and underscores, and values are HTML-decoded. For
            // <item a="1" b="x&amp;y"/> the result is a=1 and b=x&y. A repeated name keeps its
            // last value.
            foreach (Match m in Regex.Matches(item ?? string.Empty, "([A-Za-z0-9_]+)=\"([^\"]*)\""))
                values[m.Groups[1].Value] = System.Net.WebUtility.HtmlDecode(m.Groups[2].Value);
            return values;
        }

        /// <summary>The properties of a JSON object (or of the first object of an array).</summary>
        private static Dictionary<string, string> ToDictionary(object content)
        {
            // A JToken is used as it is, and any other object is parsed from its text. Null gives
            // an empty dictionary, and text that is not JSON throws.
            JToken token = content as JToken ?? (content == null ? null : JToken.Parse(content.ToString()));
            if (token is JArray)
                token = ((JArray)token).FirstOrDefault();
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (token is JObject)
                foreach (JProperty p in ((JObject)token).Properties())
                    values[p.Name] = p.Value.ToString();
            return values;
        }
        #endregion
    }
}
