using UserControls.Utility;

namespace BackupTray
{
    /// <summary>
    /// Numbered messages and control tool tips of the tray, from the localization table:
    /// message n under the key TEXTMSG_n, a tool tip under "Form.control".
    /// </summary>
    public static class TextMessages
    {
        public static string ShowMessage(int messageNumber)
        {
            return LocalizationUtility.GetLocalizedMessage("TEXTMSG_" + messageNumber);
        }

        public static string ToolTipMessage(string controlKey)
        {
            return LocalizationUtility.GetLocalizationString(controlKey);
        }
    }
}
