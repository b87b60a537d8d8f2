using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using IDComponent.Utility;

namespace IDComponent.LDB
{
    /// <summary>The local backup catalogues in use, one for each profile and account.</summary>
    public partial class ManageDBWrapper
    {
        private static readonly ManageDBWrapper instance = new ManageDBWrapper();
        private readonly HashSet<string> managers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static ManageDBWrapper Instance
        {
            get { return instance; }
        }

        private ManageDBWrapper()
        {
        }

        /// <summary>Registers the catalogue of the account for the profile; false when it was known.</summary>
        public bool AddDBManager(string profileName, string userName)
        {
            lock (managers)
            {
                return managers.Add(profileName + "\\" + userName);
            }
        }
    }

    /// <summary>Operations on the local backup catalogue.</summary>
    public abstract class EVSLDBOPerations
    {
        /// <summary>
        /// Runs one catalogue operation; "search" writes to outputFile the path (behind one
        /// leading separator) of each backed-up item named pattern in folder, at most
        /// search.nMaxLimit when set, and stops early when the terminate file holds "3".
        /// </summary>
        public abstract bool DB_GetDatabaseOperations(string appPath, string userName, string folder, string terminateFile, string localTemp,
            string outputFile, string pattern, string operation, string portablePath, GlobalType.SearchMethods search, string extra);
    }

    /// <summary>The catalogue of a local (portable drive) backup: the backed-up files themselves.</summary>
    public class PortableEVSLDBOPerations : EVSLDBOPerations
    {
        private string appPath, exePath, profileUser, drive;

        private PortableEVSLDBOPerations(string appPath, string exePath, string profileUser, string drive)
        {
            this.appPath = appPath;
            this.exePath = exePath;
            this.profileUser = profileUser;
            this.drive = drive;
        }

        public static EVSLDBOPerations GetPortableLDBObject(string appPath, string exePath, string profileUser, string drive)
        {
            return new PortableEVSLDBOPerations(appPath, exePath, profileUser, drive);
        }

        public override bool DB_GetDatabaseOperations(string appPath, string userName, string folder, string terminateFile, string localTemp,
            string outputFile, string pattern, string operation, string portablePath, GlobalType.SearchMethods search, string extra)
        {
            try
            {
                if (operation != "search")
                    return false;
                string name = pattern.Trim('"', '\'');
                string root = portablePath.TrimEnd('\\') + "\\";
                string dir = root + Util.ConvertToWinPath(folder).Trim('\\');
                StringBuilder found = new StringBuilder();
                if (Directory.Exists(dir))
                {
                    int nFound = 0;
                    foreach (string file in Directory.GetFiles(dir, name))
                    {
                        string term = string.Empty;
                        if (File.Exists(appPath + terminateFile))
                            term = File.ReadAllText(appPath + terminateFile).Trim();
                        if (term == "3" || (search.nMaxLimit > 0 && nFound >= search.nMaxLimit))
                            break;
                        found.Append("\\").Append(file.Substring(root.Length)).Append("\r\n");
                        nFound++;
                    }
                }
                Util.CreateDirStructure(Path.GetDirectoryName(outputFile));
                File.WriteAllText(outputFile, found.ToString().TrimEnd('\r', '\n'), Encoding.Default);
                return true;
            }
            catch (Exception ex)
            {
                new Util(this.appPath, exePath).Write_Trace("Error in PortableEVSLDBOPerations.DB_GetDatabaseOperations: " + ex.Message);
                return false;
            }
        }
    }
}
