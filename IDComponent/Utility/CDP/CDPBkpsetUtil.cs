/*
 * Keeps one process-wide dictionary of CDP sets, replaced as a whole by RefreshCDPDictionary and
 * handed out only as copies. The refresh builds the new dictionary without the lock and swaps the
 * reference under it, so a reader gets the old or the new sets, never a half-built dictionary.
 * When CDPCHECKED is not "1" the dictionary becomes empty. If reading throws, the error is traced
 * and the sets read before it still replace the old dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IDComponent.AppResource;

namespace IDComponent.Utility.CDP
{
    /// <summary>
    /// The backup sets under continuous data protection: the default set of each logged-in
    /// profile while CDPCHECKED is "1" in the common ini. Keyed by profile name.
    /// </summary>
    public class CDPBkpsetUtil
    {
        private static readonly CDPBkpsetUtil instance = new CDPBkpsetUtil();
        private readonly object lockObj = new object();
        /// <summary>
        /// Case-insensitive keys; CDPBackupsets passes the same comparer to its copies.
        /// </summary>
        private Dictionary<string, CDPBackupset> cdpSets = new Dictionary<string, CDPBackupset>(StringComparer.InvariantCultureIgnoreCase);

        public static CDPBkpsetUtil Instance
        {
            get { return instance; }
        }

        /// <summary>A copy of the current CDP sets.</summary>
        public Dictionary<string, CDPBackupset> CDPBackupsets
        {
            get
            {
                lock (lockObj)
                {
                    // Only the dictionary is copied; the CDPBackupset objects and their Paths
                    // lists are shared with the stored ones.
                    return new Dictionary<string, CDPBackupset>(cdpSets, StringComparer.InvariantCultureIgnoreCase);
                }
            }
        }

        /// <summary>Reads the CDP sets again from the ini and the backup set files.</summary>
        public void RefreshCDPDictionary()
        {
            string localPath = Util.GetLocalPath();
            Util objUtil = new Util(localPath, string.Empty);
            Dictionary<string, CDPBackupset> sets = new Dictionary<string, CDPBackupset>(StringComparer.InvariantCultureIgnoreCase);
            try
            {
                string cdpChecked = string.Empty;
                objUtil.ReadUserProfile(localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "CDPCHECKED", ref cdpChecked);
                if (cdpChecked == "1")
                {
                    foreach (KeyValuePair<string, string> user in objUtil.GetLoggedInProfileUsers())
                    {
                        // The set name is the fixed prefix plus the profile name after
                        // Util.StripSpecialChars.
                        string setName = "Default BackupSet_" + Util.StripSpecialChars(user.Key);
                        List<string> content = new List<string>();
                        objUtil.ReadBackupSetContent(setName, user.Value, ref content);
                        // Profile names differing only in case share one key, the later one
                        // winning.
                        sets[user.Key] = new CDPBackupset { ProfileName = user.Key, UserName = user.Value, BackupSetName = setName, Paths = content };
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in CDPBkpsetUtil.RefreshCDPDictionary: " + ex.Message);
            }
            lock (lockObj)
            {
                cdpSets = sets;
            }
        }
    }

    public class CDPBackupset
    {
        public string ProfileName { get; set; }
        public string UserName { get; set; }
        public string BackupSetName { get; set; }
        public List<string> Paths { get; set; }
    }
}
