using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace UserControls.Utility
{
    /// <summary>
    /// The product's localized texts. They are read once from Localization.txt beside this
    /// assembly: "KEY=value" lines, '#' comments, "\n" in a value stands for a line break.
    /// An unknown key gives an empty string, so callers can fall back to their own text.
    /// </summary>
    public static class LocalizationUtility
    {
        public const string LOCALIZATIONFILE = "Localization.txt";

        private static readonly object lockObj = new object();
        private static Dictionary<string, string> table;

        /// <summary>A label, title or other short UI text.</summary>
        public static string GetLocalizationString(string key)
        {
            return Lookup(key);
        }

        /// <summary>A message text; it may hold {0}-style places for string.Format.</summary>
        public static string GetLocalizedMessage(string key)
        {
            return Lookup(key);
        }

        /// <summary>
        /// Sets the text of the control and of every control inside it whose Name is a key of
        /// the table, so a form shows the current texts again after a language change.
        /// </summary>
        public static void RenderControls(Control control)
        {
            if (control == null)
                return;

            string text = Lookup(control.Name);
            if (!string.IsNullOrEmpty(text))
            {
                control.Text = text;
            }
            foreach (Control child in control.Controls)
            {
                RenderControls(child);
            }
        }

        private static string Lookup(string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            lock (lockObj)
            {
                if (table == null)
                {
                    table = Load();
                }
                string value;
                return table.TryGetValue(key, out value) ? value : string.Empty;
            }
        }

        private static Dictionary<string, string> Load()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            try
            {
                string file = Path.Combine(Path.GetDirectoryName(typeof(LocalizationUtility).Assembly.Location), LOCALIZATIONFILE);
                if (!File.Exists(file))
                    return result;

                foreach (string rawLine in File.ReadAllLines(file, Encoding.UTF8))
                {
                    // Only the key is trimmed: a value keeps its leading and trailing blanks,
                    // since callers join texts such as "Quit " + name + " tray".
                    string line = rawLine.TrimEnd('\r', '\n');
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                        continue;
                    int pos = line.IndexOf('=');
                    if (pos <= 0)
                        continue;
                    result[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Replace("\\n", "\n");
                }
            }
            catch (Exception)
            { }
            return result;
        }
    }
}
