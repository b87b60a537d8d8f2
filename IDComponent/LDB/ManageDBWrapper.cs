using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IDComponent.AppResource;
using IDComponent.Utility;
using SqliteDatabase;

namespace IDComponent.LDB
{
    /// <summary>
    /// The service's work on an account's local backup catalogue, over SqliteDatabase's
    /// DatabaseInterface: the master database IBCOMMON\user\LDB\user and the change journals
    /// (*.ibt) written beside it.
    /// </summary>
    public partial class ManageDBWrapper
    {
        /// <summary>Folder of the account's catalogue, ending in a separator.</summary>
        public static string GetDBPath(string localPath, string userName)
        {
            return localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\" + userName + @"\LDB\";
        }

        /// <summary>
        /// Merges the waiting journals of the account into its master catalogue (creating the
        /// master when missing). False when the merge failed.
        /// </summary>
        public bool MergeJournals(string localPath, string userName, int cdp)
        {
            string dbPath = GetDBPath(localPath, userName);
            Util.CreateDirStructure(dbPath);
            string dir = dbPath.Replace('\\', Path.DirectorySeparatorChar);
            if (!Directory.GetFiles(dir).Any(f => Path.GetFileName(f).Contains(".ibt")))
                return true;
            DatabaseInterface db = new DatabaseInterface(dir, userName, localPath);
            int error = 0;
            db.InitializeDataBase(ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), dir, userName, 1, ref error);
            db.CloseDatabase();
            return db.CleanupDataBase(userName, dir, userName, cdp);
        }

        /// <summary>Builds the account's catalogue again from its local (portable) backup folder; termFile
        /// starts as "0", and "2" written into it stops the walk.</summary>
        public bool RecreateFromPortable(string localPath, string userName, string portablePath, string termFile)
        {
            string dir = GetDBPath(localPath, userName).Replace('\\', Path.DirectorySeparatorChar);
            Util.CreateDirStructure(dir);
            File.WriteAllText(termFile, "0");
            int error = 0;
            DatabaseInterface db = new DatabaseInterface(dir, userName, localPath);
            return db.ReCreateDataBase(userName, dir, portablePath, userName, termFile, ref error);
        }
    }
}
