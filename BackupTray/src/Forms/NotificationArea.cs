/*
 * Fetches a notice for the account from the account server and, when there is one, fills a small
 * window and places it at the bottom right of the screen. InitialPanelSettings posts the user name
 * and password as a form-encoded body and expects a reply of SUCCESS: followed by text. It returns
 * true only in that case, so the caller knows when there is something to show. Any failure returns
 * false and leaves the window's text unchanged: a failed post, any other reply, or an exception.
 * Close only hides the window.
 */
using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using IDComponent.AppResource;
using IDComponent.Connect;
using IDComponent.Utility;

namespace BackupTray
{
    /// <summary>
    /// The daily notice of the account: the account server's message for the user, shown at the
    /// bottom right of the screen.
    /// </summary>
    public class NotificationArea : Form
    {
        private Label lblTitle;
        private Label lblMessage;
        private Button btnClose;

        public NotificationArea()
        {
            this.lblTitle = new Label();
            this.lblMessage = new Label();
            this.btnClose = new Button();
            this.SuspendLayout();
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.lblTitle.Location = new Point(10, 8);
            this.lblTitle.Size = new Size(300, 18);
            this.lblTitle.Text = Util.ProductName;
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Location = new Point(10, 32);
            this.lblMessage.Size = new Size(300, 110);
            this.btnClose.Name = "btnClose";
            this.btnClose.Text = "Close";
            this.btnClose.Location = new Point(230, 148);
            this.btnClose.Size = new Size(80, 24);
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.ClientSize = new Size(320, 180);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnClose);
            this.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "NotificationArea";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Asks the account server (TomcatServerName, the ServerParameters form with op_type
        /// "notification") for the user's notice; true when there is one to show.
        /// </summary>
        public bool InitialPanelSettings(string userName, string password)
        {
            string localPath = string.Empty, exePath = string.Empty;
            new FileReadWrite().GetLocalandAppDataPath(ref localPath, ref exePath);
            try
            {
                string reply;
                // The ServerParameters resource is placed directly before the encoded user name,
                // so it has to end with that field's key and "=". Both values are URL-encoded, so
                // a & or = inside them doesn't split the fields.
                string body = ResourceDictionary.Resources.GetResource("ServerParameters") + HttpUtility.UrlEncode(userName) + "&pwd=" + HttpUtility.UrlEncode(password) + "&op_type=notification";
                HttpConnect objHttp = new HttpConnect(localPath, exePath);
                // Proxy use follows Util.GetProxyStatus. A false result means the post failed, and
                // no notice is shown.
                if (!objHttp.ExecutePost(ResourceDictionary.Resources.GetResource("TomcatServerName"), body, "", new Util(localPath, exePath).GetProxyStatus(), "POST", out reply, "application/x-www-form-urlencoded"))
                {
                    return false;
                }
                // The reply is trimmed so surrounding spaces or newlines don't defeat the prefix
                // test.
                reply = reply.Trim();
                // The reply needs the prefix and at least one character after it. "SUCCESS:Hello"
                // shows "Hello"; a bare "SUCCESS:" or any other reply returns false.
                if (!reply.StartsWith("SUCCESS:") || reply.Length == "SUCCESS:".Length)
                {
                    return false;
                }
                lblMessage.Text = reply.Substring("SUCCESS:".Length);
                Rectangle work = Screen.PrimaryScreen.WorkingArea;
                // The window is positioned only when there is a notice: 10 pixels in from the
                // right and bottom of the primary screen's working area.
                this.Location = new Point(work.Right - this.Width - 10, work.Bottom - this.Height - 10);
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are written to the trace and reported to the caller as no notice.
                new Util(localPath, exePath).Write_Trace("Error in NotificationArea.InitialPanelSettings: " + ex.Message);
                return false;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Hide();
        }
    }
}
