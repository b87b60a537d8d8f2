/*
 * Lists the jobs of the schedule file in a window that is hidden rather than closed.
 * ManageSchControl reads the file through Util and parses each non-empty line into a
 * GlobalType.Scheduledval. It drops jobs with no backup set name and, on request, jobs of other
 * users. The rest are kept in an array that fills the list view and answers IsSchForCurrentUser.
 * The form itself adds only a Close button and first-row selection. ReadSchData must run before
 * either the list or IsSchForCurrentUser reflects the file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using IDComponent.AppResource;
using IDComponent.Utility;
using UserControls.Utility;

namespace BackupTray
{
    /// <summary>"Manage all the scheduled jobs": the jobs of the schedule file, one row each.</summary>
    public class ManageScheduler : Form
    {
        /// <summary>
        /// It is public, so code outside the form can call ReadSchData and reach the list directly.
        /// </summary>
        public ManageSchControl ManageSch;
        private Button btnClose;

        public ManageScheduler()
        {
            this.ManageSch = new ManageSchControl();
            this.btnClose = new Button();
            this.SuspendLayout();
            this.ManageSch.Name = "ManageSch";
            this.ManageSch.Location = new Point(0, 0);
            this.ManageSch.Size = new Size(560, 260);
            this.btnClose.Name = "btnClose";
            this.btnClose.Text = "Close";
            this.btnClose.Location = new Point(470, 268);
            this.btnClose.Size = new Size(80, 26);
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.ClientSize = new Size(560, 302);
            this.Controls.Add(this.ManageSch);
            this.Controls.Add(this.btnClose);
            this.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "ManageScheduler";
            this.Text = "Manage all the scheduled jobs";
            this.FormClosing += new FormClosingEventHandler(this.ManageScheduler_FormClosing);
            this.ResumeLayout(false);
        }

        /// <summary>Selects the first job of the list, if any.</summary>
        public void IntializeSelectedRecord()
        {
            // With an empty list, nothing is selected and the focus is left where it was.
            if (ManageSch.Sch_list_lv.Items.Count > 0)
            {
                ManageSch.Sch_list_lv.Items[0].Selected = true;
                // Select gives the list the focus, so the first row shows as the active selection.
                ManageSch.Sch_list_lv.Select();
            }
        }

        public void RerenderWindow()
        {
            LocalizationUtility.RenderControls(this);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Hide();
        }

        // The tray keeps the window: closing only hides it.
        private void ManageScheduler_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
    }

    /// <summary>The list of the scheduled jobs read from the schedule file.</summary>
    public class ManageSchControl : UserControl
    {
        public ListView Sch_list_lv;
        /// <summary>
        /// The array starts empty, so IsSchForCurrentUser returns false until ReadSchData has run.
        /// Each read replaces the whole array.
        /// </summary>
        private GlobalType.Scheduledval[] schedules = new GlobalType.Scheduledval[0];

        public ManageSchControl()
        {
            this.Sch_list_lv = new ListView();
            this.Sch_list_lv.Name = "Sch_list_lv";
            this.Sch_list_lv.Dock = DockStyle.Fill;
            this.Sch_list_lv.View = View.Details;
            this.Sch_list_lv.FullRowSelect = true;
            this.Sch_list_lv.Columns.Add("Backup set", 200);
            this.Sch_list_lv.Columns.Add("User", 180);
            this.Sch_list_lv.Columns.Add("Days", 160);
            this.Controls.Add(this.Sch_list_lv);
        }

        /// <summary>
        /// Reads the jobs of the schedule file; bCurrentUserOnly keeps only the signed-in user's,
        /// bFillList also puts them into Sch_list_lv.
        /// </summary>
        public void ReadSchData(bool bCurrentUserOnly, bool bFillList)
        {
            string localPath = string.Empty, exePath = string.Empty;
            // Both paths come back through ref. The schedule file and the profile INI are looked
            // for in the common folder under the local path.
            new FileReadWrite().GetLocalandAppDataPath(ref localPath, ref exePath);
            Util objUtil = new Util(localPath, exePath);
            string folder = localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\";
            try
            {
                string userName = string.Empty;
                // The signed-in user is read from the profile INI. With bCurrentUserOnly, each
                // job's username is compared with it.
                objUtil.ReadUserProfile(folder, ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "UserName", ref userName);
                System.Collections.Generic.List<GlobalType.Scheduledval> list = new System.Collections.Generic.List<GlobalType.Scheduledval>();
                string data = string.Empty;
                // A missing schedule file leaves data empty. That gives no jobs and an empty list,
                // not an error.
                if (File.Exists(folder + ResourceDictionary.Resources.GetResource("schDataFile")))
                {
                    objUtil.Read_File(folder, ResourceDictionary.Resources.GetResource("schDataFile"), ref data);
                }
                foreach (string line in data.Split('\n'))
                {
                    // Whitespace-only lines are skipped, such as the empty piece after a final
                    // newline.
                    if (line.Trim() == "")
                    {
                        continue;
                    }
                    GlobalType.Scheduledval schedule = new GlobalType.Scheduledval();
                    objUtil.LoadToSchedulerStruct(line, ref schedule);
                    // A job without a backup set name is always dropped. With bCurrentUserOnly, a
                    // job is also dropped when its username differs, compared case-sensitively.
                    if (string.IsNullOrEmpty(schedule.BackupsetName) || (bCurrentUserOnly && schedule.username != userName))
                    {
                        continue;
                    }
                    list.Add(schedule);
                }
                // The array is replaced only after every line has been parsed. An exception before
                // this point leaves the previous jobs in place.
                schedules = list.ToArray();
                if (bFillList)
                {
                    // Clearing first makes each read replace the rows rather than add to them.
                    // Each row holds the set name, the user and the days, in the order of the
                    // three columns.
                    Sch_list_lv.Items.Clear();
                    foreach (GlobalType.Scheduledval schedule in schedules)
                    {
                        Sch_list_lv.Items.Add(new ListViewItem(new string[] { schedule.BackupsetName, schedule.username, schedule.ScheduledForDay }));
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in ManageSch.ReadSchData: " + ex.Message);
            }
        }

        /// <summary>True when a job read last belongs to the user.</summary>
        public bool IsSchForCurrentUser(string userName)
        {
            foreach (GlobalType.Scheduledval schedule in schedules)
            {
                // The match ignores case, unlike the filter in ReadSchData. It returns on the
                // first match, and returns false for an empty array.
                if (string.Equals(schedule.username, userName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
