using IDComponent.Localization;

namespace IDComponent.AppResource
{
    /// <summary>Tool tip texts, from the same table as the other texts of the product.</summary>
    public static class ToolTips
    {
        public static string GetLocalizationString(string key)
        {
            return LocalizationResourceManager.GetLocalizedMessage(key);
        }
    }
}
