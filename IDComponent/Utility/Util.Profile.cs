using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using IDComponent.AppResource;

namespace IDComponent.Utility
{
    /// <summary>
    /// INI profile files of the product, plain Windows INI format: "[section]" lines and
    /// "key=value" lines. Files are written in UTF-16 with a byte order mark, as Windows keeps a
    /// Unicode INI file; any encoding with a byte order mark, or plain ASCII, is read.
    /// </summary>
    public partial class Util
    {
        private static readonly object iniLock = new object();

        private string m_profileName = string.Empty;

        public Util(string localPath, string appPath, string profileName)
            : this(localPath, appPath)
        {
            m_profileName = profileName ?? string.Empty;
        }

        /// <summary>Reads key from section of dirPath + iniFile; value is left as it is when the key is missing.</summary>
        public void ReadUserProfile(string dirPath, string iniFile, string section, string key, ref string value)
        {
            try
            {
                string file = dirPath + iniFile;
                lock (iniLock)
                {
                    if (!File.Exists(file))
                        return;

                    string current = null;
                    foreach (string rawLine in File.ReadAllLines(file, Encoding.Default))
                    {
                        string line = rawLine.Trim();
                        if (line.StartsWith("[") && line.EndsWith("]"))
                        {
                            current = line.Substring(1, line.Length - 2).Trim();
                            continue;
                        }
                        int pos = line.IndexOf('=');
                        if (pos > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        {
                            value = line.Substring(pos + 1).Trim();
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Write_Trace("ReadUserProfile: " + ex.Message);
            }
        }

        /// <summary>Sets key in section of dirPath + iniFile, creating the folder, file and section as needed.</summary>
        public void WriteUserProfile(string dirPath, string iniFile, string section, string key, string value)
        {
            try
            {
                string file = dirPath + iniFile;
                lock (iniLock)
                {
                    CreateDirStructure(dirPath);
                    List<string> lines = File.Exists(file) ? new List<string>(File.ReadAllLines(file, Encoding.Default)) : new List<string>();
                    string current = null;
                    int sectionEnd = -1;
                    for (int i = 0; i < lines.Count; i++)
                    {
                        string line = lines[i].Trim();
                        if (line.StartsWith("[") && line.EndsWith("]"))
                        {
                            current = line.Substring(1, line.Length - 2).Trim();
                            if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                                sectionEnd = i + 1;
                            continue;
                        }
                        if (!string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                            continue;
                        int pos = line.IndexOf('=');
                        if (pos > 0 && string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        {
                            lines[i] = key + "=" + value;
                            File.WriteAllLines(file, lines, Encoding.Unicode);
                            return;
                        }
                        if (line.Length > 0)
                            sectionEnd = i + 1;
                    }
                    if (sectionEnd < 0)
                    {
                        lines.Add("[" + section + "]");
                        sectionEnd = lines.Count;
                    }
                    lines.Insert(sectionEnd, key + "=" + value);
                    File.WriteAllLines(file, lines, Encoding.Unicode);
                }
            }
            catch (Exception ex)
            {
                Write_Trace("WriteUserProfile: " + ex.Message);
            }
        }

        /// <summary>Reads the whole text file dirPath + fileName into content; content is left as it is (and false returned) when the file can't be read.</summary>
        public bool Read_File(string dirPath, string fileName, ref string content)
        {
            try
            {
                if (File.Exists(dirPath + fileName))
                {
                    content = File.ReadAllText(dirPath + fileName, Encoding.Default);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Write_Trace("Read_File: " + ex.Message);
            }
            return false;
        }

        private string UserServerIniDir(string username)
        {
            return m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\" + username.Trim() + @"\";
        }

        private string ReadUserServerValue(string username, string key)
        {
            string value = string.Empty;
            ReadUserProfile(UserServerIniDir(username), ResourceDictionary.Resources.GetResource("IBWINSERVERINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), key, ref value);
            return value;
        }

        /// <summary>The computer's nickname for the user (server INI key "NICKNAME"), else the machine name.</summary>
        public string GetCompName(string username)
        {
            string nickname = ReadUserServerValue(username, "NICKNAME");
            return string.IsNullOrEmpty(nickname) ? Environment.MachineName : nickname;
        }

        /// <summary>The error code of the user's last backup (server INI key "LastBackupError"), 0 when none is stored.</summary>
        public int GetBackupError(string username)
        {
            int errCode;
            return int.TryParse(ReadUserServerValue(username, "LastBackupError"), out errCode) ? errCode : 0;
        }

        /// <summary>The lock string of the remote console (server INI key "RMLockSettings"): '1' at a position locks that setting.</summary>
        public string GetRemoteManageLockSettings(string username)
        {
            return ReadUserServerValue(username, "RMLockSettings");
        }

        /// <summary>True when both the proxy name and the port are set in the [Proxy] section of the app INI.</summary>
        public bool GetProxyStatus()
        {
            string strName = string.Empty, strPort = string.Empty;
            try
            {
                string dir = m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\";
                ReadUserProfile(dir, ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), "Proxy", "ProxyName", ref strName);
                ReadUserProfile(dir, ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), "Proxy", "ProxyPort", ref strPort);
                return strName != string.Empty && strPort != string.Empty;
            }
            catch
            {
                return false;
            }
        }
    }
}
