/*
 * Loads a key/value string table from a text file beside the assembly and serves lookups from one
 * shared instance. LoadResources must run before GetResource returns anything but empty strings.
 * Both methods take the same lock, so a reload never races a read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IDComponent.AppResource
{
    /// <summary>
    /// The product's string table. LoadResources reads Resources.txt beside this assembly:
    /// "key=value" lines; lines before any "[appId]" section hold for every app id, and the
    /// lines of the section named by the app id are added over them.
    /// </summary>
    public class ResourceDictionary
    {
        public const string RESOURCEFILE = "Resources.txt";

        private static readonly ResourceDictionary resources = new ResourceDictionary();
        private readonly Dictionary<string, string> table = new Dictionary<string, string>();
        private readonly object lockObj = new object();

        public static ResourceDictionary Resources
        {
            get { return resources; }
        }

        public void LoadResources(int appId)
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(ResourceDictionary).Assembly.Location), RESOURCEFILE);
            // When the file is missing, the table keeps its earlier contents, because Clear runs
            // only after this check.
            if (!File.Exists(file))
                return;

            lock (lockObj)
            {
                table.Clear();
                string section = string.Empty;
                foreach (string rawLine in File.ReadAllLines(file, Encoding.UTF8))
                {
                    string line = rawLine.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                        continue;
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2).Trim();
                        continue;
                    }
                    int pos = line.IndexOf('=');
                    // Skips lines without '=' or with an empty key such as "=x", and lines of
                    // other sections; with appId 3, lines under [3] and lines before any section
                    // are kept, and a later line wins for a repeated key.
                    if (pos <= 0 || (section.Length > 0 && section != appId.ToString()))
                        continue;
                    table[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
                }
            }
        }

        public string GetResource(string key)
        {
            lock (lockObj)
            {
                string value;
                // An unknown or null key gives an empty string, not an exception.
                return key != null && table.TryGetValue(key, out value) ? value : string.Empty;
            }
        }
    }
}
