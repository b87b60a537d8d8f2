using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using IDComponent.AppResource;
using IDComponent.Utility;
using UserControls.Utility;

namespace UserControls
{
    /// <summary>
    /// The "ViewLogs" window: lists the session logs (LOCALPATH\IBCOMMON\LOGS\*.txt, where
    /// Util.CreateTimeStampFile puts them, newest first) once UserName is set, and shows the one picked.
    /// </summary>
    public class ViewLogs : Form
    {
        #region Variables

        private readonly string m_LocalPath;
        private readonly Util objUtil;
        private string m_UserName = string.Empty;

        private Label lblTitle;
        private ListBox lstLogs;
        private TextBox txtLog;

        #endregion

        public ViewLogs(string localPath, string exePath)
        {
            // A null path becomes empty so that LogFolder can still be built, though Util still
            // gets the value as passed.
            m_LocalPath = localPath ?? string.Empty;
            objUtil = new Util(localPath, exePath);

            // The window title is what other instances look for to bring this window forward.
            this.Text = "ViewLogs";
            this.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.BackColor = Color.White;
            this.ClientSize = new Size(760, 460);
            this.MinimumSize = new Size(500, 300);

            lblTitle = new Label();
            lblTitle.Name = "lblTitle";
            lblTitle.Text = "View Logs";
            lblTitle.Font = new Font("Arial", 16F, FontStyle.Bold, GraphicsUnit.Pixel);
            lblTitle.ForeColor = Color.FromArgb(0, 113, 188);
            lblTitle.Dock = DockStyle.Top;
            lblTitle.Height = 36;
            lblTitle.Padding = new Padding(10, 8, 0, 0);

            lstLogs = new ListBox();
            lstLogs.Name = "lstLogs";
            lstLogs.Dock = DockStyle.Left;
            lstLogs.Width = 220;
            // Without this the list would snap to whole rows and leave a gap under the docked
            // list.
            lstLogs.IntegralHeight = false;
            lstLogs.SelectedIndexChanged += new EventHandler(lstLogs_SelectedIndexChanged);

            txtLog = new TextBox();
            txtLog.Name = "txtLog";
            txtLog.Dock = DockStyle.Fill;
            txtLog.Multiline = true;
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = ScrollBars.Both;
            txtLog.WordWrap = false;
            txtLog.BackColor = Color.White;

            // Docking is laid out from the last control added to the first, so the title takes the
            // top edge, the list the left of what remains, and the log fills the rest.
            this.Controls.Add(txtLog);
            this.Controls.Add(lstLogs);
            this.Controls.Add(lblTitle);
        }

        /// <summary>The signed-in user; setting it lists the logs again.</summary>
        public string UserName
        {
            get { return m_UserName; }
            set
            {
                m_UserName = value ?? string.Empty;
                LoadLogList();
            }
        }

        /// <summary>Shows the current texts again after a language change and refreshes the list.</summary>
        public void RerenderWindow()
        {
            LocalizationUtility.RenderControls(this);
            LoadLogList();
        }

        private string LogFolder
        {
            get
            {
                // "C:\Data" and "C:\Data\" both give "C:\Data\<IBCOMMON>\LOGS\". The trailing
                // backslash is needed because a file name is appended to it directly.
                return m_LocalPath.TrimEnd('\\') + "\\" + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\LOGS\\";
            }
        }

        private void LoadLogList()
        {
            try
            {
                // Clearing comes first, so a window with no user or no log folder shows nothing.
                lstLogs.Items.Clear();
                txtLog.Text = string.Empty;
                if (string.IsNullOrEmpty(m_UserName) || !Directory.Exists(LogFolder))
                    return;

                foreach (FileInfo file in new DirectoryInfo(LogFolder).GetFiles("*.txt").OrderByDescending(f => f.LastWriteTime))
                {
                    lstLogs.Items.Add(file.Name);
                }
                if (lstLogs.Items.Count > 0)
                {
                    // Selecting the first entry raises SelectedIndexChanged, which shows the
                    // newest log.
                    lstLogs.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("ViewLogs - Error in LoadLogList, Reason: " + ex.Message);
            }
        }

        private void lstLogs_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Clearing the list can raise this event with nothing selected.
                if (lstLogs.SelectedItem == null)
                    return;

                // The service may still be writing the log, so it is opened for shared access.
                using (FileStream stream = new FileStream(LogFolder + lstLogs.SelectedItem.ToString(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true))
                {
                    // CRLF is turned into LF first, and then every LF into one NewLine. Reversing
                    // the order would double the CRLF endings. A multiline TextBox breaks lines
                    // only at CRLF.
                    txtLog.Text = reader.ReadToEnd().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("ViewLogs - Error in lstLogs_SelectedIndexChanged, Reason: " + ex.Message);
            }
        }
    }
}
