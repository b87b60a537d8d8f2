/*
 * Rebuilds a missing local catalogue for each logged-in account from that account's folder on the
 * local backup drive. The drive comes from the PortableDrive entry of the common ini. If that
 * entry is empty, nothing runs. An account whose catalogue file already exists is skipped. Each
 * account is handled in its own try block, so one failure is logged without stopping the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IDComponent.LDB;
using IDComponent.Utility;

namespace BrimeRel
{
    /// <summary>
    /// Rebuilds the local backup catalogue (LDB) of each signed-in account from its local backup
    /// folder ("&lt;PortableDrive root&gt;StrPortablePath\user") when the catalogue is missing; the file
    /// IBCOMMON\user\LDB\rsyncterm.txt with "2" stops a running rebuild.
    /// </summary>
    internal class RsyncLDB
    {
        private string guid, strLocalPath, strExePath, IBCOMMON, IBWINIDRIVEINI, ELMERAIDRIVE;
        private Util objUtil;

        public RsyncLDB(string guid, string localPath, string exePath)
        {
            this.guid = guid;
            strLocalPath = localPath;
            strExePath = exePath;
            objUtil = new Util(localPath, exePath);
            IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
            IBWINIDRIVEINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            ELMERAIDRIVE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
        }

        public void StartRsyncLDB()
        {
            // The work only runs for one fixed guid, compared without regard to case; any other
            // guid returns at once.
            if (guid.ToLowerInvariant() != "brimerel")
                return;
            string drive = string.Empty;
            // PortableDrive is read from the ELMERAIDRIVE section of the common ini, and an empty
            // value means no local backup drive is set.
            objUtil.ReadUserProfile(strLocalPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "PortableDrive", ref drive);
            if (string.IsNullOrEmpty(drive))
                return;
            foreach (KeyValuePair<string, string> user in objUtil.GetLoggedInProfileUsers())
            {
                try
                {
                    string dbPath = ManageDBWrapper.GetDBPath(strLocalPath, user.Value);
                    // The catalogue file is dbPath + user name. When it exists, the account is
                    // left alone, so only missing catalogues get rebuilt.
                    if (File.Exists(dbPath + user.Value))
                        continue;
                    string portable = Util.GetLocalBackupDrive(drive) + IDComponent.AppResource.ResourceDictionary.Resources.GetResource("StrPortablePath") + "\\" + user.Value + "\\";
                    // The rsyncterm.txt path inside the catalogue folder is handed to the rebuild
                    // as its stop file. The result is only logged and does not change the loop.
                    bool ok = ManageDBWrapper.Instance.RecreateFromPortable(strLocalPath, user.Value, portable, dbPath + "rsyncterm.txt");
                    objUtil.Write_Trace("RsyncLDB: catalogue of " + user.Value + (ok ? " rebuilt from " : " not rebuilt from ") + portable);
                }
                catch (Exception ex)
                {
                    // Catching here keeps one account's failure from skipping the accounts after
                    // it.
                    objUtil.Write_Trace("Error in RsyncLDB.StartRsyncLDB: " + ex.Message);
                }
            }
        }
    }
}
