using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using IDComponent.AppResource;
using System.Xml.Linq;
using Microsoft.Win32;

namespace IDComponent.Utility
{
    /// <summary>
    /// Members of Util that the service (BrimeRel) calls: service trace, session logs, files,
    /// dates, the logged-in profiles, processes, registry and string packing.
    /// </summary>
    public partial class Util
    {
        private const string PROFILENAMESFILE = "ProfileNames.txt";
        private const string DATEFORMAT = "MM-dd-yyyy H:mm:ss";

        /// <summary>The local data path this object works on.</summary>
        public string APPDATA_PATH
        {
            get { return m_localPath; }
        }

        #region Paths
        /// <summary>The product's data folder of the user, the same as GetLocalPath.</summary>
        public static string GetAppDataPath()
        {
            return GetLocalPath();
        }

        /// <summary>Full form of a path: a leading \\?\ (or \\?\UNC\) is taken off.</summary>
        public static string GetLongPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            if (path.StartsWith(@"\\?\UNC\"))
                return @"\\" + path.Substring(8);
            if (path.StartsWith(@"\\?\"))
                return path.Substring(4);
            return path;
        }

        /// <summary>Path with the \\?\ prefix that lifts the length limit for Windows calls.</summary>
        public static string GetShortPath(string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith(@"\\?\") || Path.DirectorySeparatorChar != '\\')
                return path;
            if (path.StartsWith(@"\\"))
                return @"\\?\UNC\" + path.Substring(2);
            return @"\\?\" + path;
        }

        public static bool FileExists(string path)
        {
            try
            {
                return File.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Deletes the file, clearing a read-only flag first; true when it is gone.</summary>
        public static bool DeleteFileEx(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
                return !File.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Removes characters that can't stand in a file or folder name.</summary>
        public static string StripSpecialChars(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            char[] invalid = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
            return new string(name.Where(c => !invalid.Contains(c) && !char.IsControl(c)).ToArray());
        }

        /// <summary>
        /// The root of the local backup on the drive the user chose (PortableDrive, a job's drive),
        /// ending in a backslash: a drive letter ("E", "E:") gives "E:\", a rooted folder is itself.
        /// Empty when no drive is set.
        /// </summary>
        public static string GetLocalBackupDrive(string drive)
        {
            if (string.IsNullOrEmpty(drive))
                return string.Empty;
            string root = drive.Trim().TrimEnd('\\', '/', ':');
            return (root.Length == 1 && char.IsLetter(root[0]) ? root + ":" : root) + @"\";
        }

        /// <summary>Profile name as the folders of the product hold it.</summary>
        public static string GetUpdatedProfileName(string profileName)
        {
            return StripSpecialChars(profileName ?? string.Empty).Trim();
        }
        #endregion

        #region Files and logs
        /// <summary>
        /// Writes text to dirPath+fileName, appending when append is set, else replacing the
        /// file. With newLine a line break follows the text. When maxSize is above 0 and the file
        /// has grown past it, the file is started again.
        /// </summary>
        public bool File_WriteAppend(string dirPath, string fileName, string text, bool append, bool newLine, int maxSize, Encoding encoding)
        {
            try
            {
                CreateDirStructure(dirPath);
                string file = dirPath + fileName;
                if (append && maxSize > 0 && File.Exists(file) && new FileInfo(file).Length > maxSize)
                    append = false;
                using (StreamWriter writer = new StreamWriter(file, append, encoding))
                {
                    writer.Write(text);
                    if (newLine)
                        writer.WriteLine();
                }
                return true;
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.File_WriteAppend: " + ex.Message);
                return false;
            }
        }

        /// <summary>Replaces dirPath+fileName with text.</summary>
        public bool WriteFile(string dirPath, string fileName, string text, Encoding encoding)
        {
            return File_WriteAppend(dirPath, fileName, text, false, false, 0, encoding);
        }

        /// <summary>
        /// Reads a UTF-8 file into content; maxLines above 0 keeps only its last lines.
        /// </summary>
        public bool ReadUTF8file(string dirPath, string fileName, ref string content, int maxLines)
        {
            try
            {
                string file = dirPath + fileName;
                if (!File.Exists(file))
                    return false;
                string[] lines = File.ReadAllLines(file, Encoding.UTF8);
                if (maxLines > 0 && lines.Length > maxLines)
                    lines = lines.Skip(lines.Length - maxLines).ToArray();
                content = string.Join(Environment.NewLine, lines);
                return true;
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.ReadUTF8file: " + ex.Message);
                return false;
            }
        }

        /// <summary>Appends a time-stamped line to the service trace (resource ServiceTraceFileName).</summary>
        public void WriteServiceTrace(string status)
        {
            try
            {
                string dir = m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\";
                string line = string.Format("[{0}] - {1}", DateTime.Now.ToString(DATEFORMAT), status);
                lock (traceLock)
                {
                    File_WriteAppend(dir, ResourceDictionary.Resources.GetResource("ServiceTraceFileName"), line, true, true, 1024 * 1024, Encoding.Unicode);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>Message, type and stack of an exception as one trace text.</summary>
        public string FormatExceptionData(Exception ex)
        {
            if (ex == null)
                return string.Empty;
            return "Exception: " + ex.GetType().Name + " - " + ex.Message + Environment.NewLine + ex.StackTrace;
        }

        /// <summary>
        /// Gives a new session log file name, "LOGS\yyyy-MM-dd_HH-mm-ss-fff.txt" under the
        /// profile's folder, in logFile.
        /// </summary>
        public static void CreateTimeStampFile(ref string logFile)
        {
            logFile = GetLocalPath() + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\LOGS\" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff") + ".txt";
        }

        /// <summary>
        /// Appends a line to a session log: type 0 writes the message as a heading, 1 a success,
        /// 2 an error, others plain information.
        /// </summary>
        public void Write_Log(string logFile, string message, int type)
        {
            Write_Log(logFile, new string[] { message }, type);
        }

        /// <summary>Appends the messages, a line each as Write_Log writes one, in one write.</summary>
        public void Write_Log(string logFile, IEnumerable<string> messages, int type)
        {
            try
            {
                if (string.IsNullOrEmpty(logFile))
                    return;
                string tag = type == 0 ? string.Empty : type == 1 ? "[SUCCESS] " : type == 2 ? "[ERROR] " : "[INFO] ";
                StringBuilder lines = new StringBuilder();
                foreach (string message in messages)
                    lines.AppendLine(type == 0 ? message : string.Format("[{0}] {1}{2}", DateTime.Now.ToString(DATEFORMAT), tag, message));
                CreateDirStructure(Path.GetDirectoryName(logFile.Replace('\\', Path.DirectorySeparatorChar)));
                lock (traceLock)
                {
                    File.AppendAllText(logFile, lines.ToString(), Encoding.Unicode);
                }
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.Write_Log: " + ex.Message);
            }
        }
        #endregion

        #region Dates
        /// <summary>Now, in the product's date text "MM-dd-yyyy H:mm:ss".</summary>
        public string FormatDate()
        {
            return DateTime.Now.ToString(DATEFORMAT, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Parses a date written by FormatDate; other forms are tried as well.</summary>
        public DateTime GetDate(string date)
        {
            DateTime value;
            if (DateTime.TryParseExact(date, DATEFORMAT, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out value))
                return value;
            return DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture);
        }
        #endregion

        #region Profiles
        /// <summary>
        /// The profiles whose user is logged in to the app, as profile name to account user name
        /// (AppProfileUser and UserName of the common ini).
        /// </summary>
        public Dictionary<string, string> GetLoggedInProfileUsers()
        {
            Dictionary<string, string> users = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            try
            {
                string ibcommon = ResourceDictionary.Resources.GetResource("IBCOMMON");
                string ini = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
                string section = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
                string profile = string.Empty, user = string.Empty;
                ReadUserProfile(m_localPath + ibcommon + @"\", ini, section, "AppProfileUser", ref profile);
                ReadUserProfile(m_localPath + ibcommon + @"\", ini, section, "UserName", ref user);
                if (!string.IsNullOrEmpty(profile) && !string.IsNullOrEmpty(user))
                    users[profile.Trim()] = user.Trim();
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.GetLoggedInProfileUsers: " + ex.Message);
            }
            return users;
        }

        /// <summary>Reads the profile names the service runs schedules for (IBCOMMON\ProfileNames.txt).</summary>
        public void ReadProfileNames(ref List<string> profiles)
        {
            try
            {
                string file = m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\" + PROFILENAMESFILE;
                if (File.Exists(file))
                    profiles.AddRange(File.ReadAllLines(file, Encoding.Unicode).Select(x => x.Trim()).Where(x => x.Length > 0));
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.ReadProfileNames: " + ex.Message);
            }
        }

        /// <summary>Writes the profiles of the logged-in users to the profile names file.</summary>
        public void WriteProfileNames()
        {
            try
            {
                List<string> profiles = GetLoggedInProfileUsers().Keys.ToList();
                if (profiles.Count > 0)
                    WriteFile(m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\", PROFILENAMESFILE, string.Join(Environment.NewLine, profiles), Encoding.Unicode);
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.WriteProfileNames: " + ex.Message);
            }
        }

        /// <summary>Writes key=value to the account's server ini (IBCOMMON\user\IBWINSERVERINI).</summary>
        public void WriteUserServerProfile(string key, string value, string userName)
        {
            WriteUserProfile(m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\" + userName + @"\", ResourceDictionary.Resources.GetResource("IBWINSERVERINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), key, value);
        }
        #endregion

        #region Processes
        /// <summary>
        /// True when a process of that exe name runs. With bKill set the processes found are ended:
        /// the callers that pass true stop the program that way (before starting it again).
        /// </summary>
        public static bool IsExeRunning(string exeName, bool bKill)
        {
            bool running = false;
            try
            {
                string name = Path.GetFileNameWithoutExtension(exeName);
                List<Process> found = Process.GetProcessesByName(name).ToList();
                // Programs run by mono (mono-sgen) or a script's interpreter show under its name;
                // their command line names the exe, maybe by a path with backslashes.
                foreach (Process p in Process.GetProcesses())
                {
                    try
                    {
                        string cmdline = File.ReadAllText("/proc/" + p.Id + "/cmdline");
                        if (cmdline.Split('\0').Any(a => Path.GetFileName(a.Replace('\\', '/')).Equals(exeName, StringComparison.OrdinalIgnoreCase)))
                            found.Add(p);
                    }
                    catch (Exception)
                    { }
                }
                foreach (Process p in found)
                {
                    running = true;
                    if (bKill)
                    {
                        try { p.Kill(); }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception)
            { }
            return running;
        }

        /// <summary>True while another process holds the named mutex (a running background app).</summary>
        public bool IsBackGroundRunning(string mutexName)
        {
            try
            {
                bool createdNew;
                using (Mutex m = new Mutex(false, mutexName, out createdNew))
                {
                    if (createdNew)
                        return false;
                    if (m.WaitOne(0, false))
                    {
                        m.ReleaseMutex();
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Registry
        private static RegistryKey GetHive(string hive)
        {
            switch (hive.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE": return Registry.LocalMachine;
                case "HKEY_CURRENT_USER": return Registry.CurrentUser;
                case "HKEY_USERS": return Registry.Users;
                case "HKEY_CLASSES_ROOT": return Registry.ClassesRoot;
                default: return null;
            }
        }

        /// <summary>The value under hive\key, or null when it or the key is missing.</summary>
        public static object ReadFromRegistry(string hive, string key, string name)
        {
            try
            {
                RegistryKey root = GetHive(hive);
                if (root == null)
                    return null;
                using (RegistryKey sub = root.OpenSubKey(key))
                {
                    return sub == null ? null : sub.GetValue(name);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region String packing
        /// <summary>GZip of the UTF-8 text, as base64.</summary>
        public static string CompressString(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    gz.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>Undoes CompressString; false (result untouched) when text is not such a string.</summary>
        public static bool DecompressString(string text, ref string result)
        {
            try
            {
                byte[] data = Convert.FromBase64String(text);
                using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
                using (StreamReader reader = new StreamReader(gz, Encoding.UTF8))
                {
                    result = reader.ReadToEnd();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Backup sets
        private const string BACKUPSETXML = "Backupset.xml";

        private string UserFolder(string userName)
        {
            return m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\" + userName.Trim() + @"\";
        }

        private XDocument LoadBackupsetXml(string userName)
        {
            string file = UserFolder(userName) + BACKUPSETXML;
            if (File.Exists(file))
            {
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    return XDocument.Load(fs);
            }
            return new XDocument(new XElement("backupsets"));
        }

        /// <summary>
        /// File name (without extension) of a backup set's files in the user's folder; the full
        /// path when fullPath is set.
        /// </summary>
        public string GetBackupsetFilename(string backupSetName, string userName, bool fullPath)
        {
            string name = StripSpecialChars(backupSetName);
            return fullPath ? UserFolder(userName) + name : name;
        }

        /// <summary>Records the set with its type (and this object's profile) in Backupset.xml.</summary>
        public bool WriteBackupSetXML(string backupSetName, string userName, BackupSetType type)
        {
            try
            {
                XDocument doc = LoadBackupsetXml(userName);
                XElement set = doc.Root.Elements("backupset").FirstOrDefault(x => string.Equals((string)x.Attribute("name"), backupSetName, StringComparison.OrdinalIgnoreCase));
                if (set == null)
                {
                    set = new XElement("backupset", new XAttribute("name", backupSetName));
                    doc.Root.Add(set);
                }
                set.SetAttributeValue("type", type.ToString());
                set.SetAttributeValue("profile", m_profileName);
                set.SetAttributeValue("file", GetBackupsetFilename(backupSetName, userName, false));
                CreateDirStructure(UserFolder(userName));
                using (FileStream fs = new FileStream(UserFolder(userName) + BACKUPSETXML, FileMode.Create))
                    doc.Save(fs);
                return true;
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.WriteBackupSetXML: " + ex.Message);
                return false;
            }
        }

        /// <summary>The type recorded for the set, null when the set is not in Backupset.xml.</summary>
        public BackupSetType? GetBackupsetType(string backupSetName, string userName)
        {
            try
            {
                XElement set = LoadBackupsetXml(userName).Root.Elements("backupset").FirstOrDefault(x => string.Equals((string)x.Attribute("name"), backupSetName, StringComparison.OrdinalIgnoreCase));
                BackupSetType type;
                if (set != null && Enum.TryParse((string)set.Attribute("type"), out type))
                    return type;
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.GetBackupsetType: " + ex.Message);
            }
            return null;
        }

        /// <summary>Adds the names of the user's sets of the given type (BackupSetType number).</summary>
        public void ReadXMLBackupset(string userName, ref List<string> backupSets, int type)
        {
            ReadXMLBackupsetWithProfile(userName, ref backupSets, type, null);
        }

        /// <summary>As ReadXMLBackupset, keeping only the sets of that profile (or of no profile).</summary>
        public void ReadXMLBackupsetWithProfile(string userName, ref List<string> backupSets, int type, string profileName)
        {
            try
            {
                foreach (XElement set in LoadBackupsetXml(userName).Root.Elements("backupset"))
                {
                    BackupSetType setType;
                    string profile = (string)set.Attribute("profile") ?? string.Empty;
                    if (!Enum.TryParse((string)set.Attribute("type"), out setType) || (int)setType != type)
                        continue;
                    if (profileName != null && profile.Length > 0 && !string.Equals(StripSpecialChars(profile), profileName, StringComparison.OrdinalIgnoreCase))
                        continue;
                    string name = (string)set.Attribute("name");
                    if (!backupSets.Contains(name))
                        backupSets.Add(name);
                }
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.ReadXMLBackupsetWithProfile: " + ex.Message);
            }
        }

        /// <summary>Adds the paths of the set (one a line of its _bkpdata.txt) to content.</summary>
        public void ReadBackupSetContent(string backupSetName, string userName, ref List<string> content)
        {
            try
            {
                string file = GetBackupsetFilename(backupSetName, userName, true) + "_bkpdata.txt";
                if (File.Exists(file))
                    content.AddRange(File.ReadAllLines(file, Encoding.Unicode).Where(x => x.Trim().Length > 0));
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.ReadBackupSetContent: " + ex.Message);
            }
        }

        public void GetBackupSetContent(string backupSetName, string userName, ref List<string> content)
        {
            ReadBackupSetContent(backupSetName, userName, ref content);
        }

        /// <summary>
        /// The key=value lines of an SQL set (Server, Username, Password decrypted, LocalPath,
        /// BackupType, SelectAll); the database names that follow go under "Databases".
        /// </summary>
        public System.Collections.Hashtable GetSQLBackupsetContent(string userName, string backupSetName)
        {
            System.Collections.Hashtable table = new System.Collections.Hashtable();
            List<string> lines = new List<string>();
            List<string> databases = new List<string>();
            ReadBackupSetContent(backupSetName, userName, ref lines);
            string[] keys = new string[] { "Server", "Username", "Password", "LocalPath", "BackupType", "SelectAll" };
            foreach (string line in lines)
            {
                int pos = line.IndexOf('=');
                string key = pos > 0 ? line.Substring(0, pos) : string.Empty;
                if (keys.Contains(key))
                    table[key] = key == "Password" ? DecryptPwd(line.Substring(pos + 1)) : line.Substring(pos + 1);
                else
                    databases.Add(line);
            }
            table["Databases"] = databases;
            return table;
        }

        /// <summary>Statistics file (set file name + "_stats.xml") of each set that has one.</summary>
        public Dictionary<string, string> GetStatisticsFileNames(string userName)
        {
            Dictionary<string, string> files = new Dictionary<string, string>();
            try
            {
                foreach (XElement set in LoadBackupsetXml(userName).Root.Elements("backupset"))
                {
                    string name = (string)set.Attribute("name");
                    string file = GetBackupsetFilename(name, userName, false) + "_stats.xml";
                    if (File.Exists(UserFolder(userName) + file))
                        files[name] = file;
                }
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.GetStatisticsFileNames: " + ex.Message);
            }
            return files;
        }

        /// <summary>The statistics file of one set, as GetStatisticsFileNames gives it.</summary>
        public Dictionary<string, string> GetStatisticsFileName(string userName, string backupSetName)
        {
            return GetStatisticsFileNames(userName).Where(x => string.Equals(x.Key, backupSetName, StringComparison.OrdinalIgnoreCase)).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>The size in bytes kept in a number file of the user's folder (0 when none).</summary>
        public long GetLocalBkpSetSize(string userName, string fileName)
        {
            try
            {
                string file = UserFolder(userName) + fileName;
                long size;
                if (File.Exists(file) && long.TryParse(File.ReadAllText(file).Trim(), out size))
                    return size;
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.GetLocalBkpSetSize: " + ex.Message);
            }
            return 0;
        }
        #endregion

        #region Network locations
        private const string MAPFILE = "MapIMDet.txt";
        private const string MAPDETAILSFILE = "MapDetails.txt";

        private IEnumerable<string[]> ReadMapLines(string fileName)
        {
            string file = m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\" + fileName;
            if (!File.Exists(file))
                return new string[0][];
            return File.ReadAllLines(file, Encoding.Unicode).Where(x => x.Trim().Length > 0).Select(x => x.Split('\b'));
        }

        /// <summary>
        /// The saved mapping of a network location (lines "unc\bdrive\buser\bencrypted password" of
        /// IBCOMMON\MapIMDet.txt; mapFile names another file). Empty fields when none matches.
        /// </summary>
        public MapDriveUNCInfo ReadMapInformation(string mapFile, string uncPath)
        {
            MapDriveUNCInfo info = new MapDriveUNCInfo { UNCPath = string.Empty, DriveLetter = string.Empty, UserName = string.Empty, Password = string.Empty };
            try
            {
                foreach (string[] f in ReadMapLines(string.IsNullOrEmpty(mapFile) ? MAPFILE : mapFile))
                {
                    if (f.Length >= 4 && string.Equals(f[0].TrimEnd('\\'), uncPath.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
                        return new MapDriveUNCInfo { UNCPath = f[0], DriveLetter = f[1], UserName = f[2], Password = DecryptPwd(f[3]) };
                }
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.ReadMapInformation: " + ex.Message);
            }
            return info;
        }

        /// <summary>The saved network locations with credentials (lines "path\buser\bencrypted password" of IBCOMMON\MapDetails.txt).</summary>
        public List<MapDetails> GetMapDriveDetails()
        {
            List<MapDetails> list = new List<MapDetails>();
            try
            {
                foreach (string[] f in ReadMapLines(MAPDETAILSFILE).Where(x => x.Length >= 3))
                    list.Add(new MapDetails { RemotePath = f[0], UserName = f[1], Password = DecryptPwd(f[2]) });
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.GetMapDriveDetails: " + ex.Message);
            }
            return list;
        }

        /// <summary>"\\host\share" given as "\\10.0.0.5\share" and the other way round; the same path when it can't be resolved.</summary>
        public string ToggleIPAddressHostName(string uncPath)
        {
            try
            {
                string trimmed = uncPath.TrimStart('\\');
                int pos = trimmed.IndexOf('\\');
                string host = pos < 0 ? trimmed : trimmed.Substring(0, pos);
                string rest = pos < 0 ? string.Empty : trimmed.Substring(pos);
                System.Net.IPAddress ip;
                string other = System.Net.IPAddress.TryParse(host, out ip) ? System.Net.Dns.GetHostEntry(ip).HostName.Split('.')[0]
                    : System.Net.Dns.GetHostAddresses(host).First(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToString();
                return @"\\" + other + rest;
            }
            catch (Exception)
            {
                return uncPath;
            }
        }

        /// <summary>
        /// Connects a drive letter to the share with "net use" (Windows); drive gets the letter used
        /// and output the lines net printed. False when net use failed.
        /// </summary>
        public bool CheckNetUseCommand(string uncPath, string userName, string password, ref List<string> output, ref string drive, string reserved)
        {
            try
            {
                string letter = string.IsNullOrEmpty(drive) ? "*" : drive.TrimEnd('\\');
                ProcessStartInfo psi = new ProcessStartInfo("net", "use " + letter + " \"" + uncPath + "\" " + (string.IsNullOrEmpty(password) ? string.Empty : "\"" + password + "\" ") + (string.IsNullOrEmpty(userName) ? string.Empty : "/user:\"" + userName + "\""))
                {
                    UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true
                };
                using (Process p = Process.Start(psi))
                {
                    string text = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                    p.WaitForExit(60000);
                    output.AddRange(text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
                    System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(text, @"\b([A-Z]):");
                    if (letter == "*" && m.Success)
                        drive = m.Groups[1].Value + ":";
                    else if (letter != "*")
                        drive = letter;
                    return p.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                output.Add(ex.Message);
                return false;
            }
        }

        /// <summary>Removes the drive letter connected by CheckNetUseCommand ("net use X: /delete").</summary>
        public bool CheckNetUse_Delete(string drive, ref string output, string reserved)
        {
            try
            {
                if (string.IsNullOrEmpty(drive))
                    return false;
                ProcessStartInfo psi = new ProcessStartInfo("net", "use " + drive.TrimEnd('\\') + " /delete /y") { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true };
                using (Process p = Process.Start(psi))
                {
                    output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit(30000);
                    return p.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                output = ex.Message;
                return false;
            }
        }

        /// <summary>The most telling line of net use's output: a "System error" line, else any error line, else the last line.</summary>
        public string GetErrorByPriority(List<string> output)
        {
            if (output == null || output.Count == 0)
                return string.Empty;
            return output.FirstOrDefault(x => x.IndexOf("System error", StringComparison.OrdinalIgnoreCase) >= 0)
                ?? output.FirstOrDefault(x => x.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0)
                ?? output.Last();
        }

        /// <summary>True when a file can be made (and removed) in the folder.</summary>
        public bool ChkforWriteAccess_Folder(string folder)
        {
            try
            {
                string file = folder.TrimEnd('\\') + @"\" + Guid.NewGuid().ToString("N") + ".tmp";
                File.WriteAllText(file, string.Empty);
                File.Delete(file);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>True for a removable drive such as a USB stick.</summary>
        public bool IsRemovableDrive(string drive)
        {
            try
            {
                return new DriveInfo(drive).DriveType == DriveType.Removable;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Adds the files (and, with subFolders, those of every subfolder) of the folder.</summary>
        public void GetListofFolders(string folder, bool subFolders, ref List<string> files)
        {
            try
            {
                files.AddRange(Directory.GetFiles(folder, "*", subFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.GetListofFolders: " + ex.Message);
            }
        }

        /// <summary>Deletes a backup folder with everything in it.</summary>
        public static void DeleteBackupsetfolder(string folder)
        {
            try
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
            catch (Exception)
            { }
        }
        #endregion

        #region Account and status
        /// <summary>True while a backup of the user runs in the service.</summary>
        public static bool IsBackupRunning(string userName)
        {
            return IDComponent.TCP.ServerOperationsManager.Instance.IsBackupRunning(userName, null, "backup");
        }

        /// <summary>The device id of the account (server ini DeviceId); isDedup tells a dedup-server account (IsDedupServer "1").</summary>
        public string GetDeviceId(string userName, bool refresh, out bool isDedup)
        {
            string deviceId = string.Empty, dedup = string.Empty;
            string dir = UserFolder(userName);
            ReadUserProfile(dir, ResourceDictionary.Resources.GetResource("IBWINSERVERINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "DeviceId", ref deviceId);
            ReadUserProfile(dir, ResourceDictionary.Resources.GetResource("IBWINSERVERINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "IsDedupServer", ref dedup);
            isDedup = dedup == "1";
            return deviceId;
        }

        /// <summary>Saves the machine id (GetUUID) as UUID in the common ini.</summary>
        public void SetUUID()
        {
            WriteUserProfile(m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "UUID", GetUUID(true));
        }

        /// <summary>Copies an old per-account "CDP" value to the common CDPCHECKED key when that is not set yet.</summary>
        public void UpdateCDPBackwardCompatability(string userName)
        {
            string section = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            string common = m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\";
            string cdpChecked = string.Empty, oldCdp = string.Empty;
            ReadUserProfile(common, ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), section, "CDPCHECKED", ref cdpChecked);
            ReadUserProfile(UserFolder(userName), ResourceDictionary.Resources.GetResource("IBWINSERVERINI"), section, "CDP", ref oldCdp);
            if (string.IsNullOrEmpty(cdpChecked) && !string.IsNullOrEmpty(oldCdp))
                WriteUserProfile(common, ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), section, "CDPCHECKED", oldCdp);
        }

        /// <summary>
        /// The last backup's status for the web console from LastBackupStatus (first character:
        /// 0 ok, 1 failed): "time_status_0" for websocket, else "&lt;item inprogress=\"0\" status= time=/&gt;".
        /// </summary>
        public string LastBackuStatus(string userName, bool isWebsock)
        {
            string last = string.Empty;
            ReadUserProfile(UserFolder(userName), ResourceDictionary.Resources.GetResource("IBWINSERVERINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "LastBackupStatus", ref last);
            string status = string.IsNullOrEmpty(last) ? "0" : last.Substring(0, 1);
            string time = DatetimeToLong(DateTime.Now).ToString();
            return isWebsock ? time + "_" + status + "_0" : string.Format("<item inprogress=\"0\" status=\"{0}\" time=\"{1}\"/>", status, time);
        }

        /// <summary>
        /// Sends an error report with the trace file to the error report server (resource
        /// ErrorReportServer, path ErrorReportPath); false when it was not taken.
        /// </summary>
        public bool SendErrorReport(string userName, string email, string contactNo, string subject, string message)
        {
            try
            {
                string trace = string.Empty;
                ReadUTF8file(m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\", TRACEFILE, ref trace, 200);
                string body = "username=" + Uri.EscapeDataString(userName ?? string.Empty) + "&email=" + Uri.EscapeDataString(email ?? string.Empty)
                    + "&contact=" + Uri.EscapeDataString(contactNo ?? string.Empty) + "&subject=" + Uri.EscapeDataString(subject ?? string.Empty)
                    + "&message=" + Uri.EscapeDataString(message ?? string.Empty) + "&trace=" + Uri.EscapeDataString(trace);
                string output;
                return new IDComponent.Connect.HttpConnect(m_localPath, m_appPath).ExecutePost(ResourceDictionary.Resources.GetResource("ErrorReportServer"), ResourceDictionary.Resources.GetResource("ErrorReportPath"), body, GetProxyStatus(), "POST", out output, "application/x-www-form-urlencoded");
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.SendErrorReport: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The entries of a folder of the user's local backup ("&lt;PortableDrive root&gt;StrPortablePath\user\path")
        /// as "&lt;item type=\"d|f\" name= size=/&gt;" lines.
        /// </summary>
        public string GetRemoteTreeLocalBackupChilds(string userName, string profileName, string path)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                string drive = string.Empty;
                ReadUserProfile(m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "PortableDrive", ref drive);
                if (string.IsNullOrEmpty(drive))
                    return string.Empty;
                string folder = GetLocalBackupDrive(drive) + ResourceDictionary.Resources.GetResource("StrPortablePath") + @"\" + userName + @"\" + (path ?? string.Empty).Replace('/', '\\').Trim('\\');
                DirectoryInfo dir = new DirectoryInfo(folder);
                foreach (DirectoryInfo d in dir.GetDirectories())
                    sb.AppendLine(string.Format("<item type=\"d\" name=\"{0}\"/>", System.Security.SecurityElement.Escape(d.Name)));
                foreach (FileInfo f in dir.GetFiles())
                    sb.AppendLine(string.Format("<item type=\"f\" name=\"{0}\" size=\"{1}\"/>", System.Security.SecurityElement.Escape(f.Name), f.Length));
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.GetRemoteTreeLocalBackupChilds: " + ex.Message);
            }
            return sb.ToString();
        }
        #endregion

        #region Backup set statistics
        /// <summary>
        /// For every backup set of the logged-in users, counts the files and bytes under each of
        /// its paths and writes them to "&lt;set&gt;_stats.xml" (&lt;item path size filecount/&gt;) with the
        /// paths in "&lt;set&gt;_stats.txt"; each file is then passed to ServerOperationsManager.
        /// </summary>
        public void StartEnumerationForAllBkpSets()
        {
            foreach (KeyValuePair<string, string> user in GetLoggedInProfileUsers())
            {
                List<string> sets = new List<string>();
                foreach (int type in Enum.GetValues(typeof(BackupSetType)))
                    ReadXMLBackupset(user.Value, ref sets, type);
                foreach (string set in sets)
                {
                    try
                    {
                        List<string> content = new List<string>();
                        ReadBackupSetContent(set, user.Value, ref content);
                        XElement items = new XElement("items");
                        foreach (string path in content)
                        {
                            long size = 0, count = 0;
                            if (Directory.Exists(path))
                            {
                                foreach (FileInfo f in new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories))
                                {
                                    size += f.Length;
                                    count++;
                                }
                            }
                            else if (File.Exists(path))
                            {
                                size = new FileInfo(path).Length;
                                count = 1;
                            }
                            items.Add(new XElement("item", new XAttribute("path", path), new XAttribute("size", size), new XAttribute("filecount", count)));
                        }
                        string name = UserFolder(user.Value) + GetBackupsetFilename(set, user.Value, false) + "_stats";
                        using (FileStream fs = new FileStream(name + ".xml", FileMode.Create))
                            new XDocument(items).Save(fs);
                        File.WriteAllLines(name + ".txt", content);
                        IDComponent.MFTEnumeration.EnumerationStatistics.Instance.BackupsetEnumerationCompleted(user.Value, user.Key, set, name + ".xml");
                    }
                    catch (Exception ex)
                    {
                        Write_Trace("Error in Util.StartEnumerationForAllBkpSets (" + set + "): " + ex.Message);
                    }
                }
            }
        }
        #endregion
    }
}
