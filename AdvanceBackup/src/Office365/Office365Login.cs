/*
 * Collects Office 365 administrator credentials and hands them to a backend over the shared TCP
 * client, then exposes the result through public properties. The constructor subscribes
 * Instance_MessageReceived to TCPClientWrapper.Instance; the Login click validates the inputs and
 * sends an Office365LoginCommand. The reply comes back through Instance_MessageReceived, which
 * re-enables the inputs and then either shows an error or saves the username to the AutoComp.ini
 * autocomplete list, stores the mailbox list and sets DialogResult. ApplicationDetails must be set
 * before the form loads, or the INI steps throw and are swallowed by their empty catch blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using IDComponent;
using IDComponent.Utility;
using UserControls;
using UserControls.Utility;
using IDComponent.AppResource;
using IDComponent.TCP;

namespace AdvanceBackup.Office365
{
    public partial class Office365Login : RoundEdgedForm
    {
        #region Variables
        /// <summary>
        /// WM_NCLBUTTONDOWN (161) and HT_CAPTION (2) are sent together in Office365Login_MouseDown
        /// so that a press anywhere on the form acts like a press on a title bar, which lets the
        /// borderless form be dragged.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 161;
        public const int HT_CAPTION = 2;

        /// <summary>
        /// Created in the constructor and used for INI reads and writes and for trace output; if
        /// construction fails before it is set, every later use throws into a catch.
        /// </summary>
        private IDComponent.Utility.Util objUtil;
        #endregion

        #region Delegates

        /// <summary>
        /// Matches Instance_MessageReceived's signature so the handler can pass itself to
        /// Control.Invoke.
        /// </summary>
        public delegate void ParameterizedMethodInvoker(object param, TCPMessage message);

        #endregion

        #region DLL Imports

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();
        #endregion

        #region Constructor

        public Office365Login()
        {
            InitializeComponent();
            try
            {
                objUtil = new Util(Util.GetLocalPath(), Application.StartupPath);
                // The singleton event holds a reference to this form until the handler is removed
                // again by pictLoginClose_Click or by the end of Office365DBList handling.
                TCPClientWrapper.Instance.MessageReceived += new MessageReceivedEventHandler(Instance_MessageReceived);
                TCPClientWrapper.Instance.SendMessage(new SQLInstanceList());
                if (this.StopServicePolling != null)
                {
                    StopServicePolling(this, new Util.StatusEventArgs("1"));
                }

                // Keeps the textbox's right edge fixed and moves its left edge to 5 px past the
                // label. With the designer values (right 91+258=349, label right 17+66=83), the
                // width becomes 349-83-5=261 and Left becomes 88; the AutoSize label may have a
                // different measured width at run time.
                txtUserName.Width = txtUserName.Right - LBLUSERNAME.Right - 5;
                txtUserName.Left = LBLUSERNAME.Right + 5;
                // The password box copies the username box's width and left edge so the two stay
                // aligned.
                txtPassword.Width = txtUserName.Width;
                txtPassword.Left = txtUserName.Left;
            }
            catch { }
        }

        private void Office365Login_Load(object sender, EventArgs e)
        {
            try
            {
                // Replaces the designer's '*' PasswordChar with the system's masking character.
                txtPassword.UseSystemPasswordChar = true;
                string strUserNames = string.Empty;
                // The INI value holds earlier usernames as one comma-separated string.
                objUtil.ReadFromIni(ApplicationDetails.AppDataPath + @"IBCOMMON\", @"AutoComp.ini", @"Office365Login", "UserName", ref strUserNames);
                if (!string.IsNullOrEmpty(strUserNames))
                {
                    // RemoveEmptyEntries drops blanks left by leading or doubled commas.
                    string[] arr = strUserNames.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    AutoCompleteStringCollection source = new AutoCompleteStringCollection();
                    source.AddRange(arr);
                    txtUserName.AutoCompleteCustomSource = source;
                }
            }
            catch { }
        }

        #endregion

        #region Private Functions

        private void Instance_MessageReceived(Object sender, TCPMessage message)
        {
            // Replies can arrive off the UI thread. Invoke runs this same method synchronously on
            // the UI thread, where it takes the else branch.
            if (this.InvokeRequired)
            {
                this.Invoke(new ParameterizedMethodInvoker(Instance_MessageReceived), sender, message);
            }
            else
            {
                // Other message types and other command types fall through without any effect.
                if (message is AdvanceBackupResponse)
                {
                    if (this.StopServicePolling != null)
                    {
                        StopServicePolling(this, new Util.StatusEventArgs("0"));
                    }
                    AdvanceBackupResponse response = message as AdvanceBackupResponse;
                    AdvanceCommands cmdType = response.CommandType;

                    switch (cmdType)
                    {
                        case AdvanceCommands.Office365DBList:
                            // The inputs are re-enabled before the success check, so both the
                            // error path and the success path leave the form usable.
                            pnlConnecting.Hide();
                            txtUserName.Enabled = txtPassword.Enabled = btnOffice365Login.Enabled = true;
                    
                            if (!response.IsSuccess)
                            {
                                objUtil.Write_Trace("Office365Login - Error Message: " + response.ErrorMessage.ToString());
                                string str = string.Empty;
                                // Both HTTP-style codes 404 and 401 produce the same mismatch text
                                // with the raw error appended; any other error is shown as it is.
                                // The early return keeps the handler subscribed, so the user can
                                // retry.
                                if (response.ErrorMessage.Contains("(404)"))
                                {
                                    str = "Unable to connect to server. Username or password mismatch.\n\nReason: " + response.ErrorMessage;
                                }
                                else if (response.ErrorMessage.Contains("(401)"))
                                {
                                    str = "Unable to connect to server. Username or password mismatch.\n\nReason: " + response.ErrorMessage;
                                }
                                else
                                {
                                    str = response.ErrorMessage;
                                }
                                UserControls.MessageBoxForm.Show(str);
                                return;
                            }


                            try
                            {
                                string strUserNames = string.Empty;
                                objUtil.ReadFromIni(ApplicationDetails.AppDataPath + @"IBCOMMON\", @"AutoComp.ini", @"Office365Login", "UserName", ref strUserNames);
                                List<string> strListMail = new List<string>(strUserNames.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                                if (!strListMail.Contains(txtUserName.Text))
                                {
                                    strUserNames = strUserNames + "," + txtUserName.Text;
                                    objUtil.WriteIntoIni(ApplicationDetails.AppDataPath + @"IBCOMMON\", @"AutoComp.ini", @"Office365Login", "UserName", strUserNames.Trim(new char[] { ',' }));
                                }
                                txtUserName.Invalidate();
                                if (!string.IsNullOrEmpty(strUserNames.Trim(new char[] { ',' })))
                                {
                                    // The autocomplete list is rebuilt from the untrimmed string;
                                    // RemoveEmptyEntries discards the stray comma.
                                    string[] arr = strUserNames.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                    AutoCompleteStringCollection source = new AutoCompleteStringCollection();
                                    source.AddRange(arr);
                                    txtUserName.AutoCompleteCustomSource = source;


                                }
                                strListMail.Clear();
                            }
                            catch { }
                           
                            if (response.Response != null)
                            {
                                // The "as" cast yields null if Response is not a List<string>. The
                                // property is replaced whenever Response is non-null; otherwise it
                                // keeps any earlier value.
                                List<string> mailBoxes = response.Response as List<string>;
                                Office365MailBoxes = mailBoxes;
                                try
                                {
                                    string output1 = string.Empty;
                                    foreach (string db in Office365MailBoxes)
                                    {
                                        // The trace line joins the names with a leading '#', so
                                        // ["db1","db2"] becomes "#db1#db2".
                                        output1 = output1 + "#" + db;
                                    }
                                    objUtil.Write_Trace("Office365 Login output: " + output1);
                                }
                                catch
                                {

                                }

                            }
                            // A null or empty list cancels the dialog. If the form is shown
                            // modally, setting DialogResult closes it.
                            if (Office365MailBoxes == null || Office365MailBoxes.Count <= 0)
                            {
                                MessageBoxForm.Show(LocalizationUtility.GetLocalizedMessage("MSG_OFFICE365_NO_DBS"), string.Empty, MessageBoxFormButtons.Ok);
                                objUtil.Write_Trace("Unable to retrieve the database details.");
                                this.DialogResult = DialogResult.Cancel;
                                TCPClientWrapper.Instance.MessageReceived -= new MessageReceivedEventHandler(Instance_MessageReceived);
                                return;
                            }
                            // The credentials are copied to the public properties only after a
                            // non-empty mailbox list is received.
                            UserName = txtUserName.Text;
                            Password = txtPassword.Text;
                            this.DialogResult = DialogResult.OK;
                            TCPClientWrapper.Instance.MessageReceived -= new MessageReceivedEventHandler(Instance_MessageReceived);
                            break;
                    }
                }
            }
        }
        #endregion

        #region Public Properties

        public List<string> Office365MailBoxes { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public AppDetails ApplicationDetails { get; set; }

        #endregion

        #region Private Methods

        private bool ValidateMailId(string strMailId)
        {
            int intTemp = 0;
            try
            {
                intTemp = strMailId.IndexOf('@');
                if (intTemp <= 0)
                {
                    return false;
                }
                else if (intTemp + 1 == strMailId.Length)
                {
                    return false;
                }
                else if (strMailId.Substring(intTemp + 1, 1) == ".")
                {
                    return false;
                }
                else if (!strMailId.Substring(intTemp + 1).Contains("."))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Form Events

        /// <summary>
        /// Checks run in order: blank username, then format, then blank password. The first failure
        /// shows a message and stops. The server's answer arrives later in
        /// Instance_MessageReceived, not here.
        /// </summary>
        private void btnOffice365Login_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtUserName.Text))
                {
                    MessageBoxForm.Show("Username cannot be blank");
                    return;
                }
                if (!ValidateMailId(txtUserName.Text))
                {
                    MessageBoxForm.Show(LocalizationUtility.GetLocalizationString("MSG_VALID_EMAIL"));
                    txtUserName.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(txtPassword.Text))
                {
                    UserControls.MessageBoxForm.Show(LocalizationUtility.GetLocalizedMessage("MSG_SQL_PSWD_EMPTY"));
                    return;
                }
                pnlConnecting.Show();
                // Disabling the inputs and the button blocks a second command while the first
                // reply is still pending.
                txtUserName.Enabled = txtPassword.Enabled = btnOffice365Login.Enabled = false;
                TCPClientWrapper.Instance.SendMessage(new Office365LoginCommand(txtUserName.Text, txtPassword.Text, string.Empty));
                if (this.StopServicePolling != null)
                {
                    StopServicePolling(this, new Util.StatusEventArgs("1"));
                }
                
            }
            catch (Exception ex)
            {
                // If the send fails, the catch undoes the connecting state so the user can try
                // again.
                pnlConnecting.Hide();
                txtUserName.Enabled = txtPassword.Enabled = btnOffice365Login.Enabled = true;
                objUtil.Write_Trace("Office365Login - Error Message: " + ex.Message);
                UserControls.MessageBoxForm.Show(ex.Message);
            }
        }

        private void pictLoginClose_Click(object sender, EventArgs e)
        {
            try
            {
                // The handler is removed before closing so the singleton no longer calls into this
                // form.
                TCPClientWrapper.Instance.MessageReceived -= new MessageReceivedEventHandler(Instance_MessageReceived);
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch { }
        }

        private void Office365Login_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // ReleaseCapture releases the mouse capture the form took on the press, so the
                // window manager can start the move.
                ReleaseCapture();
                Office365Login.SendMessage(Handle, Office365Login.WM_NCLBUTTONDOWN, Office365Login.HT_CAPTION, 0);
            }
            catch { }
        }

        private void lnkImpersonationHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The link target is looked up from the resource dictionary and opened with the
                // shell's default handler; any failure is ignored.
                System.Diagnostics.Process.Start(ResourceDictionary.Resources.GetResource("Office365Rights"));
            }
            catch { }
        }

        #endregion
    }
}
