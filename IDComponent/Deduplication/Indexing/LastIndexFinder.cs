using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace IDComponent.Deduplication.Indexing
{
    /// <summary>
    /// The last file index of a dedup account. The backup engine (resource EngineExe, beside the
    /// running program) is run with an argument file (optype=lastindex, username, outputlog) and
    /// writes FileIndexNumber=... and ServerDBRecreationTime=... lines to the output log, the
    /// profile's FilePath under the data path.
    /// </summary>
    public class LastIndexFinder
    {
        private const int ENGINETIMEOUT = 5 * 60 * 1000;

        /// <summary>The engine's answer file, relative to the profile's folder under the data path.</summary>
        public string FilePath
        {
            get { return "IDTEMP" + Path.DirectorySeparatorChar + "lastindex.txt"; }
        }

        /// <summary>Runs the engine for the user; its answer goes to the profile's FilePath.</summary>
        public bool ExecuteLastIndexCommand(string userName, string profileName)
        {
            string outFile = Util.GetAppDataPath() + profileName + Path.DirectorySeparatorChar + FilePath;
            Util.CreateDirStructure(Path.GetDirectoryName(outFile.Replace('\\', Path.DirectorySeparatorChar)));
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourceDictionary.Resources.GetResource("EngineExe"));
            string argsFile = outFile + ".args";
            File.WriteAllLines(argsFile, new[] { "optype=lastindex", "username=" + userName, "outputlog=" + outFile });
            using (Process p = Process.Start(new ProcessStartInfo(exe, "\"" + argsFile + "\"") { UseShellExecute = false, CreateNoWindow = true }))
            {
                if (!p.WaitForExit(ENGINETIMEOUT))
                {
                    p.Kill();
                    return false;
                }
                return p.ExitCode == 0;
            }
        }

        /// <summary>Reads the index number and the server database recreation time from the answer file.</summary>
        public void GetLastIndexNumber(string file, out string indexNumber, out string recreationTime)
        {
            indexNumber = string.Empty;
            recreationTime = string.Empty;
            if (!File.Exists(file))
                return;
            foreach (string line in File.ReadAllLines(file))
            {
                int pos = line.IndexOf('=');
                if (pos <= 0)
                    continue;
                string key = line.Substring(0, pos).Trim();
                if (key == "FileIndexNumber")
                    indexNumber = line.Substring(pos + 1).Trim();
                else if (key == "ServerDBRecreationTime")
                    recreationTime = line.Substring(pos + 1).Trim();
            }
        }

        /// <summary>Starts a fresh index (FileIndexNumber 0, stamped with the time) when the user has none stored.</summary>
        public void FindLastIndexAndSave(string userName)
        {
            Util objUtil = new Util(Util.GetLocalPath(), AppDomain.CurrentDomain.BaseDirectory);
            string userDir = Util.GetLocalPath() + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\" + userName + "\\";
            string IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            string ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            string sIndex = string.Empty;
            objUtil.ReadUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "FileIndexNumber", ref sIndex);
            if (string.IsNullOrEmpty(sIndex))
            {
                objUtil.WriteUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "FileIndexNumber", "0");
                objUtil.WriteUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "ServerDBRecreationTime", Util.DatetimeToLong(DateTime.Now).ToString());
            }
        }
    }
}
