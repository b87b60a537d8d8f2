using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IDComponent.Utility;

namespace BrimeRel
{
    /// <summary>
    /// Archive cleanup: for an account with AUTOSYNC "1", every AutoSyncDays days the files of
    /// its local backup ("&lt;PortableDrive root&gt;ELMERAIDRIVELocal\user\") whose source file is gone are
    /// deleted, unless they are more than AutoSyncPercent percent of the backed-up files (then
    /// nothing is deleted and the reason is traced). The last run is kept as AutoSyncLastRun.
    /// </summary>
    internal class AutoSync
    {
        private const int CHECKINTERVAL = 60 * 60 * 1000;
        private string strLocalPath, strExePath, IBCOMMON, IBWINIDRIVEINI, IBWINSERVERINI, ELMERAIDRIVE;
        private Util objUtil;

        public AutoSync(string localPath, string exePath)
        {
            strLocalPath = localPath;
            strExePath = exePath;
            objUtil = new Util(localPath, exePath);
            IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
            IBWINIDRIVEINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            IBWINSERVERINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            ELMERAIDRIVE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
        }

        /// <summary>Checks every hour which accounts are due for an archive cleanup.</summary>
        public void StartAutoCleanup(string guid)
        {
            while (guid.ToLowerInvariant() == "brimerel")
            {
                foreach (KeyValuePair<string, string> user in objUtil.GetLoggedInProfileUsers())
                {
                    try
                    {
                        if (IsDue(user.Value))
                            Cleanup(user.Value);
                    }
                    catch (Exception ex)
                    {
                        objUtil.Write_Trace("Error in AutoSync.StartAutoCleanup: " + ex.Message);
                    }
                }
                Thread.Sleep(CHECKINTERVAL);
            }
        }

        private string ServerValue(string userName, string key)
        {
            string value = string.Empty;
            objUtil.ReadUserProfile(strLocalPath + IBCOMMON + "\\" + userName + "\\", IBWINSERVERINI, ELMERAIDRIVE, key, ref value);
            return value;
        }

        private bool IsDue(string userName)
        {
            if (ServerValue(userName, "AUTOSYNC") != "1")
                return false;
            int days;
            if (!int.TryParse(ServerValue(userName, "AutoSyncDays"), out days) || days < 1)
                days = 30;
            string last = ServerValue(userName, "AutoSyncLastRun");
            return string.IsNullOrEmpty(last) || objUtil.GetDate(last).AddDays(days) <= DateTime.Now;
        }

        /// <summary>Deletes the backed-up copies of vanished files; returns how many were deleted.</summary>
        internal int Cleanup(string userName)
        {
            string drive = string.Empty;
            objUtil.ReadUserProfile(strLocalPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "PortableDrive", ref drive);
            if (string.IsNullOrEmpty(drive))
                return 0;
            string root = Util.GetLocalBackupDrive(drive) + ELMERAIDRIVE + "Local\\" + userName + "\\";
            if (!Directory.Exists(root))
                return 0;
            int percent;
            if (!int.TryParse(ServerValue(userName, "AutoSyncPercent"), out percent) || percent < 1)
                percent = 5;
            string fullRoot = new DirectoryInfo(root).FullName.TrimEnd(Path.DirectorySeparatorChar);
            List<string> copies = Directory.GetFiles(root, "*", SearchOption.AllDirectories).ToList();
            List<string> vanished = copies.Where(c => !File.Exists(SourceOf(fullRoot, c))).ToList();
            objUtil.WriteUserServerProfile("AutoSyncLastRun", objUtil.FormatDate(), userName);
            if (vanished.Count * 100 > copies.Count * percent)
            {
                objUtil.Write_Trace("AutoSync: " + vanished.Count + " of " + copies.Count + " backed-up files of " + userName + " are gone from the computer, over " + percent + "%; nothing deleted.");
                return 0;
            }
            foreach (string copy in vanished)
                Util.DeleteFileEx(copy);
            objUtil.Write_Trace("AutoSync: " + vanished.Count + " backed-up file(s) of " + userName + " deleted.");
            return vanished.Count;
        }

        /// <summary>The source path a backup copy stands for: the copy's path below the backup root ("C\a\b" gives "C:\a\b").</summary>
        private static string SourceOf(string root, string copy)
        {
            string relative = copy.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar);
            if (Path.DirectorySeparatorChar == '\\')
                return relative.Length > 1 && relative[1] == '\\' ? relative.Substring(0, 1) + ":" + relative.Substring(1) : relative;
            return Path.DirectorySeparatorChar + relative;
        }
    }
}
