using System;
using System.Windows.Forms;
using IDComponent.Localization;

namespace UserControls.Utility
{
    /// <summary>
    /// The product's localized texts, as LocalizationResourceManager reads them from
    /// Localization.txt. An unknown key gives an empty string, so callers can fall back to
    /// their own text.
    /// </summary>
    public static class LocalizationUtility
    {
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
            return LocalizationResourceManager.GetLocalizedMessage(key);
        }
    }
}
