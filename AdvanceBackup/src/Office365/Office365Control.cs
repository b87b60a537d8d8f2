/*
 * Lists the Office 365 mailboxes of a tenant after a sign-in. The Login button opens an
 * Office365Login dialog and hands it the page's ApplicationDetails. When the dialog ends with OK,
 * its user name and mailbox list are copied into the page. The dialog's StopServicePolling
 * requests are passed on to the page's own subscribers. Reset clears the user name and the list,
 * so a page reused for a new launch starts empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IDComponent.Utility;
using UserControls;

namespace AdvanceBackup.Office365
{
    /// <summary>
    /// The Office 365 page: Login opens Office365Login, which signs in through the service; the
    /// mailboxes it returns are listed here.
    /// </summary>
    public class Office365Control : WorkloadPage
    {
        #region Controls

        private CustomButton btnLogin;
        private ListBox lstMailBoxes;

        #endregion

        public event EventHandler<Util.StatusEventArgs> StopServicePolling;

        public Office365Control()
            : base("Office 365 Exchange Mailbox", "mailboxes", BackupSetType.Office365Mailbox)
        {
            btnLogin = NewPageButton("btnLogin", "Login", new Point(140, 100));
            btnLogin.Click += new EventHandler(btnLogin_Click);

            lstMailBoxes = new ListBox();
            lstMailBoxes.Name = "lstMailBoxes";
            lstMailBoxes.Location = new Point(20, 140);
            lstMailBoxes.Size = new Size(400, 200);

            this.Controls.Add(btnLogin);
            this.Controls.Add(lstMailBoxes);
        }

        /// <summary>The administrator signed in with, empty until a login succeeds.</summary>
        public string UserName { get; private set; }

        public override bool Launch(bool isBackup, bool isFromLocalBackup)
        {
            // The base launch runs first, so the page message set next replaces any text the base
            // put there. The method always returns true.
            base.Launch(isBackup, isFromLocalBackup);
            lblPageMessage.Text = "Log in with an Office 365 global administrator account to list the mailboxes.";
            return true;
        }

        public override void Reset()
        {
            base.Reset();
            UserName = string.Empty;
            lstMailBoxes.Items.Clear();
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog is disposed when this block ends, so its user name and mailboxes are
                // copied out while it still exists.
                using (Office365Login login = new Office365Login())
                {
                    login.ApplicationDetails = ApplicationDetails;
                    login.StopServicePolling += new EventHandler<Util.StatusEventArgs>(login_StopServicePolling);
                    // Cancelling or closing the dialog leaves the earlier user name and mailbox
                    // list as they were.
                    if (login.ShowDialog(this) == DialogResult.OK)
                    {
                        UserName = login.UserName;
                        // The list is cleared before it is filled, so a second login replaces the
                        // mailboxes rather than adding to them. The message then shows the count,
                        // e.g. "12 mailboxes of admin".
                        lstMailBoxes.Items.Clear();
                        foreach (string mailBox in login.Office365MailBoxes)
                        {
                            lstMailBoxes.Items.Add(mailBox);
                        }
                        lblPageMessage.Text = string.Format("{0} mailboxes of {1}.", login.Office365MailBoxes.Count, login.UserName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only written to the trace file; the user sees no message.
                new Util(Util.GetLocalPath(), Application.StartupPath).Write_Trace("Error in Office365Control.btnLogin_Click: " + ex.Message);
            }
        }

        private void login_StopServicePolling(object sender, Util.StatusEventArgs e)
        {
            if (StopServicePolling != null)
            {
                // The event is raised again with this page as the sender, so subscribers see the
                // page rather than the dialog.
                StopServicePolling(this, e);
            }
        }
    }
}
