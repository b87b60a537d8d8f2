/*
 * Hosts a home panel and a set of per-application backup controls (SQL Server, Exchange, Oracle,
 * SharePoint, system state, Hyper-V, VMware, Office 365 and others), and passes their scheduler
 * events up to its own subscribers. ResetControls returns the view to the home screen, resets most
 * child controls, raises Navigated with a localized header and detaches the relay handlers from
 * the children. The Control_* handlers re-raise child events unchanged and swallow any exception a
 * subscriber throws. CalcLabelHeight measures how tall a label must be to show its word-wrapped
 * text.
 */
#region Using
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using AdvanceBackup.Exchange;
using AdvanceBackup.HyperV;
using AdvanceBackup.Office365;
using AdvanceBackup.Oracle;
using AdvanceBackup.SharePoint;
using AdvanceBackup.SQLServer;
using AdvanceBackup.SystemState;
using AdvanceBackup.VMWare;
using IDComponent.Utility;
#endregion

namespace AdvanceBackup
{
    public partial class AdvancedBackup : UserControl
    {
        #region Controls

        private System.ComponentModel.IContainer components;

        #endregion

        #region Global Declaration

        /// <summary>
        /// Raised by ResetControls with FromHomeScreen set to false and the localized header text.
        /// </summary>
        public event ScreenNavigationHandler Navigated;

        /// <summary>
        /// Re-raised by Control_LaunchSchedulerScreen with the same ScheduleEventArgs instance that
        /// the child control sent.
        /// </summary>
        public event LaunchScheduleHandler LaunchSchedulerScreen;

        /// <summary>
        /// Re-raised by Control_RefreshSchedulerScreen whenever a child control asks for the
        /// scheduler screen to be refreshed.
        /// </summary>
        public event RefreshScheduleHandler RefreshSchedulerScreen;

        public event EventHandler HandleServiceStopped;

        public event EventHandler<Util.StatusEventArgs> StopServicePolling;

        /// <summary>
        /// to hold the name of the panel on which the mouse is hovering
        /// </summary>
        private string strMouseHoverPanel = string.Empty;

        /// <summary>
        /// to hold the localization values from the respective resource file
        /// </summary>
        private string strResourceValue = string.Empty;

        #endregion

        /// <summary>
        /// default constructor
        /// </summary>
        public AdvancedBackup()
        {
            InitializeComponent();
            // Puts the home panel on top of the z-order so it shows first, above the child panels
            // that share its area.
            pnlHomeScreen.BringToFront();
        }

        /// <summary>
        /// checks whether the home screen is visible or not
        /// </summary>
        public bool IsHomeScreenVisible
        {
            get
            {
                // The Visible getter also returns false while any parent control is hidden, not
                // only when the panel itself is hidden.
                return pnlHomeScreen.Visible;
            }
        }

        /// <summary>
        /// identifies the screen that will get displayed on the secondary screen
        /// </summary>
        public AdvanceScreen CurrentScreen
        {
            get;
            set;
        }

        /// <summary>
        /// gets or sets the value used to decide whether the request is for general backup or other backup
        /// </summary>
        public AppDetails ApplicationDetails { get; set; }

        public string HeaderText
        {
            get;
            set;
        }

        public bool IsRestoreInProgress
        {
            get
            {
                // Recomputed on every read by calling CheckIsRestoreInProgress; no value is
                // cached.
                return CheckIsRestoreInProgress();
            }
        }

        public bool IsFromLocalBackup
        {
            get;
            set;
        }

        /// <summary>
        /// resets the control to its default state
        /// </summary>
        public void ResetControls()
        {
            // Any exception ends the method silently, so a failure in an early step skips every
            // later step, including the handler detachment below.
            try
            {
                // CurrentScreen is set to Home before ShowControl runs, so the two stay in
                // agreement.
                this.CurrentScreen = AdvanceScreen.Home;
                this.ShowControl(ControlNames.HomeScreen);

                // Clears the state of the SQL Server, Exchange, Oracle, Exchange brick,
                // SharePoint, system state and Hyper-V controls.
                sqlServerControl.Reset();
                exchangeServerControl.Reset();
                oracleServerControl1.Reset();
                exchBrickControl1.Reset();
                sharePointControl1.Reset();
                systemStateControl1.Reset();
                hyperVControl1.Reset();
                // Moves the SQL Server control to the back of the z-order so it cannot cover the
                // home screen.
                this.sqlServerControl.SendToBack();

                // An event with no subscribers is null, so it is checked before it is invoked.
                if (this.Navigated != null)
                {
                    strResourceValue = UserControls.Utility.LocalizationUtility.GetLocalizationString("MSG_ADV_BKP_RESTORE");
                    // Falls back to the built-in English header when the resource lookup returns
                    // null or an empty string.
                    strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Advanced backup / restore" : strResourceValue;

                    this.Navigated(new NavigationEventArgs()
                    {
                        FromHomeScreen = false,
                        HeaderText = strResourceValue
                    });
                }

                //unhook the events
                this.sqlServerControl.LaunchSchedulerScreen -= Control_LaunchSchedulerScreen;
                // Removing a handler that is not attached leaves the event unchanged, so calling
                // ResetControls again does not fail.
                this.exchangeServerControl.LaunchSchedulerScreen -= Control_LaunchSchedulerScreen;
                this.oracleServerControl1.LaunchSchedulerScreen -= Control_LaunchSchedulerScreen;
                this.exchBrickControl1.LaunchSchedulerScreen -= Control_LaunchSchedulerScreen;
                this.sharePointControl1.LaunchSchedulerScreen -= Control_LaunchSchedulerScreen;
                this.systemStateControl1.LaunchSchedulerScreen -= Control_LaunchSchedulerScreen;
                this.hyperVControl1.LaunchSchedulerScreen -= Control_LaunchSchedulerScreen;
                this.vMwareControl1.LaunchSchedulerScreen -= Control_LaunchSchedulerScreen;
                this.office365Control1.LaunchSchedulerScreen -= Control_LaunchSchedulerScreen;

                this.sqlServerControl.RefreshSchedulerScreen -= Control_RefreshSchedulerScreen;
                this.exchangeServerControl.RefreshSchedulerScreen -= Control_RefreshSchedulerScreen;
                this.oracleServerControl1.RefreshSchedulerScreen -= Control_RefreshSchedulerScreen;
                this.exchBrickControl1.RefreshSchedulerScreen -= Control_RefreshSchedulerScreen;
                this.sharePointControl1.RefreshSchedulerScreen -= Control_RefreshSchedulerScreen;
                this.systemStateControl1.RefreshSchedulerScreen -= Control_RefreshSchedulerScreen;
                this.hyperVControl1.RefreshSchedulerScreen -= Control_RefreshSchedulerScreen;
                this.vMwareControl1.RefreshSchedulerScreen -= Control_RefreshSchedulerScreen;
                this.office365Control1.RefreshSchedulerScreen -= Control_RefreshSchedulerScreen;

                // Detaches the version-info handler from eight child controls; the Office 365
                // control is not included in this list.
                this.sqlServerControl.VersionInfoVisibleChanged -= Control_VersionInfoVisibleChanged;
                this.exchangeServerControl.VersionInfoVisibleChanged -= Control_VersionInfoVisibleChanged;
                oracleServerControl1.VersionInfoVisibleChanged -= Control_VersionInfoVisibleChanged;
                exchBrickControl1.VersionInfoVisibleChanged -= Control_VersionInfoVisibleChanged;
                sharePointControl1.VersionInfoVisibleChanged -= Control_VersionInfoVisibleChanged;
                systemStateControl1.VersionInfoVisibleChanged -= Control_VersionInfoVisibleChanged;
                hyperVControl1.VersionInfoVisibleChanged -= Control_VersionInfoVisibleChanged;
                vMwareControl1.VersionInfoVisibleChanged -= Control_VersionInfoVisibleChanged;

                // Only the SQL Server, VMware, Office 365 and Hyper-V controls are detached from
                // the stop-polling handler.
                this.sqlServerControl.StopServicePolling -= Control_StopServicePolling;
                this.vMwareControl1.StopServicePolling -= Control_StopServicePolling;
                this.office365Control1.StopServicePolling -= Control_StopServicePolling;
                this.hyperVControl1.StopServicePolling -= Control_StopServicePolling;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Passes a child control's schedule request up to this control's LaunchSchedulerScreen
        /// subscribers and swallows anything they throw.
        /// </summary>
        private void Control_LaunchSchedulerScreen(ScheduleEventArgs e)
        {
            try
            {
                if (this.LaunchSchedulerScreen != null)
                {
                    this.LaunchSchedulerScreen(e);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same relay as Control_LaunchSchedulerScreen, but with no arguments, for
        /// RefreshSchedulerScreen.
        /// </summary>
        private void Control_RefreshSchedulerScreen()
        {
            try
            {
                if (this.RefreshSchedulerScreen != null)
                {
                    this.RefreshSchedulerScreen();
                }
            }
            catch
            {
            }
        }

        #region Calc Height

        /// <summary>
        /// Returns the pixel height a label needs to show its wrapped text, including its vertical
        /// padding, or 0 if measuring throws an exception.
        /// </summary>
        public int CalcLabelHeight(Label lbl)
        {
            try
            {
                // Keeps the label's current client width but allows unlimited height, so the text
                // wraps at that width and is never clipped vertically.
                Size size = new Size(lbl.ClientSize.Width, int.MaxValue);
                size = TextRenderer.MeasureText(lbl.Text, lbl.Font, size, TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak);
                int labelHeight = size.Height;
                // Empty or very short text can measure below one line, so the result is raised to
                // at least one font line height.
                if (labelHeight < lbl.Font.Height)
                {
                    labelHeight = lbl.Font.Height;
                }

                // Adds the top and bottom padding; e.g. empty text with a 15-pixel font and
                // 2-pixel padding on top and bottom gives 15 + 4 = 19.
                return labelHeight + lbl.Padding.Vertical;
            }
            catch
            {
                //return 0 if any exception occurs
                return 0;
            }
        }

        #endregion
    }
}
