/*
 * Hosts the AdvancedBackup control in a plain form, the way a main window would. The control fills
 * the window, and a header, a status line and a Home button are docked around it. The control's
 * navigation and request events only change the header or status text. Home resets the control
 * unless a restore is running. Main loads the resource table before it creates any form, then runs
 * this one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AdvanceBackup;
using IDComponent.AppResource;
using IDComponent.Utility;
using UserControls;

namespace AdvanceBackupExample
{
    /// <summary>
    /// A host of the AdvancedBackup control, as the product's main window would be: a title that
    /// follows the control's navigation, a Home button, and the control's requests shown in a
    /// status line.
    /// </summary>
    public class HostForm : Form
    {
        private readonly AdvancedBackup advancedBackup = new AdvancedBackup();
        private readonly Label lblHeader = new Label();
        private readonly Label lblStatus = new Label();
        private readonly Button btnHome = new Button();

        public HostForm()
        {
            Text = "Advanced backup example";
            ClientSize = new Size(800, 590);

            lblHeader.Dock = DockStyle.Top;
            lblHeader.Height = 36;
            lblHeader.Font = new Font("Arial", 16F, FontStyle.Bold, GraphicsUnit.Pixel);
            lblHeader.Text = "Advanced backup / restore";
            btnHome.Text = "Home";
            btnHome.Dock = DockStyle.Bottom;
            lblStatus.Dock = DockStyle.Bottom;
            lblStatus.Height = 22;

            advancedBackup.Dock = DockStyle.Fill;
            // ApplicationDetails gives the control the local data path that Util.GetLocalPath
            // returns.
            advancedBackup.ApplicationDetails = new AppDetails { AppDataPath = Util.GetLocalPath() };
            advancedBackup.IsFromLocalBackup = false;
            advancedBackup.Navigated += e => lblHeader.Text = e.HeaderText;
            advancedBackup.HandleServiceStopped += (s, e) => MessageBoxForm.Show("The backup service is not running.");
            advancedBackup.LaunchSchedulerScreen += e => lblStatus.Text = "Scheduler asked for " + e.BackupSetType;
            advancedBackup.RefreshSchedulerScreen += () => lblStatus.Text = "Scheduler refresh asked";
            // Only the exact status "1" reads as paused; any other value, empty included, reads as
            // resumed.
            advancedBackup.StopServicePolling += (s, e) => lblStatus.Text = e.Status == "1" ? "Service polling paused" : "Service polling resumed";
            advancedBackup.VersionInfoVisibleChanged += (s, e) => lblStatus.Text = e.Visible ? "Version info shown" : "Version info hidden";
            btnHome.Click += (s, e) =>
            {
                // A restore running on a page keeps the control where it is.
                if (!advancedBackup.IsRestoreInProgress)
                    advancedBackup.ResetControls();
            };

            // The Fill control is added first on purpose. Docking is laid out from the last
            // control added back to the first, so btnHome takes the very bottom, lblStatus sits
            // above it, lblHeader takes the top, and advancedBackup fills whatever is left.
            Controls.Add(advancedBackup);
            Controls.Add(lblHeader);
            Controls.Add(lblStatus);
            Controls.Add(btnHome);
        }

        [STAThread]
        private static void Main()
        {
            // The resources are loaded before any form is built, so they are ready for everything
            // the form and the control read later.
            ResourceDictionary.Resources.LoadResources(1);
            Application.EnableVisualStyles();
            Application.Run(new HostForm());
        }
    }
}
