using IDComponent.Localization;

namespace TalmeLin.Utility
{
    /// <summary>
    /// The GUI's texts, looked up by key in the product's text table; an unknown key gives an
    /// empty string, so callers can fall back to their own wording.
    /// </summary>
    public static class LocalizationUtility
    {
        /// <summary>A label, title or other short UI text.</summary>
        public static string GetLocalizationString(string key)
        {
            return LocalizationResourceManager.GetLocalizedMessage(key);
        }

        /// <summary>A message text; it may hold {0}-style places for string.Format.</summary>
        public static string GetLocalizedMessage(string key)
        {
            return LocalizationResourceManager.GetLocalizedMessage(key);
        }
    }
}
