using System;
using System.IO;
using System.Text;
using Client.Utility;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace TalmeLin.Utility
{
    /// <summary>
    /// Names and file helpers the view models share.
    /// </summary>
    public static class ViewModelUtility
    {
        public const string DefaultBackupSetName = "Default BackupSet";
        public const string EntireComputerBackupSetName = "Entire Computer";

        private const int MAXFILENAMELENGTH = 60;

        /// <summary>A long path cut to its last MAXFILENAMELENGTH characters behind "...".</summary>
        public static string FormatFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || fileName.Length <= MAXFILENAMELENGTH)
                return fileName;
            return "..." + fileName.Substring(fileName.Length - MAXFILENAMELENGTH);
        }

        /// <summary>The folder for VSS snapshot data (global INI key VSSTempPath), empty when none is set.</summary>
        public static string GetVSSTempPath(Util objUtil, GlobalOperation globalOp)
        {
            string sPath = string.Empty;
            objUtil.ReadUserProfile(globalOp.sAppPath + "IBCOMMON\\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "VSSTempPath", ref sPath);
            return sPath.Trim();
        }

        /// <summary>
        /// The job files of the service: session logs under IBCOMMON\LOGS and the control files a
        /// running backup watches (its terminate file: "3" stops it; the pause file: "1" pauses it).
        /// </summary>
        public static class IdComponentUtility
        {
            public static string GetLogFolderPath(string appPath)
            {
                return appPath.TrimEnd('\\') + "\\IBCOMMON\\LOGS\\";
            }

            /// <summary>The full path of a session log named by the service.</summary>
            public static string GetBackupSessionFilePath(string appPath, string profileName, string sessionFile)
            {
                if (string.IsNullOrEmpty(sessionFile) || sessionFile.Contains("\\") || sessionFile.Contains("/"))
                    return sessionFile;
                return GetLogFolderPath(appPath) + sessionFile;
            }

            public static void UpdateFilesForPauseBackup(string appPath, bool isScheduled)
            {
                WriteintoUTF8file(appPath, PauseFileName(isScheduled), "1", true);
            }

            public static void UpdateFilesForResumeBackup(string appPath, bool isScheduled)
            {
                WriteintoUTF8file(appPath, PauseFileName(isScheduled), "0", true);
            }

            /// <summary>Writes "3" into every backup (or restore) terminate file of the app folder.</summary>
            public static void UpdateFilesForStopBackup(bool isBackup, string profileName, string appPath)
            {
                string prefix = isBackup ? "backup_term_" : "restore_term_";
                if (!Directory.Exists(appPath))
                    return;
                foreach (string file in Directory.GetFiles(appPath, prefix + "*.txt"))
                {
                    WriteintoUTF8file(appPath, Path.GetFileName(file), "3", true);
                }
            }

            public static bool WriteintoUTF8file(string path, string fileName, string data, bool overwrite)
            {
                try
                {
                    Util.CreateDirStructure(path);
                    if (overwrite)
                        File.WriteAllText(Path.Combine(path, fileName), data, Encoding.UTF8);
                    else
                        File.AppendAllText(Path.Combine(path, fileName), data, Encoding.UTF8);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public static string ReadLogFile(string filePath, char separator, long maxLength, int encoding)
            {
                return new Util(CurrentUserData.AppPath, CurrentUserData.ExePath).ReadLogFile(filePath, separator, maxLength, encoding);
            }

            /// <summary>True when a file can be created in the folder.</summary>
            public static bool ChkforWriteAccess_Folder(string folderPath)
            {
                try
                {
                    string probe = Path.Combine(folderPath, Guid.NewGuid().ToString("N") + ".tmp");
                    File.WriteAllText(probe, string.Empty);
                    File.Delete(probe);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            private static string PauseFileName(bool isScheduled)
            {
                return isScheduled ? "backup_pause_sch.txt" : "backup_pause.txt";
            }
        }
    }
}
