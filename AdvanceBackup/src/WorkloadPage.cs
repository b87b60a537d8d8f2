using System;
using System.Drawing;
using System.Windows.Forms;
using IDComponent.Utility;
using UserControls;

namespace AdvanceBackup
{
    /// <summary>
    /// What the nine workload pages share: Launch opens the page in backup or restore mode and
    /// shows its title and what it found; the Schedule button (backup mode) asks the host for the
    /// scheduler of the workload's backup set. None of the workloads' servers (SQL Server,
    /// Exchange, Oracle, SharePoint, Hyper-V, VMware, Office 365) is present here, so a page finds
    /// no items of its own.
    /// </summary>
    public class WorkloadPage : UserControl
    {
        #region Controls

        protected Label lblPageTitle;
        protected Label lblPageMessage;
        protected CustomButton btnSchedule;

        #endregion

        #region Variables

        private readonly string workloadName;
        private readonly string itemsName;
        private readonly BackupSetType backupSetType;

        #endregion

        #region Events

        public event LaunchScheduleHandler LaunchSchedulerScreen;

        public event RefreshScheduleHandler RefreshSchedulerScreen;

        public event EventHandler<VersionInfoArgs> VersionInfoVisibleChanged;

        #endregion

        protected WorkloadPage(string workloadName, string itemsName, BackupSetType backupSetType)
        {
            this.workloadName = workloadName;
            this.itemsName = itemsName;
            this.backupSetType = backupSetType;

            lblPageTitle = new Label();
            lblPageTitle.Name = "lblPageTitle";
            lblPageTitle.AutoSize = true;
            lblPageTitle.Font = new Font("Arial", 16F, FontStyle.Bold, GraphicsUnit.Pixel);
            lblPageTitle.ForeColor = Color.FromArgb(0, 113, 188);
            lblPageTitle.Location = new Point(20, 20);

            lblPageMessage = new Label();
            lblPageMessage.Name = "lblPageMessage";
            lblPageMessage.AutoSize = true;
            lblPageMessage.Location = new Point(20, 60);

            btnSchedule = NewPageButton("btnSchedule", "Schedule", new Point(20, 100));
            btnSchedule.Visible = false;
            btnSchedule.Click += new EventHandler(btnSchedule_Click);

            this.Controls.Add(lblPageTitle);
            this.Controls.Add(lblPageMessage);
            this.Controls.Add(btnSchedule);
        }

        #region Properties

        public AppDetails ApplicationDetails { get; set; }

        /// <summary>True while a restore started from this page runs.</summary>
        public bool IsRestoreInProgress { get; set; }

        /// <summary>The mode of the last Launch.</summary>
        protected bool IsBackup { get; private set; }

        protected bool IsFromLocalBackup { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens the page for a backup (isBackup) or a restore; isFromLocalBackup when the host
        /// works on a local destination. True when the page can be shown.
        /// </summary>
        public virtual bool Launch(bool isBackup, bool isFromLocalBackup)
        {
            IsBackup = isBackup;
            IsFromLocalBackup = isFromLocalBackup;
            lblPageTitle.Text = workloadName + (isBackup ? " - Backup" : " - Restore");
            lblPageMessage.Text = isBackup
                ? string.Format("No {0} found on this computer.", itemsName)
                : string.Format("No backed-up {0} found.", itemsName);
            btnSchedule.Visible = isBackup;
            return true;
        }

        /// <summary>Returns the page to its state before any Launch.</summary>
        public virtual void Reset()
        {
            IsBackup = false;
            IsFromLocalBackup = false;
            lblPageTitle.Text = string.Empty;
            lblPageMessage.Text = string.Empty;
            btnSchedule.Visible = false;
        }

        #endregion

        #region Private Methods

        private void btnSchedule_Click(object sender, EventArgs e)
        {
            try
            {
                if (LaunchSchedulerScreen != null)
                {
                    LaunchSchedulerScreen(new ScheduleEventArgs(backupSetType));
                }
            }
            catch (Exception ex)
            {
                new Util(Util.GetLocalPath(), Application.StartupPath).Write_Trace("Error in " + GetType().Name + ".btnSchedule_Click: " + ex.Message);
            }
        }

        #endregion

        /// <summary>A button of the page in the product's blue.</summary>
        protected static CustomButton NewPageButton(string name, string text, Point location)
        {
            CustomButton button = new CustomButton();
            button.Name = name;
            button.Text = text;
            button.Size = new Size(110, 28);
            button.Location = location;
            button.ForeColor = SystemColors.Window;
            button.CustomStyle.NormalColor = Color.FromArgb(0, 113, 188);
            button.CustomStyle.MouseHoverColor = Color.FromArgb(38, 134, 198);
            button.CustomStyle.ClickColor = Color.FromArgb(0, 73, 122);
            return button;
        }
    }
}
