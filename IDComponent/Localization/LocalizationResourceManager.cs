/*
 * Caches the user's language on a single instance and serves localized texts from one shared
 * table. The table is loaded lazily on the first lookup under lockObj and then kept for the life
 * of the process. Load reads KEY=value lines, skipping blanks and '#' comments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace IDComponent.Localization
{
    /// <summary>
    /// The language the user chose (the CurrentLanguage key of the app INI, "en-US" when none is
    /// stored) and the texts of the product, read from Localization.txt ("KEY=value" lines, \n
    /// for a line break) beside the programs.
    /// </summary>
    public partial class LocalizationResourceManager
    {
        public const string DEFAULTLANGUAGE = "en-US";
        public const string LOCALIZATIONFILE = "Localization.txt";

        private static readonly LocalizationResourceManager instance = new LocalizationResourceManager();
        private static readonly object lockObj = new object();
        /// <summary>
        /// Once set, the table is never reloaded; if loading failed it stays an empty dictionary,
        /// so every lookup returns empty.
        /// </summary>
        private static Dictionary<string, string> table;

        private string m_userChosenLanguage;

        public static LocalizationResourceManager Instance
        {
            get { return instance; }
        }

        public string UserChosenLanguage
        {
            get
            {
                // The value is read only while the cache is empty; setting it to empty or null
                // makes the next read consult the INI again.
                if (string.IsNullOrEmpty(m_userChosenLanguage))
                {
                    string language = string.Empty;
                    try
                    {
                        Util util = new Util(Util.GetLocalPath(), string.Empty);
                        util.ReadUserProfile(Util.GetLocalPath() + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "CurrentLanguage", ref language);
                    }
                    catch (Exception)
                    { }
                    // A failed read and an empty stored value both fall back to the default
                    // language.
                    m_userChosenLanguage = string.IsNullOrEmpty(language) ? DEFAULTLANGUAGE : language;
                }
                return m_userChosenLanguage;
            }
            // Changes only the in-memory value; nothing is written back to the INI.
            set { m_userChosenLanguage = value; }
        }

        /// <summary>The language in use before the last change.</summary>
        public string UserChosenPrevLanguage { get; set; }

        public static string GetLocalizedMessage(string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;
            // The lookup also runs under the lock, so callers that arrive during the first load
            // wait for it to finish.
            lock (lockObj)
            {
                if (table == null)
                {
                    table = Load();
                }
                string value;
                // An unknown key gives an empty string, not the key itself.
                return table.TryGetValue(key, out value) ? value : string.Empty;
            }
        }

        private static Dictionary<string, string> Load()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            try
            {
                // The file is looked up beside the assembly, not in the working directory.
                string file = Path.Combine(Path.GetDirectoryName(typeof(LocalizationResourceManager).Assembly.Location), LOCALIZATIONFILE);
                if (!File.Exists(file))
                    return result;
                foreach (string rawLine in File.ReadAllLines(file, Encoding.UTF8))
                {
                    string line = rawLine.TrimEnd('\r', '\n');
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                        continue;
                    int pos = line.IndexOf('=');
                    // Lines without '=', or starting with it, are ignored.
                    if (pos <= 0)
                        continue;
                    // The key is trimmed but the value is not, and a later duplicate key
                    // overwrites an earlier one: "HI = a\nb" stores key "HI" with value " a", a
                    // line break and "b".
                    result[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Replace("\\n", "\n");
                }
            }
            catch (Exception)
            { }
            return result;
        }
    }

    /// <summary>The languages the user can choose: culture name and the name shown.</summary>
    public static class LocalizationLanguages
    {
        /// <summary>
        /// Keys are culture names in the same form as DEFAULTLANGUAGE.
        /// </summary>
        public static Dictionary<string, string> dictLanguages = new Dictionary<string, string>
        {
            { "en-US", "English" },
            { "de-DE", "Deutsch" },
            { "es-ES", "Español" },
            { "fr-FR", "Français" }
        };
    }
}
