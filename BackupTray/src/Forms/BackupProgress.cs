/*
 * Shows the progress of one backup, restore or local backup job in a fixed window. The caller
 * drives it through the setters as progress arrives. SetTitle names the job.
 * SetResetBkpProgressctl switches between a status-only view and the file, bar and percentage
 * view. UpdateProgressBar and SetProgressBarValue move the bar. EnableDisableTimer runs a
 * one-second clock showing the time since it was last started. When the user closes the window it
 * is only hidden, so the same instance and its state remain for later use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BackupTray.Classes;
using UserControls.Utility;

namespace BackupTray
{
    /// <summary>
    /// "Backup - Progress": the file being sent, the total percentage, the bandwidth and the
    /// state of the running job, as the tray receives it from the service.
    /// </summary>
    public class BackupProgress : Form
    {
        private Label lblStatus;
        private Label lblFileName;
        private ProgressBar pbTotal;
        private Label lblPercentage;
        private Label lblBandwidth;
        private Label lblPaused;
        private Label lblElapsed;
        private Timer timerElapsed;
        /// <summary>
        /// EnableDisableTimer resets this when the clock starts. Until then it holds the time the
        /// window was created.
        /// </summary>
        private DateTime dtStarted = DateTime.Now;

        /// <summary>The user whose job the window shows.</summary>
        public string UserName { get; set; }

        public BackupProgress()
        {
            UserName = string.Empty;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblStatus = new Label();
            this.lblFileName = new Label();
            this.pbTotal = new ProgressBar();
            this.lblPercentage = new Label();
            this.lblBandwidth = new Label();
            this.lblPaused = new Label();
            this.lblElapsed = new Label();
            this.timerElapsed = new Timer();
            this.SuspendLayout();

            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Location = new Point(12, 12);
            this.lblStatus.Size = new Size(396, 34);

            this.lblFileName.Name = "lblFileName";
            this.lblFileName.AutoEllipsis = true;
            this.lblFileName.Location = new Point(12, 50);
            this.lblFileName.Size = new Size(396, 18);

            this.pbTotal.Name = "pbTotal";
            this.pbTotal.Location = new Point(12, 72);
            this.pbTotal.Size = new Size(340, 18);
            this.pbTotal.Maximum = 100;

            this.lblPercentage.Name = "lblPercentage";
            this.lblPercentage.Location = new Point(358, 72);
            this.lblPercentage.Size = new Size(50, 18);

            this.lblBandwidth.Name = "lblBandwidth";
            this.lblBandwidth.Location = new Point(12, 98);
            this.lblBandwidth.Size = new Size(200, 18);

            this.lblElapsed.Name = "lblElapsed";
            this.lblElapsed.Location = new Point(220, 98);
            this.lblElapsed.Size = new Size(188, 18);

            this.lblPaused.Name = "lblPaused";
            this.lblPaused.ForeColor = Color.FromArgb(200, 30, 30);
            this.lblPaused.Location = new Point(12, 120);
            this.lblPaused.Size = new Size(396, 18);
            this.lblPaused.Visible = false;

            this.timerElapsed.Interval = 1000;
            this.timerElapsed.Tick += new EventHandler(this.timerElapsed_Tick);

            this.ClientSize = new Size(420, 146);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.pbTotal);
            this.Controls.Add(this.lblPercentage);
            this.Controls.Add(this.lblBandwidth);
            this.Controls.Add(this.lblElapsed);
            this.Controls.Add(this.lblPaused);
            this.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "BackupProgress";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Backup - Progress";
            this.FormClosing += new FormClosingEventHandler(this.BackupProgress_FormClosing);
            this.ResumeLayout(false);
        }

        /// <summary>"Backup", "Restore" or "Local Backup"; the window is titled "&lt;title&gt; - Progress".</summary>
        public void SetTitle(string title)
        {
            this.Text = title + " - Progress";
        }

        public void SetLablebox(string text)
        {
            lblStatus.Text = text;
        }

        /// <summary>True shows the file, bar and percentage of a running transfer; false only the status line.</summary>
        public void SetResetBkpProgressctl(bool bShowProgress)
        {
            lblFileName.Visible = pbTotal.Visible = lblPercentage.Visible = bShowProgress;
            if (bShowProgress)
            {
                // Switching to the progress view clears the status line, so a message from before
                // the transfer doesn't linger.
                lblStatus.Text = string.Empty;
            }
        }

        public void SetProgressBarValue(int value)
        {
            // The value is clamped to Minimum..Maximum (0 to 100), because ProgressBar.Value
            // throws outside that range. For example, 120 becomes 100 and -5 becomes 0, and the
            // label shows the clamped value.
            pbTotal.Value = Math.Max(pbTotal.Minimum, Math.Min(pbTotal.Maximum, value));
            lblPercentage.Text = pbTotal.Value + "%";
        }

        /// <summary>Shows the file of the record and its total percentage.</summary>
        public void UpdateProgressBar(AttributeDetails attribute, int optype)
        {
            lblFileName.Text = attribute.fName;
            int percentage;
            // A percentage that isn't an integer, such as an empty string or "45.5", leaves the
            // bar and label unchanged; the file name still updates.
            if (int.TryParse(attribute.fTotpercentage, out percentage))
            {
                SetProgressBarValue(percentage);
            }
        }

        /// <summary>The bandwidth the engine reports (optype 15).</summary>
        public void SetBWValue(string value)
        {
            lblBandwidth.Text = value;
        }

        public void SetRestPauseStatus(bool bPaused)
        {
            // The text is fetched on every call, so it follows a change of language.
            lblPaused.Text = LocalizationUtility.GetLocalizedMessage("MSG_BKP_PAUSE");
            lblPaused.Visible = bPaused;
        }

        /// <summary>Starts or stops the elapsed-time clock of the window.</summary>
        public void EnableDisableTimer(bool bEnable)
        {
            // The start time is taken only when the clock goes from stopped to running. Enabling
            // it again during a job does not restart the count.
            if (bEnable && !timerElapsed.Enabled)
            {
                dtStarted = DateTime.Now;
            }
            timerElapsed.Enabled = bEnable;
        }

        public void RerenderWindow()
        {
            LocalizationUtility.RenderControls(this);
        }

        private void timerElapsed_Tick(object sender, EventArgs e)
        {
            TimeSpan elapsed = DateTime.Now.Subtract(dtStarted);
            // Hours are total hours, so they can go past 24. For example, 26 h 5 min 9 s shows as
            // 26:05:09.
            lblElapsed.Text = string.Format("{0:00}:{1:00}:{2:00}", (int)elapsed.TotalHours, elapsed.Minutes, elapsed.Seconds);
        }

        // The tray keeps one progress window: closing it only hides it.
        private void BackupProgress_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Other close reasons, such as the application exiting or Windows shutting down, still
            // close the form.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
