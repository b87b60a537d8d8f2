/*
 * Runs two endless background loops for every logged-in profile, each started with the service
 * guid. The utility loop runs every six hours and copies the common logs and the user's set files
 * to the local backup drive, copying only files that are new or changed. The thumbnail loop runs
 * every thirty minutes. It collects the images of every backup set whose thumbnail is missing or
 * older than the image and writes them as "local<<server" lines to a list file. It then runs the
 * thumbnail exe on that list and deletes the list afterwards. Both loops wait one minute before
 * their first round.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using IDComponent.Utility;

namespace BrimeRel
{
    /// <summary>
    /// Background jobs of the service for each logged-in profile: the utility backup (the user's
    /// session logs and backup set files copied to the local backup location) and the thumbnail
    /// backup (ThumbnailsGen makes thumbnails of the new images of every backup set).
    /// </summary>
    internal class UtilityLogThumbBackup
    {
        /// <summary>
        /// These values are in milliseconds because they go to Thread.Sleep and
        /// Process.WaitForExit.
        /// </summary>
        private const int FIRSTRUNDELAY = 60000;             // 1 minute after the service starts
        private const int THUMBINTERVAL = 30 * 60 * 1000;    // every 30 minutes
        private const int UTILITYINTERVAL = 6 * 60 * 60 * 1000; // every 6 hours
        /// <summary>
        /// The thumbnail exe is killed if it has not finished within 30 minutes.
        /// </summary>
        private const int THUMBGENTIMEOUT = 30 * 60 * 1000;
        internal const string THUMBFOLDER = "Thumbnails";
        /// <summary>
        /// These entries are lower case because the extension is lowered before the lookup.
        /// </summary>
        private static readonly string[] IMAGEEXTENSIONS = new string[] { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" };

        private string strLocalPath = string.Empty;
        private string strExePath = string.Empty;
        private string IBCOMMON = string.Empty;
        private string IBWINIDRIVEINI = string.Empty;
        private string ELMERAIDRIVE = string.Empty;
        private Util objUtil;

        public UtilityLogThumbBackup(string localPath, string exePath)
        {
            strLocalPath = localPath;
            strExePath = exePath;
            objUtil = new Util(localPath, exePath);
            IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
            IBWINIDRIVEINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            ELMERAIDRIVE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
        }

        #region Utility backup
        /// <summary>Copies logs and set files of each profile to the local backup location, every 6 hours.</summary>
        public void StartUtilityBackup(string guid)
        {
            try
            {
                Thread.Sleep(FIRSTRUNDELAY);
                // The guid never changes inside the loop, so the loop either never runs or repeats
                // until an exception. An exception leaves the loop, and the thread ends after
                // logging it.
                while (guid.ToLowerInvariant() == "brimerel")
                {
                    foreach (KeyValuePair<string, string> user in objUtil.GetLoggedInProfileUsers())
                    {
                        UtilityBackup(user.Value);
                    }
                    Thread.Sleep(UTILITYINTERVAL);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in StartUtilityBackup->" + ex.ToString());
            }
        }

        /// <summary>
        /// Copies IBCOMMON\LOGS and the user's set files (Backupset.xml, *_bkpdata.txt) to
        /// "&lt;PortableDrive root&gt;StrPortablePath\user\IBCOMMON\" when a local backup drive is set.
        /// </summary>
        internal bool UtilityBackup(string userName)
        {
            try
            {
                string drive = string.Empty;
                objUtil.ReadUserProfile(strLocalPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "PortableDrive", ref drive);
                // An empty root means no local backup drive is set, and the method returns false
                // without logging.
                string root = Util.GetLocalBackupDrive(drive);
                if (string.IsNullOrEmpty(root))
                    return false;
                // The destination is root + StrPortablePath + "\" + user + "\" + IBCOMMON + "\",
                // which mirrors the local IBCOMMON layout under the account's folder.
                string dest = root + IDComponent.AppResource.ResourceDictionary.Resources.GetResource("StrPortablePath") + "\\" + userName + "\\" + IBCOMMON + "\\";
                // If the drive is set but not mounted, the run is logged and reported as failed
                // before any folder is created.
                if (!Directory.Exists(root))
                {
                    objUtil.Write_Trace("UtilityBackup: local backup drive " + drive + " not found.");
                    return false;
                }
                // The logs come from the common LOGS folder rather than a per-user one and are
                // copied for each user in turn.
                CopyFiles(strLocalPath + IBCOMMON + "\\LOGS\\", dest + "LOGS\\", "*");
                CopyFiles(strLocalPath + IBCOMMON + "\\" + userName + "\\", dest, "Backupset.xml");
                CopyFiles(strLocalPath + IBCOMMON + "\\" + userName + "\\", dest, "*_bkpdata.txt");
                return true;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in UtilityBackup: " + ex.Message);
                return false;
            }
        }

        private void CopyFiles(string sourceDir, string destDir, string pattern)
        {
            // A missing source folder is skipped without creating the destination.
            if (!Directory.Exists(sourceDir))
                return;
            Util.CreateDirStructure(destDir);
            foreach (string file in Directory.GetFiles(sourceDir, pattern))
            {
                string target = destDir + Path.GetFileName(file);
                // A file is copied only when the target is missing or the source was written
                // later. For example, an unchanged log is skipped on every six-hour round.
                if (!File.Exists(target) || File.GetLastWriteTime(file) > File.GetLastWriteTime(target))
                    File.Copy(file, target, true);
            }
        }
        #endregion

        #region Thumbnail backup
        /// <summary>Makes thumbnails of new images for each profile, every 30 minutes.</summary>
        public void StartThumbBackup(string guid)
        {
            try
            {
                Thread.Sleep(FIRSTRUNDELAY);
                while (guid.ToLowerInvariant() == "brimerel")
                {
                    foreach (KeyValuePair<string, string> user in objUtil.GetLoggedInProfileUsers())
                    {
                        ThumbBackup(user.Value);
                    }
                    Thread.Sleep(THUMBINTERVAL);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in StartThumbBackup->" + ex.ToString());
            }
        }

        /// <summary>
        /// Lists the images of the user's backup sets that have no thumbnail yet (or changed
        /// since) and runs ThumbnailsGen on them; the thumbnails go under IBCOMMON\user\Thumbnails.
        /// Returns the number of images listed.
        /// </summary>
        internal int ThumbBackup(string userName)
        {
            string listFile = string.Empty;
            try
            {
                // Thumbnails are stored under this root at the image's server path.
                string destRoot = strLocalPath + IBCOMMON + "\\" + userName + "\\" + THUMBFOLDER;
                List<string> sets = new List<string>();
                // The sets of every BackupSetType value are read into the same list through ref.
                foreach (int type in Enum.GetValues(typeof(BackupSetType)))
                    objUtil.ReadXMLBackupset(userName, ref sets, type);

                List<string> lines = new List<string>();
                foreach (string set in sets)
                {
                    List<string> content = new List<string>();
                    objUtil.ReadBackupSetContent(set, userName, ref content);
                    foreach (string image in GetImages(content))
                    {
                        // For example, "C:\a\b.jpg" becomes "/C/a/b.jpg", and its thumbnail is
                        // expected at destRoot + ConvertToWinPath of that + "_THTIN". An image
                        // that is newer than its thumbnail is listed again.
                        string dest = ToServerPath(image);
                        string thumb = destRoot + Util.ConvertToWinPath(dest) + "_THTIN";
                        if (!File.Exists(thumb) || File.GetLastWriteTime(image) > File.GetLastWriteTime(thumb))
                            lines.Add(image + "<<" + dest);
                    }
                }
                // Distinct drops repeats when the same image is in more than one set, so the exe
                // gets each image once.
                lines = lines.Distinct().ToList();
                // When nothing is new, no list file is written and no process is started. Because
                // listFile is still empty, the finally block deletes nothing.
                if (lines.Count == 0)
                    return 0;

                // listFile is set before the write, so a failed write still leads the finally
                // block to try to delete it.
                listFile = strLocalPath + IBCOMMON + "\\" + userName + "\\thumblist.txt";
                File.WriteAllLines(listFile, lines, Encoding.Unicode);
                objUtil.Write_Trace("ThumbBackup: " + lines.Count + " image(s) of " + userName + " sent to ThumbnailsGen.");
                string exe = strExePath + IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ThumbnailExe");
                // The arguments are the quoted list file, the quoted thumbnail root, the Id
                // resource, and "true" or "false" for whether the user is on a dedup server.
                ProcessStartInfo psi = new ProcessStartInfo(exe, "\"" + listFile + "\" \"" + destRoot + "\" " + IDComponent.AppResource.ResourceDictionary.Resources.GetResource("Id") + " " + (UtilDedup.Instance.IsDedupServerUser(userName) ? "true" : "false"))
                {
                    CreateNoWindow = true,
                    UseShellExecute = false
                };
                using (Process p = Process.Start(psi))
                {
                    // After the timeout the process is killed. The listed count is returned either
                    // way, whether or not the exe finished.
                    if (!p.WaitForExit(THUMBGENTIMEOUT))
                        p.Kill();
                }
                return lines.Count;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in ThumbBackup: " + ex.Message);
                return 0;
            }
            finally
            {
                // The list is removed after every run, whether it ended normally, timed out or
                // threw.
                if (!string.IsNullOrEmpty(listFile))
                    Util.DeleteFileEx(listFile);
            }
        }

        /// <summary>The image files of the set's paths; folders are searched with their subfolders.</summary>
        private IEnumerable<string> GetImages(List<string> content)
        {
            foreach (string item in content)
            {
                string path = item.Trim();
                if (Directory.Exists(path))
                {
                    IEnumerable<string> files;
                    try
                    {
                        // Listing is recursive. A folder that cannot be listed is logged and only
                        // that entry is skipped.
                        files = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
                    }
                    catch (Exception ex)
                    {
                        objUtil.Write_Trace("ThumbBackup: can't list " + path + ": " + ex.Message);
                        continue;
                    }
                    foreach (string file in files.Where(IsImage))
                        yield return file;
                }
                else if (File.Exists(path) && IsImage(path))
                {
                    yield return path;
                }
            }
        }

        private static bool IsImage(string path)
        {
            // A path without an extension gives "", which is not in the list.
            return IMAGEEXTENSIONS.Contains(Path.GetExtension(path).ToLowerInvariant());
        }

        /// <summary>Server form of a local path: "C:\a\b.jpg" gives "/C/a/b.jpg".</summary>
        private static string ToServerPath(string path)
        {
            // For "C:\a\b.jpg", the replacements give "C:/a/b.jpg" and then "C/a/b.jpg", and the
            // prefix gives "/C/a/b.jpg". A path that already starts with a separator keeps it
            // without another "/".
            string server = path.Replace('\\', '/').Replace(":", string.Empty);
            return server.StartsWith("/") ? server : "/" + server;
        }
        #endregion
    }
}
