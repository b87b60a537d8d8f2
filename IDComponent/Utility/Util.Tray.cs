using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using IDComponent.AppResource;
using IDComponent.Connect;

namespace IDComponent.Utility
{
    /// <summary>The members of Util that the tray (BackupTray) calls.</summary>
    public partial class Util
    {
        private static string s_currentProfileUser = string.Empty;

        #region Product

        /// <summary>Base address of the online help pages.</summary>
        public static string HelpURL
        {
            get { return ResourceDictionary.Resources.GetResource("HelpURL"); }
        }

        public static bool IsCoBrandProduct
        {
            get { return ResourceDictionary.Resources.GetResource("CoBrandProduct") == "1"; }
        }

        public static bool IsCustomBuildSetup
        {
            get { return ResourceDictionary.Resources.GetResource("CustomBuildSetup") == "1"; }
        }

        /// <summary>Name of the font the system uses for dialogs; empty when none can be had.</summary>
        public static string GetSysFont()
        {
            try
            {
                Font font = SystemFonts.MessageBoxFont ?? SystemFonts.DefaultFont;
                return font == null ? string.Empty : font.Name;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        #endregion

        #region Profiles and processes

        public static void SetCurrentProfileUser(string profileName)
        {
            s_currentProfileUser = profileName ?? string.Empty;
        }

        /// <summary>
        /// The profiles (user names) that run the exe. Programs run by mono show as "mono" and
        /// name the exe on their command line; the owner is the user of the process's uid.
        /// </summary>
        public static List<string> GetProcessOwners(string exeName)
        {
            List<string> owners = new List<string>();
            try
            {
                foreach (string dir in Directory.GetDirectories("/proc"))
                {
                    int pid;
                    if (!int.TryParse(Path.GetFileName(dir), out pid))
                        continue;
                    try
                    {
                        string[] args = File.ReadAllText(dir + "/cmdline").Split('\0');
                        if (!args.Any(a => a.Length > 0 && Path.GetFileName(a).Equals(exeName, StringComparison.OrdinalIgnoreCase)))
                            continue;
                        string uidLine = File.ReadAllLines(dir + "/status").FirstOrDefault(l => l.StartsWith("Uid:"));
                        string uid = uidLine.Split(new char[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries)[1];
                        string user = File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).Where(f => f.Length > 2 && f[2] == uid).Select(f => f[0]).FirstOrDefault() ?? uid;
                        if (!owners.Contains(user))
                            owners.Add(user);
                    }
                    catch (Exception)
                    { }
                }
            }
            catch (Exception)
            { }
            return owners;
        }

        /// <summary>The first profile that runs the exe, empty when none does.</summary>
        public static string GetProcessOwner(string exeName)
        {
            return GetProcessOwners(exeName).FirstOrDefault() ?? string.Empty;
        }

        public static bool IsProcessRunningFromCurrentProfile(string exeName)
        {
            return IsExeRunning(exeName, GetCurrentProfilename());
        }

        /// <summary>
        /// One tray per computer: false, with runningUser set, when the tray exe (StrTrayExeName)
        /// already runs in another profile.
        /// </summary>
        public static bool CheckProfileAndStartTrayExe(ref string runningUser)
        {
            foreach (string owner in GetProcessOwners(ResourceDictionary.Resources.GetResource("StrTrayExeName")))
            {
                if (!string.Equals(owner, GetCurrentProfilename(), StringComparison.OrdinalIgnoreCase))
                {
                    runningUser = owner;
                    return false;
                }
            }
            return true;
        }

        /// <summary>Starts the exe with the arguments, without a window.</summary>
        public static void StartProcess(string exePath, string arguments)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(exePath, arguments ?? string.Empty);
                info.CreateNoWindow = true;
                info.UseShellExecute = false;
                info.WindowStyle = ProcessWindowStyle.Hidden;
                Process.Start(info);
            }
            catch (Exception)
            { }
        }

        public static void CreateProcess(string exePath)
        {
            StartProcess(exePath, string.Empty);
        }

        /// <summary>Starts this program again, in the tray ("min"); the caller then quits.</summary>
        public static void RestartApp()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null)
                StartProcess(entry.Location, "min");
        }

        #endregion

        #region Text

        /// <summary>The message with {0}, {1}... filled; the message as it is when it doesn't fit.</summary>
        public static string GetMsg(string message, string[] args)
        {
            try
            {
                return string.Format(message, args);
            }
            catch (Exception)
            {
                return message;
            }
        }

        #endregion

        #region Files

        /// <summary>
        /// The end of a log file, at most maxBytes, starting after the first separator so that
        /// no cut line is shown. encodingType 2 reads UTF-16, any other value UTF-8.
        /// </summary>
        public string ReadLogFile(string path, char separator, int maxBytes, int encodingType)
        {
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    long start = Math.Max(0, fs.Length - maxBytes);
                    if (encodingType == 2 && start % 2 == 1)
                        start++;
                    fs.Seek(start, SeekOrigin.Begin);
                    byte[] data = new byte[fs.Length - start];
                    int read = fs.Read(data, 0, data.Length);
                    string text = (encodingType == 2 ? Encoding.Unicode : Encoding.UTF8).GetString(data, 0, read).TrimStart('\uFEFF');
                    int pos = text.IndexOf(separator);
                    return start > 0 && pos >= 0 ? text.Substring(pos + 1) : text;
                }
            }
            catch (Exception ex)
            {
                Write_Trace("ReadLogFile: " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>True when a file can be written at that path (a file left there is kept).</summary>
        public bool ChkforWriteAccess_File(string filePath, Encoding encoding)
        {
            try
            {
                bool existed = File.Exists(filePath);
                using (new StreamWriter(filePath, true, encoding))
                { }
                if (!existed)
                    File.Delete(filePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>True when the program (by name) can write its data under the local path.</summary>
        public bool CheckUserWritePermission(string programName)
        {
            string dir = m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\";
            CreateDirStructure(dir);
            bool ok = ChkforWriteAccess_Folder(dir);
            if (!ok)
                Write_Trace(programName + ": no write permission on " + dir);
            return ok;
        }

        #endregion

        #region App INI values

        private string CommonDir
        {
            get { return m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\"; }
        }

        private string ReadAppValue(string key)
        {
            string value = string.Empty;
            ReadUserProfile(CommonDir, ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), key, ref value);
            return value;
        }

        /// <summary>Why the last job of that kind (backup, schbackup, restore, schrestore) stopped; "31" is "the service stopped".</summary>
        public void WriteAbortReason(string operation, string reasonCode)
        {
            WriteUserProfile(CommonDir, ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), "AbortReason", operation, reasonCode);
        }

        /// <summary>"C" for a cancelled and "E" for an expired account (server INI key AccountStatus), else "".</summary>
        public void CheckForCancelAccount(string userName, string dummy, ref string status)
        {
            string value = string.Empty;
            ReadUserProfile(CommonDir + (userName ?? string.Empty).Trim() + @"\", ResourceDictionary.Resources.GetResource("IBWINSERVERINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "AccountStatus", ref value);
            status = value == "C" || value == "E" ? value : string.Empty;
        }

        /// <summary>
        /// Keeps the user in (bRemove false) or out of (true) the "&lt;&lt;"-joined user list that
        /// the app INI key holds, e.g. NotifyUsers.
        /// </summary>
        public void SetRestLdbIniUploadListing(string key, string userName, bool bRemove)
        {
            if (string.IsNullOrEmpty(userName))
                return;
            List<string> users = ReadAppValue(key).Split(new string[] { "<<" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            bool present = users.Any(u => string.Equals(u, userName, StringComparison.OrdinalIgnoreCase));
            if (bRemove == present)
            {
                if (bRemove)
                    users.RemoveAll(u => string.Equals(u, userName, StringComparison.OrdinalIgnoreCase));
                else
                    users.Add(userName);
                WriteUserProfile(CommonDir, ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), key, users.Count == 0 ? string.Empty : "<<" + string.Join("<<", users));
            }
        }

        /// <summary>The Wi-Fi networks backups may run on (app INI key WifiSSID).</summary>
        public string GetWifiDetails()
        {
            return ReadAppValue("WifiSSID");
        }

        /// <summary>The CPU share the engine may use, in percent (app INI key CPUThrottle; 100 when unset).</summary>
        public string GetCPUThrottleValue()
        {
            string value = ReadAppValue("CPUThrottle");
            return string.IsNullOrEmpty(value) ? "100" : value;
        }

        /// <summary>The exclude list of the app (ExcludeList.txt under IBCOMMON), one item a line; with bFolders only the folders.</summary>
        public List<string> ReadExcludeItems(bool bFolders)
        {
            string content = string.Empty;
            Read_File(CommonDir, "ExcludeList.txt", ref content);
            return content.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(l => !bFolders || l.EndsWith(@"\")).ToList();
        }

        #endregion

        #region Schedule file

        private string ScheduleFile
        {
            get { return ResourceDictionary.Resources.GetResource("schDataFile"); }
        }

        /// <summary>The backup set of the scheduled job that runs.</summary>
        public string GetCurrentScheduledBackupSetName()
        {
            return CustomXMLReadTagValue(CommonDir, ScheduleFile, "bksetname");
        }

        #endregion

        #region Account server scripts

        /// <summary>
        /// Tells the account server (TomcatServerName, path ActivateScript) that this computer
        /// uses the account; over the INI proxy when bUseProxy and one is set.
        /// </summary>
        public bool ActivateLocalScripCall(string userName, string password, string compName, bool bUseProxy)
        {
            return PostScript("ActivateScript", userName, password, compName, string.Empty, bUseProxy);
        }

        /// <summary>Sends the operating system and version of this computer (path OSInfoScript); bService marks a call of the service.</summary>
        public bool SendOSInfoScriptCall(string userName, string password, string compName, bool bUseProxy, bool bService)
        {
            string info = "&os=" + HttpUtility.UrlEncode(GetOperatingSystem()) + "&appver=" + HttpUtility.UrlEncode(GetAppVersion()) + "&from=" + (bService ? "service" : "tray");
            return PostScript("OSInfoScript", userName, password, compName, info, bUseProxy);
        }

        private bool PostScript(string pathKey, string userName, string password, string compName, string extra, bool bUseProxy)
        {
            string reply;
            string body = "username=" + HttpUtility.UrlEncode(userName) + "&password=" + HttpUtility.UrlEncode(password) + "&compname=" + HttpUtility.UrlEncode(compName) + extra;
            bool ok = new HttpConnect(m_localPath, m_appPath).ExecutePost(ResourceDictionary.Resources.GetResource("TomcatServerName"), ResourceDictionary.Resources.GetResource(pathKey), body, bUseProxy && GetProxyStatus(), "POST", out reply, "application/x-www-form-urlencoded");
            Write_Trace(pathKey + ": " + reply);
            return ok && reply.Trim().StartsWith("SUCCESS");
        }

        #endregion
    }

    /// <summary>Operation codes of the engine that the tray compares with the progress optype.</summary>
    public static class Misc
    {
        public enum RSync_Operation
        {
            RSYNC_BACKUP = 3
        }

        public enum restore_operation
        {
            MANUAL_RESTORE = 2
        }
    }
}
