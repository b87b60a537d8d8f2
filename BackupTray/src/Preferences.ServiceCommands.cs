/*
 * Handles commands that arrive over the tray application's TCP channel and drives the tray's
 * notifications from shared state. RemoteLoadMethod moves each command onto the UI thread and
 * switches on its code. Handlers open preference tabs, hide or show forms, pop desktop and balloon
 * notifications, or record flags through AddToIniParams into the in-memory IniParams dictionary.
 * The other methods read those flags and per-user INI values. The background ThreadNotifyMethod
 * loop and ScheduleProgressDetails share the nCount tick counter: the loop advances it once a
 * second and ScheduleProgressDetails resets it every tenth tick. ShowBackupNotification and
 * ShowDesktopNotification coordinate through bShowDesktopNotification.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.XPath;
using IDComponent;
using IDComponent.Localization;
using IDComponent.Utility;
using BackupTray.Utility;
using System.Linq;
using ComponentResourceManager = System.ComponentModel.ComponentResourceManager;
using IDComponent.TCP;
using UserControls.Utility;

namespace BackupTray
{
    public partial class Preferences : Form
    {
        #region TCP methods
        /// <summary>
        /// Entry point for every TCPCommand. It runs first on the thread that received the command,
        /// then marshals itself onto the UI thread and dispatches on command.Command. Every handler
        /// that has its own try/catch swallows errors, and the outer catch absorbs the rest, so a
        /// bad command never propagates back to the TCP layer.
        /// </summary>
        void RemoteLoadMethod(TCPCommand command)
        {
            #region try
            try
            {
                // Any incoming command counts as proof that the other side is alive, so the wait
                // timer is stopped and the pending-call list emptied before dispatch. When
                // marshalling is needed this runs twice, once on each thread, which is harmless
                // because both calls are idempotent.
                waittimer.Stop();
                serveractivecalls.Clear();
                if (this.InvokeRequired)
                {
                    // Invoke is synchronous, so the receiving thread blocks until the UI-thread
                    // pass of this same method has finished handling the command.
                    this.Invoke(new RemoteLoadDelegate(this.RemoteLoadMethod), new object[] { command });
                }
                else
                {
                    switch (command.Command)
                    {
                        // Several codes are accepted here but deliberately produce no action in
                        // this handler.
                        case Commands.SUCC:
                           
                            break;
                        case Commands.STARTORASTOP:
                            
                            break;
                        case Commands.TESTSERVICE:
                            
                            break;
                        case Commands.STOPSERVICE:
                            
                            break;
                        case Commands.NEWSOCKETMESSAGE:
                           break;
                        case Commands.LOGOUT:
                            
                            break;

                        // Opens the preferences window on the first tab and centres it on the
                        // primary screen's working area.
                        case Commands.WM_PREF:
                            #region In Case WM_PREF
                            try
                            {
                                TCPServer.WriteLog("WM_PREF" + Environment.NewLine);
                                // OpenSelectedTab takes a zero-based tab index; the proxy and
                                // exclusion handlers below pass 3 and 1.
                                OpenSelectedTab(0);
                                // Centring example: with a 1920x1040 working area and a 600x400
                                // form, the location becomes ((960 - 300), (520 - 200)) = (660,
                                // 320). Integer division truncates odd sizes by one pixel.
                                Location = new System.Drawing.Point(((Screen.PrimaryScreen.WorkingArea.Width / 2) - (this.Width / 2)), ((Screen.PrimaryScreen.WorkingArea.Height / 2) - (this.Height / 2)));
                            }
                            catch { }
                            #endregion
                            
                            break;
                        case Commands.WM_PREF_PROXY:
                             #region In Case WM_PREF_PROXY
                            try
                            {
                                TCPServer.WriteLog("WM_PREF_PROXY" + Environment.NewLine);
                              

                                // Same as WM_PREF, but the proxy settings page is index 3 and the
                                // window is centred again.
                                OpenSelectedTab(3);
                                Location = new System.Drawing.Point(((Screen.PrimaryScreen.WorkingArea.Width / 2) - (this.Width / 2)), ((Screen.PrimaryScreen.WorkingArea.Height / 2) - (this.Height / 2)));
                            }
                            catch { }
                            #endregion
                            break;
                        case Commands.WM_PREF_EXCL:
                            #region In Case WM_PREF_EXCL
                            try
                            {
                                TCPServer.WriteLog("WM_PREF_EXCL" + Environment.NewLine);

                                // Unlike the other two preference commands, this one leaves the
                                // window's current location unchanged.
                                OpenSelectedTab(1);
                            }
                            catch { }
                            #endregion
                            break;
                        case Commands.WM_SCH_PROG:
                            #region In case WM_SCH_PROG
                            
                            try
                            {
                                if (this.InvokeRequired)
                                {
                                    this.Invoke(new RemoteLoadDelegate(this.RemoteLoadMethod), new object[] { command });
                                }
                                TCPServer.WriteLog("WM_SCH_PROG" + Environment.NewLine);
                                // Switches the tray icon into its in-progress state for a running
                                // scheduled job.
                                notifyIconTray_Progress(true);

                            }
                            catch { }
                            #endregion

                            break;
                        // Tucks the UI back into the tray when the main application is minimised.
                        case Commands.WM_MAINAPPMIN:
                            #region WM_MAINAPPMIN

                            if (this.InvokeRequired)
                            {
                                this.Invoke(new MethodInvoker(() =>
                                {
                                    notifyIconTray.Visible = true;
                                    if (this.Visible != false)
                                    {
                                        if (this.WindowState == FormWindowState.Normal)
                                        {
                                            this.Hide();
                                            frmProgress.Hide();
                                        }
                                    } 
                                }));
                                TCPServer.WriteLog("MainAppMin" + Environment.NewLine);
                            }
                            else
                            {
                                // The tray icon is always made visible first, so the user keeps an
                                // entry point even after the forms are hidden.
                                notifyIconTray.Visible = true;
                                if (this.Visible != false)
                                {
                                    // Only a visible window in the Normal state is hidden together
                                    // with the progress form; minimised or maximised windows are
                                    // left alone.
                                    if (this.WindowState == FormWindowState.Normal)
                                    {
                                        this.Hide();
                                        frmProgress.Hide();
                                    }
                                }
                                TCPServer.WriteLog("MainAppMin" + Environment.NewLine);
                            }
                            #endregion
                            break;
                        case Commands.WM_ERR_REP:
                            #region In case WM_ERR_REP
                            try
                            {
                                // The previous report form is disposed and a new one built on
                                // every request, so each report starts with fresh fields.
                                frmSendReport.Dispose();
                                frmSendReport = new SendErrorReport("FromMain");
                                
                                OpenSendErrReport();
                                // FindWindow looks the window up by its exact caption and returns
                                // 0 when none exists, in which case no focus change is attempted.
                                int hWnd = FindWindow(null, "SendErrorReport");
                                if (hWnd != 0)
                                {
                                    // An empty synthetic keyboard event is sent before
                                    // SetForegroundWindow; this is a common way to let Windows
                                    // accept a foreground change requested by a background
                                    // process.
                                    keybd_event(0, 0, 0, 0);
                                    SetForegroundWindow(hWnd);
                                }
                                TCPServer.WriteLog("WM_ERR_REP" + Environment.NewLine);
                            }
                            catch { }
                            #endregion
                            break;
                        // The command's contents carry the newly logged-in user name, and the
                        // per-user state is reloaded for that user.
                        case Commands.WM_LOGIN_CHANGE:
                            #region In case WM_LOGIN_CHANGE
                            try
                            {
                                // Comparison is case-insensitive. Only a real change of user
                                // resets InteractiveRunning to "0"; a repeat login by the same
                                // user keeps the flag.
                                if (string.Compare(sUserName, command.Contents, true) != 0)
                                {
                                    AddToIniParams("InteractiveRunning", "0");
                                }
                                
                                // sUserName must be updated before LoadIniDetails and
                                // LoadPreferences, because the per-user INI paths are built from
                                // it.
                                sUserName = command.Contents;
                                objUtil.Write_Trace("Preference.RemoteLoadMethod - WM_LOGIN_CHANGE: " + sUserName);
                                UtilDedup.Instance.UpdateUsersInfo();
                                LoadIniDetails();
                                LoadPreferences();
                               
                                // The quota timer is stopped here. ThreadNotifyMethod restarts it
                                // on its next tick if QUOTALIMIT is still "1" for the new user.
                                this.quotatimer.Stop();
                                this.quotatimer.Enabled = false;
                                TCPServer.WriteLog("WM_LOGIN_CHANGE" + Environment.NewLine);
                                if (command is LoginCommand)
                                {
                                    var lc = command as LoginCommand;
                                    var bChange = (lc.PreviousUser.ToLowerInvariant() != lc.Contents.ToLowerInvariant());
                                }
                                var strIsDedupServer = string.Empty;
                                // IsDedupServer is read from the user's own folder under the
                                // common path. Only the exact string "1" enables it; an empty,
                                // missing or other value leaves the flag false.
                                objUtil.ReadUserProfile(Util.GetLocalPath() + IBCOMMON + "\\" + sUserName + "\\", IBWINSERVERINI, ELMERAIDRIVE, "IsDedupServer", ref strIsDedupServer);
                                if(strIsDedupServer == "1")
                                {
                                    UtilDedup.Instance.IsDedupServer = true;
                                }
                                else
                                {
                                    UtilDedup.Instance.IsDedupServer = false;
                                }
                            }
                            catch { }
                            #endregion
                            break;
                        case Commands.WM_MNGALLSCH:
                            #region In cse WM_MNGALLSCH
                            try
                            {
                                // bFromMainUI is set before the menu handler is called so the
                                // handler can tell this request apart from a click in the tray
                                // menu.
                                bFromMainUI = true;
                                mnuManageAllSchJob_Click(null, null);
                                TCPServer.WriteLog("WM_MNGALLSCH" + Environment.NewLine);
                            }
                            catch
                            {
                            }
                            #endregion
                            break;
                        case Commands.WM_NOTIFYBACK:
                            #region In case WM_NOTIFYBACK
                            try
                            {
                                ShowBackupNotification();
                            }
                            catch
                            {
                            }
                            #endregion
                            break;
                        case Commands.WM_QUOTA_LIMIT:
                            #region In case WM_QUOTA_LIMIT
                            try
                            {
                                // Contents are expected as "flag", then the '\x03' character, then
                                // "user". For example, "1" + '\x03' + "alice" with sUserName
                                // "alice" calls ShowQuotaLimitNotification("1").
                                var quotaParam = command.Contents.Split(new char[] { '\x03' } );

                                // The user match is case-sensitive, unlike WM_LOGIN_CHANGE.
                                // Contents without the separator make quotaParam[1] throw, and the
                                // empty catch drops the command.
                                if (quotaParam[1] == sUserName)
                                {
                                    ShowQuotaLimitNotification(quotaParam[0]);
                                }
                            }
                            catch
                            {
                            }
                            #endregion
                            break;

                        case Commands.SCHJOBSTARTED:
                            #region In case SCHJOBSTARTED
                            try
                            {
                                // The scheduler's job-start value is stored as is, for other code
                                // to read from IniParams.
                                AddToIniParams("SCHJOBSTARTED", command.Contents);
                            }
                            catch
                            {
                            }
                            #endregion
                            break;
                        case Commands.WM_NOSCHEDULER:
                            #region In case WM_NOSCHEDULER

                            try
                            {
                                // The raw value is stored, but bNoSchEvent becomes true only for
                                // exactly "1"; any other value, including empty, clears it.
                                AddToIniParams("DisableAllSchdulers", command.Contents);
                                if (command.Contents == "1")
                                {
                                    bNoSchEvent = true;
                                }
                                else
                                {
                                    bNoSchEvent = false;
                                }

                            }
                            catch
                            {
                            }
                            #endregion
                            break;
                        case Commands.WM_PAUSECMD:
                            #region In case WM_PAUSECMD

                            try
                            {
                                // The stored value is whatever arrived. The progress form is
                                // updated only for "1" (paused) or "0" (resumed); any other value
                                // changes IniParams alone.
                                AddToIniParams("PauseStatus", command.Contents);
                                if (command.Contents == "1")
                                    frmProgress.SetRestPauseStatus(true);
                                else if (command.Contents == "0")
                                    frmProgress.SetRestPauseStatus(false);
                            }
                            catch
                            {
                            }
                            #endregion
                            break;
                        case Commands.WM_SYNCCMD:
                            #region In case WM_SYNCCMD

                           // There is no local try here, so an exception from either call ends up
                           // in the method's outer catch.
                           AddToIniParams("SyncEnabled", command.Contents);
                            SetResetSyncStatus(command.Contents);

                            #endregion
                            break;
                        case Commands.WM_SCHSTATUSCHANGE:
                            #region WM_SCHSTATUSCHANGE
                            try
                            {
                                // Acts only when ScheduleEmpty is already known and the value
                                // actually changes. If the key was never added, the command is
                                // ignored entirely and nothing is stored.
                                if (IniParams.ContainsKey("ScheduleEmpty") && IniParams["ScheduleEmpty"] != command.Contents)
                                {
                                    AddToIniParams("ScheduleEmpty", command.Contents);
                                    // "1" means no schedule is configured: the tray switches to
                                    // the disabled icon and the notification path runs, which can
                                    // show a pending error popup. Any other value restores the
                                    // normal icon.
                                    if (command.Contents == "1")
                                    {
                                        notifyIconTray.Icon = trayIcon_dis;
                                        bEmptySch = true;
                                        ShowBackupNotification();
                                    }
                                    else
                                    {
                                        notifyIconTray.Icon = trayIcon;
                                        bEmptySch = false;
                                    }
                                }
                            }
                            catch
                            {
                            }
                            #endregion
                            break;
                        case Commands.WM_CLIENTRESTART:
                            break;
                        case Commands.WM_SERVICEACTIVE:
                            #region In case SERVICEACTIVE
                            try
                            {
                                // Contents identify the call being acknowledged; it is removed
                                // from the pending list if present, and the wait timer is stopped
                                // either way.
                                if (serveractivecalls.Contains(command.Contents))
                                {
                                    serveractivecalls.Remove(command.Contents);
                                }
                                waittimer.Stop();
                            }
                            catch
                            {
                            }
                            #endregion
                            break;
                        case Commands.WM_RESTARTSYNC:
                            #region In case RESTARTSYNC
                            try
                            {
                                // Each of these sync-related commands only records the raw value
                                // in IniParams for later readers.
                                AddToIniParams("RestartSync", command.Contents);
                            }
                            catch
                            {
                            }
                            #endregion
                            break;
                        case Commands.SYNCFOLDERCHANGE:
                            #region In case SYNCFOLDERCHANGE
                            try
                            {
                                AddToIniParams("SyncFolderChanged", command.Contents);
                            }
                            catch
                            {
                            }
                            #endregion
                            break;
                        case Commands.SYNCPASSWORDRESET:
                            #region In case SYNCPASSWORDRESET
                            try
                            {
                                AddToIniParams("SyncPasswordReset", command.Contents);
                            }
                            catch
                            {
                            }
                            #endregion
                            break;
                        case Commands.BACKUPREPORTNOTIFICATION:
                            #region In case BACKUPREPORTNOTIFICATION
                            try
                            {
                                // Goes through the marker-file checks in ShowDesktopNotification,
                                // so the command can end without anything being shown.
                                ShowDesktopNotification();
                            }
                            catch
                            {
                            }

                            #endregion
                            break;
                        case Commands.WM_USER_LOGOUT:
                            #region In case WM_USER_LOGOUT
                            try
                            {
                                // The progress form is hidden only when it belongs to the user
                                // tracked by this tray instance; progress for another user stays
                                // on screen.
                                if (frmProgress.UserName == sUserName)
                                {
                                    frmProgress.Hide();
                                }
                            }
                            catch { }
                            #endregion
                            break;
                        case Commands.LOGMESSAGE:
                            #region In case LOGMESSAGE
                            
                            try
                            {
                                notifyIconTray.BalloonTipTitle = Util.ProductName;
                                // Contents take the form "key:argument"; empty pieces are dropped.
                                // For example, "MSG_X:C:\dir" splits into "MSG_X", "C" and "\dir",
                                // so only "C" is formatted into the message and the rest is
                                // ignored.
                                var strMessage = command.Contents.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                if (strMessage.Length > 1)
                                {
                                    // The first piece is used as a localization key and the second
                                    // is substituted into the localized format string.
                                    notifyIconTray.BalloonTipText = string.Format(LocalizationUtility.GetLocalizedMessage(strMessage[0]), strMessage[1]);
                                }
                                else
                                {
                                    // Empty contents give an empty array here, so the index throws
                                    // and the empty catch skips the balloon.
                                    notifyIconTray.BalloonTipText = LocalizationUtility.GetLocalizedMessage(strMessage[0]);
                                }
                                // The icon is first reset to None and then copied from toolTip1,
                                // so the balloon always takes toolTip1's current icon.
                                notifyIconTray.BalloonTipIcon = ToolTipIcon.None;
                                notifyIconTray.BalloonTipIcon = this.toolTip1.ToolTipIcon;
                                // Requests a 20000 ms balloon; Windows may shorten or lengthen how
                                // long it actually stays.
                                notifyIconTray.ShowBalloonTip(20000);
                            }
                            catch
                            { }
                            #endregion
                            break;
                        case Commands.WM_RUN_ONTIMESCHEDULE:
                            break;
                        case Commands.UPDATESTORTESTTEXT:
                            break;
                        case Commands.WM_INTERACTIVE:
                            #region In case WM_INTERACTIVE
                            // There is no try here, so a failure falls through to the outer catch.
                            AddToIniParams("InteractiveRunning", command.Contents);
                            break;
                        #endregion
                        case Commands.WM_RESTART_APP:
                            #region In case WM_RESTART_APP
                            try
                            {
                                // The replacement instance is started before this one closes, so
                                // the tray icon is gone only briefly.
                                Util.RestartApp();
                                ApplicationClose();
                            }
                            catch
                            {
                            }
                            #endregion
                            break;
                        //Launching Desktop state detection software from Tray app
                        case Commands.UTILDATAEXE:
                            try
                            {
                                ProcessStartInfo pstart = new ProcessStartInfo();
                                Process pro = new Process();

                                pstart.FileName = command.Contents;
                                pstart.CreateNoWindow = true;
                                pstart.UseShellExecute = false;
                                pstart.WindowStyle = ProcessWindowStyle.Hidden;
                                objUtil.Write_Trace("Command received to laucnh IdleState exe from tray");
                                Process.Start(pstart);
                            }catch(Exception ex)
                            {
                                objUtil.Write_Trace("Error while launching the Idle state exe..." + ex);
                            }                            
                            break;

                    }

                }
            }
            catch
            {
                
            }
            #endregion
        }
        #endregion
        #region other methods

        /// <summary>
        /// Re-applies localized text to each tray form that exists and is currently visible, for
        /// example after the UI language changes. The null checks cover forms that were never
        /// created, and hidden forms are skipped.
        /// </summary>
        private void RefreshTrayForms()
        {
            #region Refresh tray forms
            if (frm_ManageSch != null && frm_ManageSch.Visible)
            {
                LocalizationUtility.RenderControls(frm_ManageSch);
            }
            if (frmViewLogs != null && frmViewLogs.Visible)
            {
                LocalizationUtility.RenderControls(frmViewLogs);
            }
            if (frmSendReport != null && frmSendReport.Visible)
            {
                LocalizationUtility.RenderControls(frmSendReport);
            }
            if (frmStatusNotify != null && frmStatusNotify.Visible)
            {
                LocalizationUtility.RenderControls(frmStatusNotify);
            }
            if (frmNotifyBackupStatus != null && frmNotifyBackupStatus.Visible)
            {
                LocalizationUtility.RenderControls(frmNotifyBackupStatus);
            }
            if (frmProgress != null && frmProgress.Visible)
            {
                LocalizationUtility.RenderControls(frmProgress);
            }
            if (frmNotifyArea != null && frmNotifyArea.Visible)
            {
                LocalizationUtility.RenderControls(frmNotifyArea);
            }
            // The preferences form itself is refreshed last, and only while it is shown.
            if (this.Visible)
            {
                LocalizationUtility.RenderControls(this);
            }
            #endregion
        }

        #endregion

        #region events

        private void btnProxyOk_Click(object sender, EventArgs e)
        {
            CloseClick();
        }

        /// <summary>
        /// Saves the proxy server, port and user name fields into comma-separated history lists in
        /// AutoComp.ini, refreshes each text box's autocomplete list, then hides the window to the
        /// tray. The three blocks are identical apart from the INI key and the text box.
        /// </summary>
        private void CloseClick()
        {
            #region Hide tray forms
            try
            {
                var strServer = string.Empty;
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + "\\", "AutoComp.ini", "ProxySettings", "Server", ref strServer);
                // Empty entries are dropped, so an empty text box never matches the list and is
                // always appended. Trimming the commas before writing keeps an empty value out of
                // the file.
                var list = new List<string>(strServer.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                if (!list.Contains(this.txtProxyServer.Text))
                {
                    // Example: with "a,b" stored and text "c", the list is written as "a,b,c".
                    // With nothing stored, the value is ",c" in memory and "c" in the file.
                    // Matching is exact and case-sensitive.
                    strServer = strServer + "," + this.txtProxyServer.Text;
                    objUtil.WriteIntoIni(LOCALPATH + IBCOMMON + "\\", "AutoComp.ini", "ProxySettings", "Server", strServer.Trim(new char[] { ',' }));
                }
                this.txtProxyServer.Invalidate();
                // The in-memory string may still carry a leading comma, so it is trimmed before
                // the emptiness test and split without empty entries when the autocomplete source
                // is rebuilt.
                if (!string.IsNullOrEmpty(strServer.Trim(new char[] { ',' })))
                {
                    var proxyHostList = strServer.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    var proxyHost = new AutoCompleteStringCollection();
                    proxyHost.AddRange(proxyHostList);
                    this.txtProxyServer.AutoCompleteCustomSource = proxyHost;
                }
                list.Clear();
                // strServer is reused for the port list, so it must be cleared before the next
                // read.
                strServer = string.Empty;
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + "\\", "AutoComp.ini", "ProxySettings", "Port", ref strServer);
                list = new List<string>(strServer.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                if (!list.Contains(this.txtProxyPort.Text))
                {
                    strServer = strServer + "," + this.txtProxyPort.Text;
                    objUtil.WriteIntoIni(LOCALPATH + IBCOMMON + "\\", "AutoComp.ini", "ProxySettings", "Port", strServer.Trim(new char[] { ',' }));
                }
                this.txtProxyPort.Invalidate();
                if (!string.IsNullOrEmpty(strServer.Trim(new char[] { ',' })))
                {
                    var proxyPortList = strServer.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    var proxyPort = new AutoCompleteStringCollection();
                    proxyPort.AddRange(proxyPortList);
                    this.txtProxyPort.AutoCompleteCustomSource = proxyPort;
                }
                list.Clear();
                strServer = string.Empty;
                objUtil.ReadFromIni(LOCALPATH + IBCOMMON + "\\", "AutoComp.ini", "ProxySettings", "Username", ref strServer);
                list = new List<string>(strServer.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                if (!list.Contains(this.txtProxyUsername.Text))
                {
                    strServer = strServer + "," + this.txtProxyUsername.Text;
                    objUtil.WriteIntoIni(LOCALPATH + IBCOMMON + "\\", "AutoComp.ini", "ProxySettings", "Username", strServer.Trim(new char[] { ',' }));
                }
                this.txtProxyUsername.Invalidate();
                if (!string.IsNullOrEmpty(strServer.Trim(new char[] { ',' })))
                {
                    var proxyUsernameList = strServer.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    var proxyUsername = new AutoCompleteStringCollection();
                    proxyUsername.AddRange(proxyUsernameList);
                    this.txtProxyUsername.AutoCompleteCustomSource = proxyUsername;
                }
                list.Clear();
                // Any exception above skips straight to the empty catch, so the window stays open
                // instead of hiding.
                notifyIconTray.Visible = true;
                this.Hide();
            }
            catch { }
            #endregion
        }

        /// <summary>
        /// Starts the quota timer and sets the quota-exceeded tooltip text when the flag is "1";
        /// any other value stops the timer. The flag is mirrored into QUOTALIMIT only if that key
        /// already exists, and this is the key ThreadNotifyMethod polls every second.
        /// </summary>
        private void ShowQuotaLimitNotification(string quotalimit)
        {
            #region Notification from Bkpset

            try
            {
                if (quotalimit == "1")
                {
                    this.quotatimer.Enabled = true;
                    this.quotatimer.Start();
                    brivedorTrayToolTipText = LocalizationUtility.GetLocalizedMessage("MSG_QUOTA_EXCEEDED");
                }
                else
                {                    
                    this.quotatimer.Stop();
                    this.quotatimer.Enabled = false;
                }

                if (IniParams.ContainsKey("QUOTALIMIT"))
                {
                    AddToIniParams("QUOTALIMIT", quotalimit);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in ShowQuotaLimitNotification: " + ex.Message);
            }

            #endregion
        }

        private void SetResetSyncStatus(string contents)
        {
            #region In case WM_SYNCCMD

            #endregion

        }


        /// <summary>
        /// Reads the "&lt;&lt;"-separated NotifyUsers list and reloads preferences once per entry.
        /// If WM_MNGALLSCH is set to "1" in the profile, it resets that key to "0" and opens the
        /// schedule manager. Finally it writes the list back and mirrors it into IniParams.
        /// </summary>
        private void ShowNotification()
        {
            #region Notification from Bkpset

            string strGetNotificationList = string.Empty;
            string[] strarrNotificationList = null;
            string strSchPid = string.Empty;
            try
            {
                objUtil.ReadUserProfile(string.Concat(LOCALPATH, IBCOMMON, "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, "NotifyUsers", ref strGetNotificationList);

                if (strGetNotificationList.Trim() != "")
                {
                    strarrNotificationList = strGetNotificationList.Split(new string[] { "<<" }, StringSplitOptions.RemoveEmptyEntries);
                }

                if (strarrNotificationList != null && strarrNotificationList.Length >= 0)
                {

                    foreach (string username in strarrNotificationList)
                    {
                        try
                        {
                            if (this.InvokeRequired)
                                this.Invoke(new RemoteLoadDelegate(this.RemoteLoadMethod));
                           
                            if (strSchPid != "0" && strSchPid != "")
                            {
                                objUtil.WriteUserProfile(string.Concat(LOCALPATH, IBCOMMON, "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, "WM_LOGIN_CHANGE", "0");
                            }

                            LoadPreferences();
                        }
                        catch
                        { }

                    }
                    strSchPid = string.Empty;
                    // This WM_MNGALLSCH key is a request flag stored in the profile. It is reset
                    // to "0" before the manager opens so that the request is handled only once.
                    objUtil.ReadUserProfile(string.Concat(LOCALPATH, IBCOMMON, "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, "WM_MNGALLSCH", ref strSchPid);
                    if (strSchPid == "1")
                    {
                        try
                        {
                            if (this.InvokeRequired)
                                this.Invoke(new RemoteLoadDelegate(this.RemoteLoadMethod));

                            if (strSchPid != "0" && strSchPid != "")
                            {
                                objUtil.WriteUserProfile(string.Concat(LOCALPATH, IBCOMMON, "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, "WM_MNGALLSCH", "0");
                            }
                            bFromMainUI = true;
                            mnuManageAllSchJob_Click(null, null);
                        }
                        catch
                        { }
                    }

                    // Pumps pending UI messages and pauses for 300 ms after handling the list.
                    Application.DoEvents();
                    Thread.Sleep(300);
                }
                objUtil.WriteUserProfile(string.Concat(LOCALPATH, IBCOMMON, "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, "NotifyUsers", strGetNotificationList);

                AddToIniParams("NotifyUsers", strGetNotificationList);
                

            }
            catch
            {
            }

            #endregion

        }

        /// <summary>
        /// Returns an empty string when the schedule data file is readable, longer than 10
        /// characters and contains "bksetname=" in any letter case. Returns the localized no-jobs
        /// message when the file cannot be read or lacks that marker, and an empty string on any
        /// exception.
        /// </summary>
        private string CheckForNoSchJob()
        {
            #region in case empty schedule
            string strMsg = string.Empty;
            string strData = string.Empty;
            try
            {
                // The helper is created lazily because this method may run before objUtil has been
                // initialised.
                if (objUtil == null)
                {
                    objUtil = new Util(LOCALPATH, FILEPATHNAME);
                }
                
                if (objUtil.Read_File(LOCALPATH + IBCOMMON + "\\", SCHDATAFILE, ref strData))
                {
                    if (strData.Length > 10 && strData.ToLowerInvariant().Contains("bksetname="))
                    {
                        Application.DoEvents();
                    }
                    else
                    {
                        strMsg = LocalizationUtility.GetLocalizedMessage("MSG_NO_SCH_JOBS");
                    }
                }
                else
                {
                    strMsg = LocalizationUtility.GetLocalizedMessage("MSG_NO_SCH_JOBS");
                }

                return strMsg;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.ReadScheduleJob: " + ex.Message);
                return string.Empty;
            }

            #endregion

        }

        private void timer_ReadSchData_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows the completion summary after a job. The job writes a marker file named after the
        /// sanitised current profile, and the method does nothing when that file is absent. The
        /// file's text supplies the operation type, and the file is deleted once it has been
        /// consumed.
        /// </summary>
        private void ShowDesktopNotification()
        {
            #region in case show desktop notification
            string strTempUsrName = "";
            strTempUsrName = sUserName;
            bool bQuotaExceededMessage = false;
            
            if (new FileInfo(LOCALPATH + "\\" + IBCOMMON + "\\ibwincurjobname_" + Util.StripSpecialChars(Util.GetCurrentProfilename()) + ".txt").Exists)
            {
                long nTotCnt = 0;
                long nTotSyncCnt = 0;
                long nTotErrCnt = 0;
                long nTotBkdCnt = 0;
                string strNextTransferTime = "";
                string strNotifyBlock = string.Empty;
                // An admin block value of "1" in the user's server INI discards the marker without
                // showing anything, so the same result is not offered again.
                objUtil.ReadUserProfile(string.Concat(LOCALPATH, IBCOMMON, "\\", strTempUsrName, "\\"), IBWINSERVERINI, ELMERAIDRIVE, "MSPALERTBLOCK", ref strNotifyBlock);
                if (strNotifyBlock == "1")
                {                    
                    Util.Delete(false, LOCALPATH + "\\" + IBCOMMON + "\\ibwincurjobname_" + Util.StripSpecialChars(Util.GetCurrentProfilename()) + ".txt");
                    objUtil.Write_Trace("Desktop notification is blocked by Admin for " + strTempUsrName);
                    return;
                }
                // Counts and the next transfer time are collected before the marker is consumed;
                // the marker's existence is then checked again because collecting them may take a
                // while.
                BackupNotificaiton(false, out nTotCnt, out nTotSyncCnt, out nTotErrCnt, out nTotBkdCnt, out strNextTransferTime);
                bQuotaExceededMessage = getQuotaExceedMessageStatus(strTempUsrName, CheckforQuotaExceed(strTempUsrName));
                if (new FileInfo(LOCALPATH + "\\" + IBCOMMON + "\\ibwincurjobname_" + Util.StripSpecialChars(Util.GetCurrentProfilename()) + ".txt").Exists)
                {
                    string sOpType = string.Empty;
                    bool flagShowNotification = false;
                    try
                    {
                        objUtil.Read_File_ASCII(LOCALPATH + "\\" + IBCOMMON + "\\", "ibwincurjobname_" + Util.StripSpecialChars(Util.GetCurrentProfilename()) + ".txt", ref sOpType);
                        // The marker is deleted and then checked again after 100 ms. If it still
                        // exists, because the deletion failed or a new job wrote it again, this
                        // notification is skipped.
                        Util.Delete(false, LOCALPATH + "\\" + IBCOMMON + "\\ibwincurjobname_" + Util.StripSpecialChars(Util.GetCurrentProfilename()) + ".txt");
                        Thread.Sleep(100);    

                        if ((File.Exists(LOCALPATH + "\\" + IBCOMMON + "\\ibwincurjobname_" + Util.StripSpecialChars(Util.GetCurrentProfilename()) + ".txt"))) 
                        {
                            flagShowNotification = false;
                        }
                        else
                        {
                            flagShowNotification = true; 
                        }
                    }
                    catch
                    {
                        flagShowNotification = false;
                    }
                    if (flagShowNotification)
                    {
                        // bShowDesktopNotification works as a one-shot suppressor.
                        // ShowBackupNotification clears it after showing an error popup, so the
                        // next completion summary is skipped and the flag is set back to true.
                        if (bShowDesktopNotification)
                        {
                            string strSchUserName = string.Empty;
                            objUtil.ReadUserProfile(string.Concat(LOCALPATH, IBCOMMON, "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, "CURRBACC", ref strSchUserName);
                            // CURRBACC names the account that ran the scheduled job; an empty
                            // value falls back to the tray's current user.
                            if (strSchUserName.Trim() == "")
                            {
                                strSchUserName = strTempUsrName;
                            }

                            // An empty marker file means the operation type defaults to "Backup".
                            if (string.IsNullOrEmpty(sOpType))
                            {
                                sOpType = "Backup";
                            }
                            
                            // The summary form belongs to the UI thread, so the call is marshalled
                            // when this runs on another thread.
                            if (this.InvokeRequired)
                            {
                                this.Invoke(new MethodInvoker(() =>
                                {
                                    this.ShowBackupNotificationScreen(ref frmNotifyBackupStatus, strSchUserName, nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, sOpType, bQuotaExceededMessage);
                                }));
                            }
                            else
                            {
                                this.ShowBackupNotificationScreen(ref frmNotifyBackupStatus, strSchUserName, nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, sOpType, bQuotaExceededMessage);
                            }
                            
                        }
                        else
                        {
                            bShowDesktopNotification = true;
                        }
                    }
                    flagShowNotification = true;
                }
            }
            #endregion
        }

        /// <summary>
        /// Background loop that ticks once a second for the life of the thread. An exception ends
        /// the loop for good, because the catch sits outside the while.
        /// </summary>
        private void ThreadNotifyMethod()
        {
            #region Thread Notify Methods
            // The notification form is created on first use if no other path has built it yet.
            if (frmNotifyBackupStatus == null)
            {
                frmNotifyBackupStatus = new DesktopNotify();
            }
            var brivedorTrayToolTipTextOld = "";

            int customCount = 0;
            try
            {
                while (true)
                {
                    // The UI culture is reset on every tick, so localized strings fetched on this
                    // thread follow language changes without a restart.
                    Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(LocalizationResourceManager.Instance.UserChosenLanguage);
                    
                    Thread.Sleep(1000);
                    // nCount is shared with ScheduleProgressDetails, which acts when it reaches a
                    // multiple of 10 and then resets it to 0.
                    ++nCount;
                    customCount++;
                    if (nCount % 5 == 0)
                    {
                        Application.DoEvents();
                    }
                    // customCount runs separately from nCount, so services are checked every 50
                    // ticks (about 50 seconds) whatever ScheduleProgressDetails does to nCount.
                    if (customCount % 50 == 0)
                    {
                        CheckandStartServices();
                        customCount = 0;
                    }                    
                    // Polls the QUOTALIMIT flag written by ShowQuotaLimitNotification and keeps
                    // the quota timer running only while it is "1".
                    if (IniParams.ContainsKey("QUOTALIMIT") && IniParams["QUOTALIMIT"] == "1")
                    {
                        this.quotatimer.Enabled = true;
                        this.quotatimer.Start();
                    }
                    else
                    {                        
                        this.quotatimer.Stop();
                        this.quotatimer.Enabled = false;
                        if (brivedorTrayToolTipTextOld == LocalizationUtility.GetLocalizedMessage("MSG_SCHJOB_PRGS"))
                        {
                            brivedorTrayToolTipText = brivedorTrayToolTipTextOld;
                        }
                    }

                    // nPauseCount advances once a second, but only when IDRIVEAPPLICATION is 1.
                    if (IDRIVEAPPLICATION == 1)
                    {
                        ++nPauseCount;
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Preferences.ThreadNotifyMethod: " + ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// Shows an error popup for the current user if their entry in the NotifyUsers list has a
        /// backup error. If there is no error, that user is removed from the list. At most one
        /// popup is shown per call.
        /// </summary>
        private void ShowBackupNotification()
        {
            #region in case ShowBackupNotification
            string strErrorString;
            string szDrive = "";
            string strNotifyUsers = string.Empty;
            string[] strarrNotifyUsers = null;
            string strTempUsrName = "";
            bool bQuotaExceededMessage = false;
            bool bValueFound = false;
            var strBlockNotification = string.Empty;

            try
            {
                strTempUsrName = sUserName;
                
                // NotifyUsers is a "<<"-separated list, for example "<<alice<<bob"; splitting
                // without empty entries gives "alice" and "bob".
                objUtil.ReadUserProfile(string.Concat(LOCALPATH, IBCOMMON, "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, "NotifyUsers", ref strNotifyUsers);

                if (strNotifyUsers.Trim() != "")
                {
                    strarrNotifyUsers = strNotifyUsers.Split(new string[] { "<<" }, StringSplitOptions.RemoveEmptyEntries);
                }
                if (strarrNotifyUsers != null && strarrNotifyUsers.Length >= 0)
                {
                    foreach (string username in strarrNotifyUsers)
                    {
                        strTempUsrName = username;
                        if (!string.IsNullOrEmpty(strTempUsrName))
                        {
                            // Only the entry matching the tray's own user (trimmed, any letter
                            // case) is processed; other users' entries are left untouched.
                            if (strTempUsrName.Trim().ToLowerInvariant() == sUserName.Trim().ToLowerInvariant())
                            {
                                objUtil.ReadUserProfile(string.Concat(LOCALPATH, IBCOMMON, "\\", strTempUsrName, "\\"), IBWINSERVERINI, ELMERAIDRIVE, "MSPALERTBLOCK", ref strBlockNotification);
                                // An admin block value of "1" skips this user without removing
                                // them from the list.
                                if (strBlockNotification == "1")
                                {
                                    objUtil.Write_Trace("Alert notification is blocked by Admin for " + strTempUsrName);
                                    continue;
                                }
                                strErrorString = CheckforBackupError(strTempUsrName);
                                
                                if (!string.IsNullOrEmpty(strErrorString) && strErrorString.Trim().Length > 0)
                                {
                                    var strCancelClicked = string.Empty;
                                    objUtil.CheckForCancelAccount(szDrive, "", ref strCancelClicked);
                                    // For cancel states "E" or "C" the upgrade prompt is
                                    // suppressed. Otherwise the popup flag comes from
                                    // IsShowUpgrade.
                                    if ((strCancelClicked !="E") && (strCancelClicked != "C"))
                                    {
                                        bQuotaExceededMessage = getQuotaExceedMessageStatus(strTempUsrName, bValueFound);
                                        var bErrorNotification = IsShowUpgrade(strTempUsrName.Trim(), true);
                                        if (!bErrorNotification)
                                        {
                                            bQuotaExceededMessage = false;
                                        }
                                        else
                                        {
                                            bQuotaExceededMessage = true;
                                        }
                                    }
                                    else
                                    {
                                        bQuotaExceededMessage = false;
                                    }
                                    if (frmNotifyBackupStatus == null)
                                    {
                                        frmNotifyBackupStatus = new DesktopNotify();
                                    }
                                    if (this.InvokeRequired)
                                    {
                                        this.Invoke(new MethodInvoker(() =>
                                        {
                                            frmNotifyBackupStatus.SetUserName(strTempUsrName);
                                            frmNotifyBackupStatus.SetErrorMessage(strErrorString);
                                            frmNotifyBackupStatus.InitialPanelSettings("errornotification", 0, 0, 0, 0, "", bQuotaExceededMessage, false);
                                            frmNotifyBackupStatus.Show();                                        
                                            // Clearing bShowDesktopNotification makes
                                            // ShowDesktopNotification skip its next summary, so
                                            // the success popup does not replace this error popup.
                                            bShowDesktopNotification = false;
                                        }));
                                        // The loop stops after the first popup so that at most one
                                        // error notification is on screen.
                                        break;
                                    }
                                    else
                                    {
                                        frmNotifyBackupStatus.SetUserName(strTempUsrName);
                                        frmNotifyBackupStatus.SetErrorMessage(strErrorString);
                                        frmNotifyBackupStatus.InitialPanelSettings("errornotification", 0, 0, 0, 0, "", bQuotaExceededMessage, false);
                                        frmNotifyBackupStatus.Show();                                        
                                        bShowDesktopNotification = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    // With no error, the list is rebuilt without this user using
                                    // an exact, case-sensitive match. For example, "<<alice<<bob"
                                    // for alice becomes "<<bob". The result is written to the
                                    // profile and to IniParams.
                                    strNotifyUsers = "";
                                    if (strTempUsrName.Trim() != "")
                                    {
                                        for (int j = 0; j < strarrNotifyUsers.Length; j++)
                                        {
                                            if (strTempUsrName != strarrNotifyUsers[j])
                                            {
                                                strNotifyUsers += "<<" + strarrNotifyUsers[j];
                                            }
                                        }
                                    }
                                    objUtil.WriteUserProfile(string.Concat(LOCALPATH, IBCOMMON, "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, "NotifyUsers", strNotifyUsers);
                                    AddToIniParams("NotifyUsers", strNotifyUsers);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in ShowBackupNotification() " + ex.Message);
            }

            #endregion
        }
        /// <summary>
        /// Called periodically to build the tray status text. It does real work only when nCount is
        /// a multiple of 10, including 0, and returns an empty string on the other ticks. bOnceCall
        /// is shared with the caller by ref so that the first call during a run is tracked.
        /// </summary>
        private string ScheduleProgressDetails(ref bool bOnceCall)
        {
            #region In case Schedule Progress Details
            string strrunningsch = "";
            string Notify = "";
            try
            {
                if (nCount % 10 == 0)
                {
                    // When a job is not running, the text announcing the next schedule becomes the
                    // status. A job in progress overrides it below.
                    strrunningsch = GetNextImmediateSchedulerData(sUserName);
                    if (strrunningsch.Trim() != "")
                    {
                        Notify = strrunningsch;
                    }

                    if (CheckforSchduleBackupStatus())
                    {
                        if (bpReceiveCall && !bOnceCall)
                        {
                            bpReceiveCall = false;
                            bOnceCall = true;
                        }
                        Notify = LocalizationUtility.GetLocalizedMessage("MSG_SCHJOB_PRGS");
                        String pauseStatus = String.Empty;
                        objUtil.ReadUserProfile(string.Concat(LOCALPATH, IBCOMMON, "\\"), IBWINIDRIVEINI, ELMERAIDRIVE, "PAUSEBACKUP_SCH", ref pauseStatus);
                        // When PAUSEBACKUP_SCH is "1", the in-progress text is replaced by the
                        // paused message.
                        if (pauseStatus == "1")
                        {
                            Notify = LocalizationUtility.GetLocalizedMessage("MSG_BKP_PAUSE");
                        }
                        if (!bpReceiveCall)
                        {
                            pReceiveMsg(IntPtr.Zero, false);
                        }

                    }
                    else
                    {
                        // With no job running, the balloon text is cleared, the progress form is
                        // hidden and both call flags are reset, ready for the next run.
                        strBalloonTipText = "";
                        if (frmProgress.Visible)
                        {
                            frmProgress.Hide();
                        }
                        bOnceCall = false; bpReceiveCall = false;
                    }
                    // Resetting nCount restarts the ten-tick cycle, which the background loop
                    // drives from here on.
                    nCount = 0;
                }
               
                return Notify;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in ScheduleProgressDetails, Reason: " + ex.ToString());
                return "";
            }
            #endregion

        }

        /// <summary>
        /// Inserts or overwrites a key in the in-memory IniParams dictionary only; nothing is
        /// written to disk here. An exception is logged, not rethrown.
        /// </summary>
        private void AddToIniParams(string Key, string value)
        {
            try
            {
                if (IniParams.ContainsKey(Key))
                {
                    IniParams[Key] = value;
                }
                else
                {
                    IniParams.Add(Key, value);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in AddToIniParams: " + ex.Message);
            }
        }
        #endregion
    }
}
