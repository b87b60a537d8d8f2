/*
 * Caches, in one process-wide instance, the lowercase names of account folders under IBCOMMON
 * whose server INI marks them as dedup. The set is built on the first lookup, under the lock.
 * UpdateUsersInfo builds a fresh set outside the lock and then swaps it in, so a reader never sees
 * a half-filled set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IDComponent.AppResource;

namespace IDComponent.Utility
{
    /// <summary>
    /// Which accounts back up to a dedup server: the IsDedupServer key ("1") of each account's
    /// server INI under the local path. IsDedupServer is the flag of the signed-in account.
    /// </summary>
    public partial class UtilDedup
    {
        private static readonly UtilDedup instance = new UtilDedup();
        private readonly object lockObj = new object();
        private HashSet<string> dedupUsers;

        public static UtilDedup Instance
        {
            get { return instance; }
        }

        public bool IsDedupServer { get; set; }

        public bool IsDedupServerUser(string username)
        {
            if (string.IsNullOrEmpty(username))
                return false;
            lock (lockObj)
            {
                if (dedupUsers == null)
                {
                    dedupUsers = ReadUsersInfo();
                }
                // Trimming and lowercasing match the lowercase folder names stored by
                // ReadUsersInfo, so " Bob " finds a folder named "BOB".
                return dedupUsers.Contains(username.Trim().ToLowerInvariant());
            }
        }

        /// <summary>Reads the accounts' server INI files again, after a sign-in changed.</summary>
        public void UpdateUsersInfo()
        {
            HashSet<string> users = ReadUsersInfo();
            lock (lockObj)
            {
                dedupUsers = users;
            }
        }

        private static HashSet<string> ReadUsersInfo()
        {
            HashSet<string> users = new HashSet<string>();
            try
            {
                string commonDir = Util.GetLocalPath() + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\";
                if (!Directory.Exists(commonDir))
                    return users;
                Util util = new Util(Util.GetLocalPath(), string.Empty);
                // An exception partway through keeps the accounts read so far. A missing IBCOMMON
                // folder gives an empty set, so no user counts as dedup.
                foreach (string dir in Directory.GetDirectories(commonDir))
                {
                    string user = Path.GetFileName(dir);
                    string value = string.Empty;
                    util.ReadUserProfile(commonDir + user + @"\", ResourceDictionary.Resources.GetResource("IBWINSERVERINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "IsDedupServer", ref value);
                    // The value is compared exactly as returned, with no trimming here; only "1"
                    // counts.
                    if (value == "1")
                        users.Add(user.ToLowerInvariant());
                }
            }
            catch (Exception)
            { }
            return users;
        }
    }
}
