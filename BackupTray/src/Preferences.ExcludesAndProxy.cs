/*
 * Handles part of the Preferences form: helpers that resolve folder paths for named exclude keys
 * and save each exclude item's checked state, the proxy settings panel, menu commands, the close
 * and minimize picture buttons, port input filtering and right-click tooltips. Proxy and exclude
 * settings go through objUtil.WriteUserProfile and ReadUserProfile into the IBWINIDRIVEINI file
 * under LOCALPATH + IBCOMMON, with the proxy mode under section "Proxy", key "ProxyType". The
 * three proxy mode handlers set which controls are enabled, record the mode, and then call
 * SaveProxyDetailsForSync. LoadProxyDetails rebuilds the panel from the stored values, and
 * OpenSelectedTab runs it each time the window is brought up. Most handlers catch any exception
 * and pass only its message to objUtil.Write_Trace instead of letting it propagate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using IDPC = IDComponent.AppResource;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Web;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security;
using System.Drawing.Imaging;

namespace BackupTray
{
    public partial class Preferences : Form
    {
        #region Excludes


        /// <summary>
        /// Resolves a folder path for the exclude key in sIniKey by matching it against fixed key
        /// names, building each path in a local string. A key that matches no case falls through
        /// the switch, and the method returns without doing anything. Any exception inside is
        /// caught and traced, so callers never see it. Examples are a missing environment variable
        /// or a profile path with no backslash.
        /// </summary>
        private void ReadAndLoadDefExData(String sFileName, ref ListView lstExclude, String sIniKey, Boolean bFolder)
        {
            string appDataFolderName = string.Empty;
            string documentsDirectoryPath = string.Empty;
            object temp = null;
            try
            {
                switch (sIniKey)
                {
                    case "WinDir":
                        // The key is lowered to "windir" and looked up as an environment variable.
                        // A missing variable returns null, ToString then throws, and the catch
                        // traces the error.
                        string item1 = Environment.GetEnvironmentVariable(sIniKey.ToLowerInvariant()).ToString();
                        break;
                    case "Temp":
                        // GetTempPath returns the current user's temporary folder, which ends with
                        // a backslash.
                        string item2 = System.IO.Path.GetTempPath().ToString();
                        break;
                    case "IBFLD":
                        // This is the folder that holds the running executable: "C:\Program
                        // Files\App\app.exe" gives "C:\Program Files\App".
                        string item3 = System.IO.Path.GetDirectoryName(Application.ExecutablePath).ToString();
                        break;
                    case "TempIntDir":
                        break;
                    case "Cookies":
                        break;
                    case "IBFLD_APP":
                        break;
                    case "IBFLD_ALLUSERS":
                        string allUsersPath = Environment.GetEnvironmentVariable("UserProfile");
                        // The last segment of the profile path is dropped and All Users is put in
                        // its place. Example: "C:\Users\name" becomes "C:\Users\All Users\" plus
                        // ELMERAIDRIVE. A profile path with no backslash makes Substring throw,
                        // and the catch below traces that.
                        allUsersPath = allUsersPath.Substring(0, allUsersPath.LastIndexOf(@"\")) + @"\All Users\" + ELMERAIDRIVE;
                        break;
                    
                    case "VistaMusic":
                        // The "Personal" shell folder value is read first from HKEY_CURRENT_USER.
                        // The HKEY_LOCAL_MACHINE key of the same name is tried only when that read
                        // returns null. If both reads are null, the path stays empty.
                        temp = IDComponent.Utility.Util.ReadFromRegistry("HKEY_CURRENT_USER", @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Personal");
                        if (temp != null)
                        {
                            documentsDirectoryPath = temp.ToString();
                        }
                        else
                        {
                            temp = IDComponent.Utility.Util.ReadFromRegistry("HKEY_LOCAL_MACHINE", @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Personal");
                            if (temp != null)
                            {
                                documentsDirectoryPath = temp.ToString();
                            }
                        }

                        // Vista
                        if (!string.IsNullOrEmpty(documentsDirectoryPath) && documentsDirectoryPath.EndsWith(@"\"))
                        {
                            // TrimEnd strips every trailing backslash, so the join below adds
                            // exactly one. "D:\Docs\" becomes "D:\Docs" and then "D:\Docs\My
                            // Music". A root such as "D:\" becomes "D:" and then "D:\My Music".
                            documentsDirectoryPath = documentsDirectoryPath.TrimEnd('\\');
                        }

                        // If neither registry read found a value, the result is just "\My Music",
                        // which is relative to the current drive's root.
                        string item6 = (documentsDirectoryPath + @"\" + "My Music");
                        break;
                    case "VistaVideos":
                        // This uses the same lookup, fallback and trimming as the music case, with
                        // "My Videos" appended.
                        temp = IDComponent.Utility.Util.ReadFromRegistry("HKEY_CURRENT_USER", @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Personal");
                        if (temp != null)
                        {
                            documentsDirectoryPath = temp.ToString();
                        }
                        else
                        {
                            temp = IDComponent.Utility.Util.ReadFromRegistry("HKEY_LOCAL_MACHINE", @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Personal");
                            if (temp != null)
                            {
                                documentsDirectoryPath = temp.ToString();
                            }
                        }

                        // Vista
                        if (!string.IsNullOrEmpty(documentsDirectoryPath) && documentsDirectoryPath.EndsWith(@"\"))
                        {
                            documentsDirectoryPath = documentsDirectoryPath.TrimEnd('\\');
                        }

                        string item7 = (documentsDirectoryPath + @"\" + "My Videos");
                        break;
                    case "VistaPictures":
                        // This uses the same lookup, fallback and trimming as the music case, with
                        // "My Pictures" appended.
                        temp = IDComponent.Utility.Util.ReadFromRegistry("HKEY_CURRENT_USER", @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Personal");
                        if (temp != null)
                        {
                            documentsDirectoryPath = temp.ToString();
                        }
                        else
                        {
                            temp = IDComponent.Utility.Util.ReadFromRegistry("HKEY_LOCAL_MACHINE", @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Personal");
                            if (temp != null)
                            {
                                documentsDirectoryPath = temp.ToString();
                            }
                        }

                        // Vista
                        if (!string.IsNullOrEmpty(documentsDirectoryPath) && documentsDirectoryPath.EndsWith(@"\"))
                        {
                            documentsDirectoryPath = documentsDirectoryPath.TrimEnd('\\');
                        }

                        string item8 = (documentsDirectoryPath + @"\" + "My Pictures");
                        break;
                    
                    case "VistaApplicationData":
                        // Here the registry value is "Local AppData" rather than "Personal", again
                        // falling back from the current user's key to the machine key.
                        temp = IDComponent.Utility.Util.ReadFromRegistry("HKEY_CURRENT_USER", @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData");
                        if (temp != null)
                        {
                            appDataFolderName = temp.ToString();
                        }
                        else
                        {
                            temp = IDComponent.Utility.Util.ReadFromRegistry("HKEY_LOCAL_MACHINE", @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData");
                            if (temp != null)
                            {
                                appDataFolderName = temp.ToString();
                            }
                        }
                        // Vista
                        if (!string.IsNullOrEmpty(appDataFolderName) && appDataFolderName.EndsWith(@"\"))
                        {
                            appDataFolderName = appDataFolderName.TrimEnd('\\');
                        }
                        // "C:\Users\name\AppData\Local" gives
                        // "C:\Users\name\AppData\Local\Application Data". An empty lookup gives
                        // "\Application Data".
                        string item9 = (appDataFolderName + @"\" + "Application Data");
                        break;
                    
                
                }               
            }
            catch (Exception ex)
            {
                // Only the exception message is traced; the stack and the key that failed are not
                // recorded.
                objUtil.Write_Trace("Error in Preferences.ReadAndLoadDefExData: " + ex.Message);
            }
        }

        /// <summary>
        /// Saves one exclude item's checkbox state as the text "True" or "False", taken from
        /// Boolean.TrueString and FalseString. The profile section is ELMERAIDRIVE and the key is
        /// sIniKey. The item is found by its key in the ListView. If no item has that key, the
        /// indexer returns null, reading Checked throws, and the catch traces the error with
        /// nothing written.
        /// </summary>
        private void SaveDefaultExcludes(ref  ListView lstExclude, string sIniKey, Boolean bFolder)
        {
            try
            {
                if ((lstExclude.Items[sIniKey].Checked) == true)
                {
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, sIniKey, Boolean.TrueString);
                }
                else
                {
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, sIniKey, Boolean.FalseString);
                }
         
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.SaveDefaultExcludes: " + ex.Message);
            }
        }

        #endregion Excludes

        #region Proxy

        /// <summary>
        /// Turns the credential fields on and off with the authenticate checkbox. Unchecking also
        /// blanks the username and password text, so turning authentication off discards what was
        /// typed. Checking leaves any existing text as it is.
        /// </summary>
        private void chkProxyAuthenticate_Click(object sender, EventArgs e)
        {
            try
            {
                if (chkProxyAuthenticate.Checked == true)
                {
                    lblProxyUsername.Enabled = true;
                    lblProxyPassword.Enabled = true;
                    txtProxyUsername.Enabled = true;
                    txtProxyPassword.Enabled = true;
                }
                else
                {
                    lblProxyUsername.Enabled = false;
                    lblProxyPassword.Enabled = false;
                    txtProxyUsername.Enabled = false;
                    txtProxyPassword.Enabled = false;
                    txtProxyUsername.Text = "";
                    txtProxyPassword.Text = "";
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.chkProxyAuthenticate_Click: " + ex.Message);
            }
        }

        /// <summary>
        /// Acts only when this button becomes checked. The event raised when it is unchecked, as
        /// another mode is picked, does nothing here. It disables and empties every proxy field,
        /// clears the authenticate box, and stores "No Proxy" as the ProxyType before calling
        /// SaveProxyDetailsForSync.
        /// </summary>
        private void rbNoProxy_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (rbNoProxy.Checked == true)
                {
                    lblServer.Enabled = false;
                    lblPort.Enabled = false;
                    lblProxyUsername.Enabled = false;
                    lblProxyPassword.Enabled = false;
                    chkProxyAuthenticate.Enabled = false;
                    txtProxyServer.Enabled = false;
                    txtProxyPort.Enabled = false;
                    txtProxyUsername.Enabled = false;
                    txtProxyPassword.Enabled = false;
                    chkProxyAuthenticate.Checked = false;
                    txtProxyServer.Text = "";
                    txtProxyPort.Text = "";
                    txtProxyUsername.Text = "";
                    txtProxyPassword.Text = "";
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI, "Proxy", "ProxyType", "No Proxy");
                    SaveProxyDetailsForSync();
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.rbNoProxy_CheckedChanged: " + ex.Message);
            }
        }

        /// <summary>
        /// When auto mode is picked, ClsCommon.GetProxyFromIE fills serverString and portString by
        /// reference and returns whether it succeeded. The two outcomes lead to different modes.
        /// </summary>
        private void rbAuto_Click(object sender, EventArgs e)
        {
            string serverString = "";
            string portString = "";
            try
            {
                if (rbAuto.Checked == true)
                {
                    if (ClsCommon.GetProxyFromIE(ref serverString, ref portString) == true)
                    {
                        txtProxyServer.Text = serverString;
                        txtProxyPort.Text = portString;
                        lblServer.Enabled = true;
                        lblPort.Enabled = true;
                        txtProxyServer.Enabled = true;
                        txtProxyPort.Enabled = true;
                        chkProxyAuthenticate.Enabled = true;
                        chkProxyAuthenticate.Checked = false;
                        lblProxyUsername.Enabled = false;
                        lblProxyPassword.Enabled = false;
                        txtProxyUsername.Enabled = false;
                        txtProxyPassword.Enabled = false;
                        txtProxyUsername.Text = "";
                        txtProxyPassword.Text = "";
                        // In auto mode the detected server and port are shown read-only.
                        // Authentication starts unchecked, with blank credentials.
                        txtProxyServer.ReadOnly = true;
                        txtProxyPort.ReadOnly = true;
                        objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI, "Proxy", "ProxyType", "Auto");
                    }
                    else
                    {
                        // If detection fails, a message is shown and the form moves to manual
                        // mode, storing "Manual" so the user can type the values instead.
                        UserControls.MessageBoxForm.Show(TextMessages.ShowMessage(5), "", UserControls.MessageBoxFormButtons.Yes_No);
                        rbManual.Checked = true;
                        objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI, "Proxy", "ProxyType", "Manual");
                    }
                    // Both outcomes reach the sync call only after the ProxyType has been written.
                    SaveProxyDetailsForSync();
                }
             
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.rbAuto_Click: " + ex.Message);
            }
        }

        /// <summary>
        /// Acts only when the button becomes checked. It unlocks the server and port fields that
        /// auto mode made read-only and enables the authenticate box without changing its state. It
        /// then stores "Manual" and syncs. Text already in the fields, such as values filled in by
        /// auto mode, is left in place for editing.
        /// </summary>
        private void rbManual_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (rbManual.Checked == true)
                {
                    lblServer.Enabled = true;
                    lblPort.Enabled = true;
                    txtProxyServer.Enabled = true;
                    txtProxyPort.Enabled = true;
                    chkProxyAuthenticate.Enabled = true;
                    txtProxyServer.ReadOnly = false;
                    txtProxyPort.ReadOnly = false;
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI, "Proxy", "ProxyType", "Manual");
                    SaveProxyDetailsForSync();
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.rbManual_CheckedChanged: " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the proxy panel from the profile. ReadUserProfile fills strTempRead by
        /// reference, so the variable is reset to empty before each read. A read that leaves it
        /// untouched then cannot carry the previous setting's value into the next control.
        /// </summary>
        private void LoadProxyDetails()
        {
            string strTempRead = string.Empty;
            try
            {
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI, "Proxy", "ProxyType", ref strTempRead);
                // The stored mode is compared without regard to case, so "auto" and "AUTO" both
                // select auto and "manual" selects manual. Any other text, including "No Proxy",
                // selects no proxy, and so does an empty value.
                if (strTempRead != "")
                {
                    if (strTempRead.ToLowerInvariant() == "auto")
                    { rbAuto.Checked = true; }
                    else if (strTempRead.ToLowerInvariant() == "manual")
                    { rbManual.Checked = true; }
                    else
                    { rbNoProxy.Checked = true; }
                }
                else
                {
                    rbNoProxy.Checked = true;
                }

                strTempRead = string.Empty;

                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI, "Proxy", "ProxyName", ref strTempRead);
                txtProxyServer.Text = strTempRead;

                strTempRead = string.Empty;
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI, "Proxy", "ProxyPort", ref strTempRead);
                txtProxyPort.Text = strTempRead;

                // A stored server name enables the server, port and authenticate controls
                // whichever mode was selected above.
                if (txtProxyServer.Text != "")
                {
                    txtProxyServer.Enabled = true;
                    txtProxyPort.Enabled = true;
                    lblServer.Enabled = true;
                    lblPort.Enabled = true;
                    chkProxyAuthenticate.Enabled = true;
                }

                strTempRead = string.Empty;
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + @"\", IBWINIDRIVEINI, "Proxy", "ProxyUser", ref strTempRead);
                txtProxyUsername.Text = strTempRead;

                // A stored username counts as authentication being on, so the box is checked. The
                // password is read from the "ibpwtemptxt" file in the same folder and passed
                // through Util.DecryptPwd, and the credential fields are enabled.
                if (txtProxyUsername.Text != "")
                {
                    chkProxyAuthenticate.Checked = true;
                    strTempRead = string.Empty;
                    objUtil.Read_File(LOCALPATH + IBCOMMON + @"\", "ibpwtemptxt", ref strTempRead);
                    txtProxyPassword.Text = IDComponent.Utility.Util.DecryptPwd(strTempRead);
                    txtProxyUsername.Enabled = true;
                    txtProxyPassword.Enabled = true;
                    lblProxyUsername.Enabled = true;
                    lblProxyPassword.Enabled = true;

                }

                strTempRead = string.Empty;

                // This last pass depends on the mode. Auto locks the server and port as read-only.
                // Manual keeps the loaded values. No proxy blanks the server and port text that
                // was just read.
                if (rbAuto.Checked == true)
                {
                    rbAuto.Checked = true;
                    txtProxyServer.ReadOnly = true;
                    txtProxyPort.ReadOnly = true;
                }
                else if (rbManual.Checked == true)
                {
                    if (txtProxyServer.Text != "")
                    {
                        rbManual.Checked = true;
                    }
                }
                else
                {
                    txtProxyServer.Text = string.Empty;
                    txtProxyPort.Text = string.Empty;
                }


            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.LoadProxyDetails: " + ex.Message);
            }
        }

        #endregion Proxy

        #region Preferences

        /// <summary>
        /// When CheckforAppLogin returns true, the "upgrade" action is handed to
        /// CallBriveDorWebLinks together with sUserName. Otherwise the UpgradeLink resource string
        /// is passed to Process.Start, which opens a URL in the system's default handler. An empty
        /// resource opens nothing.
        /// </summary>
        private void mnuUpgradeAccount_Click(object sender, EventArgs e)
        {
            try
            {
                if (CheckforAppLogin() == true)
                {
                    CallBriveDorWebLinks("upgrade", sUserName);
                }
                else
                {
                    if (IDPC.ResourceDictionary.Resources.GetResource("UpgradeLink").Length > 0)
                    {
                        Process.Start(IDPC.ResourceDictionary.Resources.GetResource("UpgradeLink"));
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.mnuUpgradeAccount_Click: " + ex.Message);
            }
        }


        /// <summary>
        /// Brings the preferences window up through OpenSelectedTab, passing 0.
        /// </summary>
        private void mnuProxySettings_Click(object sender, EventArgs e)
        {
            try
            {
                OpenSelectedTab(0);
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.mnuPreferences_Click: " + ex.Message);
            }
        }

        /// <summary>
        /// Brings the form up fresh each time. Controls are re-rendered through the localization
        /// utility, the window is restored from minimized, LoadPreferences runs, and then
        /// LoadProxyDetails runs. Unsaved edits in the proxy fields are replaced by the stored
        /// values. The native ShowWindow and SetForegroundWindow calls, plus Focus and
        /// BringToFront, then raise the window.
        /// </summary>
        private void OpenSelectedTab(int index)
        {
            try
            {                
                UserControls.Utility.LocalizationUtility.RenderControls(this);
                WindowState = FormWindowState.Normal;
                LoadPreferences();
                LoadProxyDetails();
                ShowWindow((int)this.Handle, 1);
                SetForegroundWindow((int)this.Handle);
                this.Focus();
                this.BringToFront();
                // DoEvents lets pending window messages, such as repaints, run before the method
                // returns.
                Application.DoEvents();
            }
            catch { }

        }

        #endregion Preferences

        #region Main Menu

        /// <summary>
        /// Shuts the whole application down. ApplicationClose has no handler of its own, so any
        /// exception it throws is traced here.
        /// </summary>
        private void mnuShutdownIndicator_Click(object sender, EventArgs e)
        {
            try
            {
                
                    ApplicationClose();
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.mnuShutdownIndicator_Click: " + ex.Message);
            }
        }
        /// <summary>
        /// The teardown runs in order. The TCP listener stops first if its Instance exists, then
        /// pUnHook runs, then m_AppMutex is released if it is set. ReleaseMutex throws if the
        /// calling thread does not own the mutex, and then Exit and Kill are skipped.
        /// </summary>
        private void ApplicationClose()
        {
            if (IDComponent.TCP.TCPClientWrapper.Instance != null)
                IDComponent.TCP.TCPClientWrapper.Instance.StopListening();

            pUnHook();

            if (m_AppMutex != null)
            { m_AppMutex.ReleaseMutex(); }
            // Application.Exit asks the message loops to close. Process.Kill then ends the process
            // at once, so no further shutdown code in the process runs.
            Application.Exit();
            Process.GetCurrentProcess().Kill();
        }

        #endregion

        #region PictureProperties

        /// <summary>
        /// A right click only assigns the minimize-to-tray tooltip. Any other button adds the
        /// current server, port and username to comma-separated lists in AutoComp.ini, section
        /// "ProxySettings", and rebuilds each box's autocomplete source from its list. It then
        /// shows the tray icon and hides the form rather than closing it.
        /// </summary>
        private void pic_Close_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    toolTip1.SetToolTip(pic_Close, IDPC.ToolTips.GetLocalizationString("TT_MINTOTRAY"));
                }
                else
                {
                    string resultStr = string.Empty;
                    objUtil.ReadFromIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "ProxySettings", "Server", ref resultStr);
                    // Entries are matched exactly, including case, so "Proxy" and "proxy" are kept
                    // as two separate entries.
                    List<string> autoCompServer = new List<string>(resultStr.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                    if (!autoCompServer.Contains(txtProxyServer.Text))
                    {
                        // Appending and then trimming commas handles the edge cases. Stored "a,b"
                        // with text "c" writes "a,b,c". Stored "" with "c" gives ",c" and writes
                        // "c". Empty text with stored "a" gives "a," and writes "a", so a blank
                        // field adds nothing.
                        resultStr = resultStr + "," + txtProxyServer.Text;
                        objUtil.WriteIntoIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "ProxySettings", "Server", resultStr.Trim(new char[] { ',' }));
                    }
                    txtProxyServer.Invalidate();
                    // The autocomplete source is replaced only when the list has at least one
                    // entry. RemoveEmptyEntries drops the blanks that a leading or trailing comma
                    // leaves.
                    if (!string.IsNullOrEmpty(resultStr.Trim(new char[] { ',' })))
                    {
                        string[] collArray = resultStr.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        AutoCompleteStringCollection autoCompColl = new AutoCompleteStringCollection();
                        autoCompColl.AddRange(collArray);
                        txtProxyServer.AutoCompleteCustomSource = autoCompColl;
                    }
                    autoCompServer.Clear(); resultStr = string.Empty;
                    // The port list goes through the same read, append and rebuild steps, reusing
                    // resultStr and the list after both are cleared.
                    objUtil.ReadFromIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "ProxySettings", "Port", ref resultStr);
                    autoCompServer = new List<string>(resultStr.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                    if (!autoCompServer.Contains(txtProxyPort.Text))
                    {
                        resultStr = resultStr + "," + txtProxyPort.Text;
                        objUtil.WriteIntoIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "ProxySettings", "Port", resultStr.Trim(new char[] { ',' }));
                    }
                    txtProxyPort.Invalidate();
                    if (!string.IsNullOrEmpty(resultStr.Trim(new char[] { ',' })))
                    {
                        string[] collArray = resultStr.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        AutoCompleteStringCollection autoCompColl = new AutoCompleteStringCollection();
                        autoCompColl.AddRange(collArray);
                        txtProxyPort.AutoCompleteCustomSource = autoCompColl;
                    }
                    autoCompServer.Clear(); resultStr = string.Empty;
                    // The username goes through the same steps. The password is never written to
                    // AutoComp.ini.
                    objUtil.ReadFromIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "ProxySettings", "Username", ref resultStr);
                    autoCompServer = new List<string>(resultStr.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                    if (!autoCompServer.Contains(txtProxyUsername.Text))
                    {
                        resultStr = resultStr + "," + txtProxyUsername.Text;
                        objUtil.WriteIntoIni(LOCALPATH + IBCOMMON + @"\", "AutoComp.ini", "ProxySettings", "Username", resultStr.Trim(new char[] { ',' }));
                    }
                    txtProxyUsername.Invalidate();
                    if (!string.IsNullOrEmpty(resultStr.Trim(new char[] { ',' })))
                    {
                        string[] collArray = resultStr.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        AutoCompleteStringCollection autoCompColl = new AutoCompleteStringCollection();
                        autoCompColl.AddRange(collArray);
                        txtProxyUsername.AutoCompleteCustomSource = autoCompColl;
                    }
                    autoCompServer.Clear();

                    // The form is hidden, not closed, so its controls and their values remain.
                    notifyIconTray.Visible = true;
                    this.Hide();
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.pic_Close_MouseUp: " + ex.Message);
            }
        }

        /// <summary>
        /// Only the left button minimizes the window; other buttons do nothing.
        /// </summary>
        private void pic_Minimize_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    WindowState = FormWindowState.Minimized;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.pic_Minimize_MouseUp: " + ex.Message);
            }
        }

        /// <summary>
        /// Switches the form's cursor to the hand shape each time this mouse-move handler runs.
        /// </summary>
        private void lblMPCSettings_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Hand;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.lblMPCSettings_MouseMove: " + ex.Message);
            }
        }

        #endregion PictureProperties

        #region Validation

        /// <summary>
        /// Setting Handled rejects the keystroke. Only digits, control keys such as Backspace, and
        /// '.' are let through to the port box.
        /// </summary>
        private void txtProxyPort_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                e.Handled = !(Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar) || e.KeyChar == '.');
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.txtProxyPort_KeyPress: " + ex.Message);
            }
        }

        #endregion Validation

        #region ToolTip

        /// <summary>
        /// A right click loads this button's tooltip text from TextMessages, using the key
        /// "Preferences.rbManual". Other buttons leave the tooltip as it is.
        /// </summary>
        private void rbManual_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    toolTip1.SetToolTip(rbManual, TextMessages.ToolTipMessage("Preferences.rbManual"));
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.rbManual_MouseUp: " + ex.Message);
            }
        }

        /// <summary>
        /// This is the same right-click tooltip step, using the key "Preferences.rbAuto".
        /// </summary>
        private void rbAuto_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    toolTip1.SetToolTip(rbAuto, TextMessages.ToolTipMessage("Preferences.rbAuto"));
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.rbAuto_MouseUp: " + ex.Message);
            }
        }

        /// <summary>
        /// This is the same right-click tooltip step for the authenticate checkbox, using the key
        /// "Preferences.chkProxyAuthenticate".
        /// </summary>
        private void chkProxyAuthenticate_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    toolTip1.SetToolTip(chkProxyAuthenticate, TextMessages.ToolTipMessage("Preferences.chkProxyAuthenticate"));
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.chkProxyAuthenticate_MouseUp: " + ex.Message);
            }
        }

        #endregion
    }
}
