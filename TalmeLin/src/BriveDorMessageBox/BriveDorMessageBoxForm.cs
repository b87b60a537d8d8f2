using System.Windows;

namespace BriveDorMessageBox
{
    public enum PopupType
    {
        InfoOKAndCancel,
        Information,
        Success,
        Error
    }

    public enum WindowType
    {
        Modal
    }

    public enum PopupResult
    {
        None,
        CustomOption1
    }

    /// <summary>
    /// The product's message box, shown over the GUI's WPF windows.
    /// </summary>
    public static class BriveDorMessageBoxForm
    {
        /// <summary>Shows the message; true when the user chose OK (or Yes).</summary>
        public static bool Show(string message, PopupType popupType, WindowType windowType)
        {
            MessageBoxResult result = MessageBox.Show(message, Caption(popupType), popupType == PopupType.InfoOKAndCancel ? MessageBoxButton.OKCancel : MessageBoxButton.OK, Image(popupType));
            return result == MessageBoxResult.OK || result == MessageBoxResult.Yes;
        }

        /// <summary>Shows a backup or restore summary; with viewLogOption, Yes means "view the logs" (CustomOption1).</summary>
        public static PopupResult ShowRestoreSummary(string summary, PopupType popupType, WindowType windowType, bool viewLogOption)
        {
            if (!viewLogOption)
            {
                MessageBox.Show(summary, Caption(popupType), MessageBoxButton.OK, Image(popupType));
                return PopupResult.None;
            }
            MessageBoxResult result = MessageBox.Show(summary + "\n\nView the logs?", Caption(popupType), MessageBoxButton.YesNo, Image(popupType));
            return result == MessageBoxResult.Yes ? PopupResult.CustomOption1 : PopupResult.None;
        }

        /// <summary>Tells the user that the backup service is not running.</summary>
        public static void ShowServiceStopmessage(PopupType popupType, WindowType windowType)
        {
            MessageBox.Show("The backup service is not running. Start the service and try again.", Caption(popupType), MessageBoxButton.OK, Image(popupType));
        }

        private static string Caption(PopupType popupType)
        {
            return popupType == PopupType.Error ? "Error" : "Information";
        }

        private static MessageBoxImage Image(PopupType popupType)
        {
            return popupType == PopupType.Error ? MessageBoxImage.Error : MessageBoxImage.Information;
        }
    }
}
