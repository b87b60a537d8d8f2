/*
 * Fills a small notice window and places it at the bottom right of the primary screen. The caller
 * first stores the user name, error text and sync caption through the setters, then calls
 * InitialPanelSettings. That call picks the title and message by mode, colours the title red for
 * an alert, shows or hides the Upgrade button, and moves the window into the corner. The setters
 * only affect the next InitialPanelSettings call. The close label and the Upgrade button hide the
 * window rather than close it, so the instance can be filled and shown again.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using IDComponent.AppResource;
using IDComponent.Utility;
using UserControls.Utility;

namespace BackupTray
{
    /// <summary>
    /// The small window at the bottom right of the screen: the summary after a scheduled job
    /// ("desktopnotification"), an alert ("errornotification") or the account status ("status").
    /// </summary>
    public class DesktopNotify : Form
    {
        private Label lblTitle;
        private Label lblClose;
        private Label lblUserName;
        private Label lblMessage;
        private Button btnUpgrade;

        /// <summary>
        /// These hold values between the setters and InitialPanelSettings. They are never null,
        /// because each setter turns null into an empty string.
        /// </summary>
        private string strUserName = string.Empty;
        private string strErrorMessage = string.Empty;
        private string strSyncCaption = string.Empty;

        public DesktopNotify()
        {
            InitializeComponent();
            // This is the default caption until SetSyncCaption replaces it.
            strSyncCaption = LocalizationUtility.GetLocalizedMessage("MSG_FILES_PRESENT_ACC");
        }

        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.lblClose = new Label();
            this.lblUserName = new Label();
            this.lblMessage = new Label();
            this.btnUpgrade = new Button();
            this.SuspendLayout();

            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.lblTitle.ForeColor = Color.FromArgb(0, 113, 188);
            this.lblTitle.Location = new Point(10, 8);
            this.lblTitle.Size = new Size(270, 18);

            this.lblClose.Name = "lblClose";
            this.lblClose.Text = "X";
            this.lblClose.Cursor = Cursors.Hand;
            this.lblClose.Location = new Point(300, 8);
            this.lblClose.Size = new Size(14, 16);
            this.lblClose.Click += new EventHandler(this.lblClose_Click);

            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Location = new Point(10, 30);
            this.lblUserName.Size = new Size(300, 16);

            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Location = new Point(10, 52);
            this.lblMessage.Size = new Size(300, 150);

            this.btnUpgrade.Name = "btnUpgrade";
            this.btnUpgrade.Text = "Upgrade";
            this.btnUpgrade.Location = new Point(230, 208);
            this.btnUpgrade.Size = new Size(80, 24);
            this.btnUpgrade.Visible = false;
            this.btnUpgrade.Click += new EventHandler(this.btnUpgrade_Click);

            this.BackColor = Color.FromArgb(251, 253, 254);
            this.ClientSize = new Size(320, 240);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblClose);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnUpgrade);
            this.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "DesktopNotify";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = Util.ProductName;
            this.ResumeLayout(false);
        }

        public void SetUserName(string userName)
        {
            strUserName = userName ?? string.Empty;
        }

        public void SetErrorMessage(string errorMessage)
        {
            strErrorMessage = errorMessage ?? string.Empty;
        }

        /// <summary>The caption of the count of files already present (account, local or device).</summary>
        public void SetSyncCaption(string caption)
        {
            strSyncCaption = caption ?? string.Empty;
        }

        /// <summary>
        /// Fills the window for the given mode. nextTransfer is the text of the next scheduled
        /// job; bShowUpgrade shows the Upgrade button; bAlert marks an alert, or for "status" an
        /// exceeded quota.
        /// </summary>
        public void InitialPanelSettings(string mode, long nTotCnt, long nTotSyncCnt, long nTotErrCnt, long nTotBkdCnt, string nextTransfer, bool bShowUpgrade, bool bAlert)
        {
            string message = string.Empty;
            // The user line is set in every mode, from the name last passed to SetUserName.
            lblUserName.Text = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_DN_USER"), strUserName);
            if (mode == "errornotification")
            {
                lblTitle.Text = LocalizationUtility.GetLocalizedMessage("MSG_DN_ALERT");
                // An alert shows only the stored error text; the counts are not used in this mode.
                message = strErrorMessage;
            }
            else if (mode == "status")
            {
                lblTitle.Text = LocalizationUtility.GetLocalizedMessage("MSG_DN_STATUS");
                // In status mode, bAlert adds the quota line. With no alert and no next transfer,
                // the message stays empty.
                if (bAlert)
                {
                    message = LocalizationUtility.GetLocalizedMessage("MSG_QUOTA_EXCEEDED") + "\n\n";
                }
            }
            else
            {
                // For counts 10, 7, 0 and 3: considered 10, already present 7, backed up 3; the
                // failed line only when some failed.
                lblTitle.Text = LocalizationUtility.GetLocalizedMessage("MSG_DN_SUMMARY");
                message = LocalizationUtility.GetLocalizedMessage("MSG_DN_CONSIDERED") + nTotCnt + "\n" + strSyncCaption + ": " + nTotSyncCnt + "\n";
                if (nTotErrCnt != 0)
                {
                    message += LocalizationUtility.GetLocalizedMessage("MSG_DN_FAILED") + nTotErrCnt + "\n";
                }
                message += LocalizationUtility.GetLocalizedMessage("MSG_DN_BACKEDUP") + nTotBkdCnt;
            }
            if (!string.IsNullOrEmpty(nextTransfer))
            {
                // Trailing newlines are trimmed so exactly one blank line comes before the next
                // transfer. For example, "quota\n\n" plus "Next: 9 PM" gives "quota\n\nNext: 9
                // PM". If the message is empty, the next transfer stands alone with no leading
                // blank lines.
                message = (message.Length > 0 ? message.TrimEnd('\n') + "\n\n" : string.Empty) + nextTransfer;
            }
            lblMessage.Text = message;
            lblTitle.ForeColor = bAlert ? Color.FromArgb(200, 30, 30) : Color.FromArgb(0, 113, 188);
            btnUpgrade.Visible = bShowUpgrade;

            Rectangle work = Screen.PrimaryScreen.WorkingArea;
            // The window is placed 10 pixels in from the right and bottom edges of the working
            // area, which excludes the taskbar. This runs on every fill, so the window follows a
            // change of screen size.
            this.Location = new Point(work.Right - this.Width - 10, work.Bottom - this.Height - 10);
        }

        private void lblClose_Click(object sender, EventArgs e)
        {
            this.Hide();
        }

        private void btnUpgrade_Click(object sender, EventArgs e)
        {
            try
            {
                // The link comes from the resource table; an empty entry opens nothing.
                if (ResourceDictionary.Resources.GetResource("UpgradeLink").Length > 0)
                {
                    Process.Start(ResourceDictionary.Resources.GetResource("UpgradeLink"));
                }
            }
            catch (Exception)
            {
            }
            // The window hides whether or not a link was opened.
            this.Hide();
        }
    }
}
