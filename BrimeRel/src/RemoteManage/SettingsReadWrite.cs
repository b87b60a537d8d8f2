/*
 * Gathers the product's ini settings for the web console and returns them either as one XML item
 * element or as one JSON object. ReadAll merges two ini files into one dictionary by parsing their
 * lines directly. It reads the common ini first and the account's server ini second, so a key
 * present in both takes its value from the server ini. A missing file adds nothing to the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using IDComponent.AppResource;
using IDComponent.Utility;
using Newtonsoft.Json.Linq;
using RemoteManagement.RemoteManageUtil;

namespace BrimeRel.RemoteManage
{
    /// <summary>
    /// The settings the web console shows: every key of the product's section in the common ini
    /// and in the account's server ini, the server ini winning.
    /// </summary>
    internal class SettingsReadWrite
    {
        private string APPPATH, EXEPATH;

        public SettingsReadWrite(string appPath, string exePath)
        {
            APPPATH = appPath;
            EXEPATH = exePath;
        }

        /// <summary>The settings as one "&lt;item key=\"value\" .../&gt;".</summary>
        public string ReadAllINIvalue(string username, string profilename)
        {
            StringBuilder sb = new StringBuilder("<item ");
            // Each value goes through SecurityElement.Escape, so quotes, ampersands and angle
            // brackets in a value cannot break the attribute syntax.
            foreach (KeyValuePair<string, string> kv in ReadAll(username))
                sb.Append(kv.Key + "=\"" + SecurityElement.Escape(kv.Value) + "\" ");
            sb.Append("/>");
            return sb.ToString();
        }

        /// <summary>The settings as one JSON object.</summary>
        public JObject ConvertAllINIvalueToJson(string username, string profilename)
        {
            // Each dictionary entry becomes a string property of the JSON object.
            return JObject.FromObject(ReadAll(username));
        }

        private Dictionary<string, string> ReadAll(string username)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            string ibcommon = ResourceDictionary.Resources.GetResource("IBCOMMON");
            string section = ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE");
            try
            {
                // The order of these two reads matters. Because the dictionary indexer overwrites,
                // whatever the server ini sets replaces the common ini's value.
                ReadSection(APPPATH + ibcommon + "\\" + ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), section, values);
                ReadSection(APPPATH + ibcommon + "\\" + username + "\\" + ResourceDictionary.Resources.GetResource("IBWINSERVERINI"), section, values);
            }
            catch (Exception ex)
            {
                // If an exception occurs partway through, the keys read up to that point are still
                // returned.
                RemoteLog.Write_Trace("SettingsReadWrite.ReadAll: " + ex.Message);
            }
            return values;
        }

        private static void ReadSection(string file, string section, Dictionary<string, string> values)
        {
            // A file that does not exist adds no keys.
            if (!File.Exists(file))
                return;
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // A header line switches section tracking, comparing names without regard to
                    // case. Any other section's header ends the wanted section, so later keys are
                    // skipped until the wanted header appears again.
                    inSection = string.Equals(line.Substring(1, line.Length - 2), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int pos = line.IndexOf('=');
                // Requiring pos > 0 skips lines without '=' and lines with an empty key. Only the
                // first '=' splits the line, so "a=b=c" gives key "a" and value "b=c". A repeated
                // key keeps its last value.
                if (inSection && pos > 0)
                    values[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
            }
        }
    }
}
