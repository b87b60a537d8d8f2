/*
 * Each click handler here opens one backup workload (Oracle, Exchange brick level, SharePoint,
 * system state, Hyper-V, VMware, Office 365). It follows the same steps in order: leave early if
 * the service is stopped, make sure the workload's component files are in the startup folder,
 * disable the clicked button, rewire the child control's events to this control, record
 * CurrentScreen and call the child's Launch. If Launch succeeds, the child screen is shown and
 * Navigated carries the header text; if it fails, the home screen is shown. Child events are
 * re-raised through this control's own events. The other methods reset the hover panels, place the
 * backup/restore buttons and block tab changes while any child control is restoring.
 */
#region Import namespaces

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using IDComponent.Utility;
using UserControls;
using ExchDBBkp;

using SharepointLib;
using System.Resources;
using UserControls.Utility;

#endregion

namespace AdvanceBackup
{
    public partial class AdvancedBackup : UserControl
    {
        #region Events

        /// <summary>
        /// Raised with false after every launch attempt so the host hides version info. Child
        /// controls' own changes are also forwarded through it, with the child as sender.
        /// </summary>
        public event EventHandler<VersionInfoArgs> VersionInfoVisibleChanged;

        #endregion

        #region Private Methods

        #region Oracle

        /// <summary>
        /// Handles both Oracle buttons; the sender picks backup or restore. The other workload
        /// handlers below follow the same sequence, so the notes here apply to them unless a
        /// difference is noted.
        /// </summary>
        private void btnOraclekBackup_Click(object sender, EventArgs e)
        {
            try
            {
                // A stopped service ends the click here, before any component check or UI change,
                // and reports it through HandleServiceStopped if a handler is attached.
                if (Util.IsServiceStopped())
                {
                    if (HandleServiceStopped != null)
                    {
                        HandleServiceStopped(this, new EventArgs());
                    }

                    return;
                }

                // CheckForAdvanceComponents has already shown its own message when it returns
                // false, so this handler returns quietly.
                if (!CheckForAdvanceComponents(BackupSetType.Oracle))
                    return;

                // Disabling the sender blocks a second click while Launch runs. The cast is
                // skipped if the handler is raised by something other than a Button.
                Button btn = null;
                if (sender is Button)
                {
                    btn = sender as Button;
                    btn.Enabled = false;
                }

                // In C#, removing a delegate that is not attached does nothing. Removing each
                // handler before adding it again leaves exactly one subscription, even after the
                // button has been clicked many times, so a child event does not reach this control
                // twice.
                oracleServerControl1.LaunchSchedulerScreen -= new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                oracleServerControl1.RefreshSchedulerScreen -= new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                oracleServerControl1.VersionInfoVisibleChanged -= new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                oracleServerControl1.LaunchSchedulerScreen += new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                oracleServerControl1.RefreshSchedulerScreen += new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                oracleServerControl1.VersionInfoVisibleChanged += new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                // Button does not override Equals, so this compares references. Any sender other
                // than the backup button, including the restore button, leads to the restore
                // screen.
                bool isBackUp = sender.Equals(btnOraclekBackup_AdvBkpfrm);

                // CurrentScreen and ApplicationDetails are set before Launch, so the child and any
                // code reading CurrentScreen see the new workload during launch.
                CurrentScreen = isBackUp ? AdvanceScreen.OracleBackup : AdvanceScreen.OracleRestore;
                oracleServerControl1.ApplicationDetails = ApplicationDetails;
                // Launch gets the backup/restore choice and IsFromLocalBackup. A false result
                // sends the user back to the home screen and raises no navigation.
                if (oracleServerControl1.Launch(isBackUp, IsFromLocalBackup))
                {
                    if (Navigated != null)
                    {
                        ShowControl(ControlNames.OracleServerControl);
                        // strResourceValue is a field shared by several handlers. If the localized
                        // value is null or empty, the English default is used, so the header is
                        // never blank.
                        strResourceValue = LocalizationUtility.GetLocalizationString("ORACLE_SERVER_BKP_RST");
                        strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Oracle Server backup / restore" : strResourceValue;

                        // FromHomeScreen = true tells the host the navigation started from the
                        // home tiles. The header text becomes the page title.
                        Navigated(new NavigationEventArgs { FromHomeScreen = true, HeaderText = strResourceValue });
                    }
                }
                else
                {
                    ShowControl(ControlNames.HomeScreen);
                }

                // The button is re-enabled whether Launch succeeded or not. Only an exception
                // skips this and leaves it to the catch block.
                if (btn != null)
                {
                    btn.Enabled = true;
                }

                // Version info is hidden after every launch attempt that reaches this point,
                // including failed ones.
                if (VersionInfoVisibleChanged != null)
                {
                    VersionInfoVisibleChanged(this, new VersionInfoArgs(false));
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is traced, not the stack. No message is shown to the
                // user; both Oracle buttons are enabled again, as the clicked one may be disabled.
                new Util(Util.GetLocalPath(), Application.StartupPath).Write_Trace("Error in AdvancedBackup.btnOraclekBackup_Click: " + ex.Message.ToString());
                btnOraclekBackup_AdvBkpfrm.Enabled = btnOraclekRestore_AdvBkpfrm.Enabled = true;
            }
        }

        #endregion

        #region Exchange Brick

        /// <summary>
        /// Same sequence as the Oracle handler, with two differences. CurrentScreen is set before
        /// the child events are rewired, and ShowControl runs even when no Navigated handler is
        /// attached.
        /// </summary>
        private void btnExchBrickBackupRestore_Click(object sender, EventArgs e)
        {
            try
            {
                if (Util.IsServiceStopped())
                {
                    if (HandleServiceStopped != null)
                    {
                        HandleServiceStopped(this, new EventArgs());
                    }

                    return;
                }

                if (!CheckForAdvanceComponents(BackupSetType.ExchBrick))
                    return;

                Button btn = null;
                if (sender is Button)
                {
                    btn = sender as Button;
                    btn.Enabled = false;
                }

                bool isBackupButton = sender.Equals(btnExchBrickBackup_AdvBkpfrm);
                CurrentScreen = isBackupButton ? AdvanceScreen.ExchBrickBackup : AdvanceScreen.ExchBrickRestore;

                exchBrickControl1.LaunchSchedulerScreen -= new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                exchBrickControl1.RefreshSchedulerScreen -= new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                exchBrickControl1.VersionInfoVisibleChanged -= new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                exchBrickControl1.LaunchSchedulerScreen += new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                exchBrickControl1.RefreshSchedulerScreen += new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                exchBrickControl1.VersionInfoVisibleChanged += new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                exchBrickControl1.ApplicationDetails = ApplicationDetails;
                if (exchBrickControl1.Launch(isBackupButton, IsFromLocalBackup))
                {
                    ShowControl(ControlNames.BrickControl);
                    if (Navigated != null)
                    {
                        // The home panel is hidden here as well as by ShowControl, and only when a
                        // Navigated handler exists.
                        pnlHomeScreen.Visible = false;
                        strResourceValue = LocalizationUtility.GetLocalizationString("EXCH_BRICK_BKP_RST");
                        strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Exchange Brick Level backup / restore" : strResourceValue;

                        Navigated(new NavigationEventArgs { FromHomeScreen = true, HeaderText = strResourceValue });
                    }
                }
                else
                {
                    ShowControl(ControlNames.HomeScreen);
                }

                if (btn != null)
                {
                    btn.Enabled = true;
                }

                if (VersionInfoVisibleChanged != null)
                {
                    VersionInfoVisibleChanged(this, new VersionInfoArgs(false));
                }
            }
            catch (Exception ex)
            {
                // As in the Oracle handler, only the message is traced, and both Exchange brick
                // buttons are re-enabled because the clicked one may still be disabled.
                new Util(Util.GetLocalPath(), Application.StartupPath).Write_Trace("Error in AdvancedBackup.btnExchBrickBackupRestore_Click: " + ex.Message.ToString());
                btnExchBrickBackup_AdvBkpfrm.Enabled = btnExchBrickRestore_AdvBkpfrm.Enabled = true;
            }
        }

        #endregion

        #region SharePoint

        /// <summary>
        /// Same sequence as the Oracle handler. Its catch block also shows a message box to the
        /// user.
        /// </summary>
        private void btnSharePtBackupRestore_Click(object sender, EventArgs e)
        {
            try
            {
                if (Util.IsServiceStopped())
                {
                    if (HandleServiceStopped != null)
                    {
                        HandleServiceStopped(this, new EventArgs());
                    }

                    return;
                }

                if (!CheckForAdvanceComponents(BackupSetType.SharePoint))
                    return;

                Button btn = null;
                if (sender is Button)
                {
                    btn = sender as Button;
                    btn.Enabled = false;
                }

                bool isBackupButton = sender.Equals(btnSharePtBackup_AdvBkpfrm);
                CurrentScreen = isBackupButton ? AdvanceScreen.SharePointBackup : AdvanceScreen.SharePointRestore;

                sharePointControl1.LaunchSchedulerScreen -= new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                sharePointControl1.RefreshSchedulerScreen -= new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                sharePointControl1.VersionInfoVisibleChanged -= new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                sharePointControl1.LaunchSchedulerScreen += new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                sharePointControl1.RefreshSchedulerScreen += new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                sharePointControl1.VersionInfoVisibleChanged += new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                sharePointControl1.ApplicationDetails = ApplicationDetails;
                if (sharePointControl1.Launch(isBackupButton, IsFromLocalBackup))
                {
                    if (Navigated != null)
                    {
                        ShowControl(ControlNames.SharePointControl);
                        strResourceValue = LocalizationUtility.GetLocalizationString("SHAREPOINT_BKP_RST");
                        strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "SharePoint backup / restore" : strResourceValue;

                        Navigated(new NavigationEventArgs { FromHomeScreen = true, HeaderText = strResourceValue });
                    }
                }
                else
                {
                    ShowControl(ControlNames.HomeScreen);
                }

                if (btn != null)
                {
                    btn.Enabled = true;
                }

                if (VersionInfoVisibleChanged != null)
                {
                    VersionInfoVisibleChanged(this, new VersionInfoArgs(false));
                }
            }
            catch (Exception ex)
            {
                new Util(Util.GetLocalPath(), Application.StartupPath).Write_Trace("Error in AdvancedBackup.btnSharePtBackupRestore_Click: " + ex.Message.ToString());
                // Unlike the other handlers, a failure here also shows the localized
                // MSG_SHP_INSTLD message before the buttons are re-enabled.
                MessageBoxForm.Show(LocalizationUtility.GetLocalizedMessage("MSG_SHP_INSTLD"));
                btnSharePtBackup_AdvBkpfrm.Enabled = btnSharePtRestore_AdvBkpfrm.Enabled = true;
            }
        }

        #endregion

        #region SystemState

        /// <summary>
        /// Same sequence as the Exchange brick handler: the child control is shown first, then the
        /// home panel is hidden when a Navigated handler exists.
        /// </summary>
        private void btnSysStateBackupRestore_Click(object sender, EventArgs e)
        {
            try
            {
                if (Util.IsServiceStopped())
                {
                    if (HandleServiceStopped != null)
                    {
                        HandleServiceStopped(this, new EventArgs());
                    }

                    return;
                }

                if (!CheckForAdvanceComponents(BackupSetType.SysState))
                    return;

                Button btn = null;
                if (sender is Button)
                {
                    btn = sender as Button;
                    btn.Enabled = false;
                }

                bool isBackupButton = sender.Equals(btnSysStateBackup_AdvBkpfrm);
                CurrentScreen = isBackupButton ? AdvanceScreen.SysStateBackup : AdvanceScreen.SysStateRestore;

                systemStateControl1.LaunchSchedulerScreen -= new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                systemStateControl1.RefreshSchedulerScreen -= new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                systemStateControl1.VersionInfoVisibleChanged -= new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                systemStateControl1.LaunchSchedulerScreen += new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                systemStateControl1.RefreshSchedulerScreen += new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                systemStateControl1.VersionInfoVisibleChanged += new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                systemStateControl1.ApplicationDetails = ApplicationDetails;
                if (systemStateControl1.Launch(isBackupButton, IsFromLocalBackup))
                {
                    ShowControl(ControlNames.SystemStateControl);
                    if (Navigated != null)
                    {
                        pnlHomeScreen.Visible = false;
                        strResourceValue = LocalizationUtility.GetLocalizationString("SYS_STATE_BKP_RST");
                        strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "System state backup / restore" : strResourceValue;

                        Navigated(new NavigationEventArgs { FromHomeScreen = true, HeaderText = strResourceValue });
                    }
                }
                else
                {
                    ShowControl(ControlNames.HomeScreen);
                }

                if (btn != null)
                {
                    btn.Enabled = true;
                }

                if (VersionInfoVisibleChanged != null)
                {
                    VersionInfoVisibleChanged(this, new VersionInfoArgs(false));
                }
            }
            catch (Exception ex)
            {
                new Util(Util.GetLocalPath(), Application.StartupPath).Write_Trace("Error in AdvancedBackup.btnSysStateBackupRestore_Click: " + ex.Message.ToString());
                btnSysStateBackup_AdvBkpfrm.Enabled = btnSysStateRestore_AdvBkpfrm.Enabled = true;
            }
        }

        #endregion

        /// <summary>
        /// Re-raises a child control's version-info change with the original sender and arguments.
        /// Exceptions thrown by subscribers are swallowed so they cannot reach the child control.
        /// </summary>
        private void Control_VersionInfoVisibleChanged(object sender, VersionInfoArgs e)
        {
            try
            {
                if (VersionInfoVisibleChanged != null)
                {
                    VersionInfoVisibleChanged(sender, e);
                }
            }
            catch { }
        }

        /// <summary>
        /// Hovering over a description label would otherwise not count as hovering over its tile.
        /// Passing the label's parent panel as sender to pnlAdvBackupMouseHover makes both behave
        /// the same. Labels whose parent is not a Panel are ignored.
        /// </summary>
        private void labelMouseHover(object sender, EventArgs e)
        {
            try
            {
                if (sender is Label)
                {
                    Label lblControl = sender as Label;
                    if (lblControl != null && lblControl.Parent is Panel)
                    {
                        pnlAdvBackupMouseHover(lblControl.Parent, null);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns true, after showing a message, when any child control reports a restore in
        /// progress. The caller can then refuse to switch away.
        /// </summary>
        private bool CheckIsRestoreInProgress()
        {
            try
            {
                string targetCntrol = string.Empty;
                // The checks run in a fixed order and the first match wins. If both SQL and Oracle
                // are restoring, only "SQL" is named in the message.
                if (this.sqlServerControl.IsRestoreInProgress)
                {
                    targetCntrol = "SQL";
                }
                else if (this.exchangeServerControl.IsRestoreInProgress)
                {
                    targetCntrol = "Exchange";
                }
                else if (this.oracleServerControl1.IsRestoreInProgress)
                {
                    targetCntrol = "Oracle";
                }
                else if (this.exchBrickControl1.IsRestoreInProgress)
                {
                    targetCntrol = "Exchange Brick Level";
                }
                else if (this.sharePointControl1.IsRestoreInProgress)
                {
                    targetCntrol = "SharePoint";
                }
                else if (this.systemStateControl1.IsRestoreInProgress)
                {
                    targetCntrol = "System State";
                }
                else if (this.hyperVControl1.IsRestoreInProgress)
                {
                    targetCntrol = "Hyper-V";
                }
                else if (this.office365Control1.IsRestoreInProgress)
                {
                    targetCntrol = "Office 365";
                }

                // An empty name means no listed control is restoring, so false is returned without
                // showing a message.
                if (!string.IsNullOrEmpty(targetCntrol))
                {
                    // The localized message's format placeholder receives the workload name, for
                    // example "Hyper-V".
                    MessageBoxForm.Show(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_TAB_RESTORE_PROGRESS"), targetCntrol));
                    return true;
                }

                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Puts every workload tile back into its idle look: tile and buffer panel get the same
        /// background, the backup/restore buttons are hidden and the description labels are shown
        /// again.
        /// </summary>
        private void DefaultPanelSettings()
        {
            try
            {
                // Every panel pair gets the same RGB(244, 248, 250) background, so all tiles look
                // alike after the reset.
                SqlServerBufPanel.BackColor = Color.FromArgb(244, 248, 250);
                pnlSQLServer.BackColor = Color.FromArgb(244, 248, 250);
                btnSQLBackup_AdvBkpfrm.Hide();
                btnSQLRestore_AdvBkpfrm.Hide();
                lblSQLDesc1.Show();
                lblSQLDesc2.Show();

                ExchServerBufPanel.BackColor = Color.FromArgb(244, 248, 250);
                pnlExchServer.BackColor = Color.FromArgb(244, 248, 250);
                btnExchBackup_AdvBkpfrm.Hide();
                btnExchRestore_AdvBkpfrm.Hide();
                lblExchDesc1.Show();
                lblExchDesc2.Show();

                SharePtBufPanel.BackColor = Color.FromArgb(244, 248, 250);
                pnlSharePtServer.BackColor = Color.FromArgb(244, 248, 250);
                btnSharePtBackup_AdvBkpfrm.Hide();
                btnSharePtRestore_AdvBkpfrm.Hide();
                lblSharePtDesc1.Show();
                lblSharePtDesc2.Show();

                ExchBrickBufPanel.BackColor = Color.FromArgb(244, 248, 250);
                pnlExchBrick.BackColor = Color.FromArgb(244, 248, 250);
                btnExchBrickBackup_AdvBkpfrm.Hide();
                btnExchBrickRestore_AdvBkpfrm.Hide();
                lblBrickDesc1.Show();
                lblBrickDesc2.Show();

                OracleServerBufPanel.BackColor = Color.FromArgb(244, 248, 250);
                pnlOracleServer.BackColor = Color.FromArgb(244, 248, 250);
                btnOraclekBackup_AdvBkpfrm.Hide();
                btnOraclekRestore_AdvBkpfrm.Hide();
                lblOracleDesc1.Show();
                lblOracleDesc2.Show();

                SysStateBufPanel.BackColor = Color.FromArgb(244, 248, 250);
                pnlSysState.BackColor = Color.FromArgb(244, 248, 250);
                btnSysStateBackup_AdvBkpfrm.Hide();
                btnSysStateRestore_AdvBkpfrm.Hide();
                // The system state tile has a single description label, unlike the two labels on
                // the other tiles.
                lblSysState.Show();

                HyperVBufPanel.BackColor = Color.FromArgb(244, 248, 250);
                pnlHyperV.BackColor = Color.FromArgb(244, 248, 250);
                btnHyperVBackup_AdvBkpfrm.Hide();
                btnHyperVRestore_AdvBkpfrm.Hide();
                lblHyperVDesc1.Show();
                lblHyperVDesc2.Show();

                VMWareBufPanel.BackColor = Color.FromArgb(244, 248, 250);
                pnlVMWare.BackColor = Color.FromArgb(244, 248, 250);
                btnVMWareBackup_AdvBkpfrm.Hide();
                btnVMWareRestore_AdvBkpfrm.Hide();
                lblVMWareDesc1.Show();
                lblVMWareDesc2.Show();

                Office365BufPanel.BackColor = Color.FromArgb(244, 248, 250);
                pnlOffice365.BackColor = Color.FromArgb(244, 248, 250);
                btnOffice365Backup_AdvBkpfrm.Hide();
                btnOffice365Restore_AdvBkpfrm.Hide();
                lblOffice365Desc1.Show();
                lblOffice365Desc2.Show();

                // Clearing strMouseHoverPanel means no tile counts as hovered after the reset. The
                // next hover starts fresh.
                strMouseHoverPanel = string.Empty;
            }
            catch { }
        }

        /// <summary>
        /// Returns true only if every file needed by the given workload exists in the application's
        /// startup folder. Otherwise it traces, shows a message and returns false.
        /// </summary>
        private bool CheckForAdvanceComponents(BackupSetType bkpsetType)
        {
            // The Util instance is created outside the try block so the catch block can also use
            // it for tracing.
            Util utl = new Util(Util.GetLocalPath(), Application.StartupPath);

            try
            {
                List<string> filesToCheck = new List<string>();

                // Each case adds that workload's file names. Some are literals and some come from
                // IB_ID_* constants. A type that matches no case leaves the list empty; the loop
                // then does nothing and true is returned.
                switch (bkpsetType)
                {
                    case BackupSetType.SQL:

                        filesToCheck.AddRange(new string[] { 
                                                "SQLSrvBackup.dll", 
                                                IB_ID_SQLBACKUPEXE,
                                                IB_ID_SQLDBLISTEXE
                                            });

                        break;

                    case BackupSetType.Oracle:

                        filesToCheck.AddRange(new string[] { 
                                                "OracleLib.dll"
                                            });

                        break;

                    case BackupSetType.SharePoint:

                        filesToCheck.AddRange(new string[] { 
                                                "SharepointLib.dll", 
                                                IB_ID_SHAREPOINTEXE
                                            });

                        break;

                    case BackupSetType.Exchange:

                        filesToCheck.AddRange(new string[] { 
                                                "ExchangeAPI.dll",
                                                "ExchangeAPI64.dll",
                                                "ExchangeRestore.dll", 
                                                "ExchangeRestore64.dll",
                                                IB_ID_EXCHBKP64EXE, 
                                                IB_ID_EXCHBKP2010EXE, 
                                                IB_ID_EXCHBKP2013EXE,
                                                IB_ID_EXCHBKPEXE
                                            });

                        break;

                    case BackupSetType.ExchBrick:

                        filesToCheck.AddRange(new string[] { 
                                                "Redemption.dll", 
                                                "Interop.CDO.dll", 
                                                "Interop.CDOEXM.dll", 
                                                IB_ID_EXCHBRICKEXE,
                                                ELMERA_BRIVEDOR_REGEXE
                                            });

                        break;

                    case BackupSetType.SysState:

                        filesToCheck.AddRange(new string[] { 
                                                IB_ID_SYSTEMBKPEXE
                                            });

                        break;
                    case BackupSetType.HyperV:

                        filesToCheck.AddRange(new string[] { 
                                                "HyperVBackup.exe"
                                            });

                        break;

                    case BackupSetType.VMWare:

                        filesToCheck.AddRange(new string[] { 
                                                "VMWareBackup.exe"
                                            });

                        break;

                    case BackupSetType.Office365Mailbox:

                        filesToCheck.AddRange(new string[] { 
                                                "office365bkp.exe",
                                                "office365lib.dll",
                                                "DotNetZip.dll"
                                            });

                        break;
                }

                // Files are checked in list order, and the check stops at the first missing one.
                // For SQL, if "SQLSrvBackup.dll" is absent the user is told about that file only,
                // and the two executables are not checked.
                foreach (string backupFile in filesToCheck)
                {
                    // The path is built by joining Application.StartupPath and the file name with
                    // a backslash. Only the application's own folder is searched.
                    if (new FileInfo(Application.StartupPath + "\\" + backupFile).Exists == false)
                    {
                        utl.Write_Trace(string.Format("Component '{0}' is missing.", backupFile));
                        MessageBoxForm.Show(string.Format(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_ADV_COMP_MISSING"), backupFile));
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the click handlers, the full exception text (including the stack) is
                // traced. Any exception counts as a failed check.
                utl.Write_Trace(string.Format("CheckForAdvanceComponents. Reason : " + ex.ToString()));
                return false;
            }

            // Reached only when every listed file exists, or when the list was empty.
            return true;
        }

        /// <summary>
        /// Same sequence as the Oracle handler. It also forwards the child's StopServicePolling
        /// event and uses a fixed English header instead of a localized one.
        /// </summary>
        private void btnHyperVBackupRestore_Click(object sender, EventArgs e)
        {
            try
            {
                if (Util.IsServiceStopped())
                {
                    if (HandleServiceStopped != null)
                    {
                        HandleServiceStopped(this, new EventArgs());
                    }

                    return;
                }

                if (!CheckForAdvanceComponents(BackupSetType.HyperV))
                    return;

                Button btn = null;
                if (sender is Button)
                {
                    btn = sender as Button;
                    btn.Enabled = false;
                }

                bool isBackupButton = sender.Equals(btnHyperVBackup_AdvBkpfrm);
                CurrentScreen = isBackupButton ? AdvanceScreen.HyperVBackup : AdvanceScreen.HyperVRestore;

                hyperVControl1.LaunchSchedulerScreen -= new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                hyperVControl1.RefreshSchedulerScreen -= new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                hyperVControl1.VersionInfoVisibleChanged -= new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                // StopServicePolling is rewired with the same remove-then-add pattern, so
                // Control_StopServicePolling runs once per event from the Hyper-V control.
                hyperVControl1.StopServicePolling -= new EventHandler<Util.StatusEventArgs>(Control_StopServicePolling);
                hyperVControl1.LaunchSchedulerScreen += new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                hyperVControl1.RefreshSchedulerScreen += new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                hyperVControl1.VersionInfoVisibleChanged += new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                hyperVControl1.StopServicePolling += new EventHandler<Util.StatusEventArgs>(Control_StopServicePolling);
                hyperVControl1.ApplicationDetails = ApplicationDetails;
                if (hyperVControl1.Launch(isBackupButton, IsFromLocalBackup))
                {
                    ShowControl(ControlNames.HyperVControl);
                    if (Navigated != null)
                    {
                        pnlHomeScreen.Visible = false;
                        // HeaderText is stored on this control as well as passed in the navigation
                        // arguments.
                        this.HeaderText = "Hyper-V backup / restore";

                        Navigated(new NavigationEventArgs { FromHomeScreen = true, HeaderText = this.HeaderText });
                    }
                }
                else
                {
                    ShowControl(ControlNames.HomeScreen);
                }

                if (btn != null)
                {
                    btn.Enabled = true;
                }

                if (VersionInfoVisibleChanged != null)
                {
                    VersionInfoVisibleChanged(this, new VersionInfoArgs(false));
                }
            }
            catch (Exception ex)
            {
                new Util(Util.GetLocalPath(), Application.StartupPath).Write_Trace("Error in AdvancedBackup.btnHyperVBackupRestore_Click: " + ex.Message.ToString());
                btnHyperVBackup_AdvBkpfrm.Enabled = btnHyperVRestore_AdvBkpfrm.Enabled = true;
            }
        }

        /// <summary>
        /// Places the backup and restore buttons side by side in each tile. All tiles use positions
        /// computed from the SQL tile's size, so the buttons line up only as far as the other tiles
        /// share that size.
        /// </summary>
        private void AlignBkpRstButtons()
        {
            try
            {
                // Example: with a 400×120 panel and 90-pixel-wide buttons, backup goes to (200 −
                // 90 − 10, 60) = (100, 60). Restore then goes to (100 + 90 + 10, 60) = (200, 60).
                // Backup ends 10 px left of the centre, restore starts at the centre, and both
                // tops sit at half the panel's height.
                Point ptBackup = new Point(pnlSQLServer.Width / 2 - btnSQLBackup_AdvBkpfrm.Width - 10, pnlSQLServer.Height / 2);
                Point ptRestore = new Point(ptBackup.X + btnSQLBackup_AdvBkpfrm.Width + 10, ptBackup.Y);

                // Point is a value type, so every button gets its own copy of the position; moving
                // one button later does not move the others.
                btnSQLBackup_AdvBkpfrm.Location = ptBackup;
                btnSQLRestore_AdvBkpfrm.Location = ptRestore;

                btnExchBackup_AdvBkpfrm.Location = ptBackup;
                btnExchRestore_AdvBkpfrm.Location = ptRestore;

                btnSharePtBackup_AdvBkpfrm.Location = ptBackup;
                btnSharePtRestore_AdvBkpfrm.Location = ptRestore;

                btnExchBrickBackup_AdvBkpfrm.Location = ptBackup;
                btnExchBrickRestore_AdvBkpfrm.Location = ptRestore;

                btnOraclekBackup_AdvBkpfrm.Location = ptBackup;
                btnOraclekRestore_AdvBkpfrm.Location = ptRestore;

                btnSysStateBackup_AdvBkpfrm.Location = ptBackup;
                btnSysStateRestore_AdvBkpfrm.Location = ptRestore;

                btnHyperVBackup_AdvBkpfrm.Location = ptBackup;
                btnHyperVRestore_AdvBkpfrm.Location = ptRestore;

                btnVMWareBackup_AdvBkpfrm.Location = ptBackup;
                btnVMWareRestore_AdvBkpfrm.Location = ptRestore;

                btnOffice365Backup_AdvBkpfrm.Location = ptBackup;
                btnOffice365Restore_AdvBkpfrm.Location = ptRestore;
            }
            catch { }
        }

        /// <summary>
        /// Redraws the scrolled panel so custom-painted content is not left stale. A sender that is
        /// not a Panel causes a null reference, which the empty catch block swallows.
        /// </summary>
        private void AllPanels_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                (sender as Panel).Invalidate();
            }
            catch { }
        }

        /// <summary>
        /// Leaving the tile table resets all tiles, so no tile stays in its hover state.
        /// </summary>
        private void tbl_AdvBkpPnls_MouseLeave(object sender, EventArgs e)
        {
            DefaultPanelSettings();
        }

        #endregion

        #region Sizing

        /// <summary>
        /// Realigns the labels on each resize of the tile table.
        /// </summary>
        private void tbl_AdvBkpPnls_Resize(object sender, EventArgs e)
        {
            AlignLabels();
        }

        #endregion

        #region VMWare

        /// <summary>
        /// Same sequence as the Oracle handler, but the component check step is not part of it. It
        /// forwards StopServicePolling like the Hyper-V handler.
        /// </summary>
        private void btnVMWareBackupRestore_Click(object sender, EventArgs e)
        {
            try
            {
                if (Util.IsServiceStopped())
                {
                    if (HandleServiceStopped != null)
                    {
                        HandleServiceStopped(this, new EventArgs());
                    }

                    return;
                }

                Button btn = null;
                if (sender is Button)
                {
                    btn = sender as Button;
                    btn.Enabled = false;
                }

                bool isBackupButton = sender.Equals(btnVMWareBackup_AdvBkpfrm);
                CurrentScreen = isBackupButton ? AdvanceScreen.VMWareBackup : AdvanceScreen.VMWareRestore;

                vMwareControl1.LaunchSchedulerScreen -= new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                vMwareControl1.RefreshSchedulerScreen -= new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                vMwareControl1.VersionInfoVisibleChanged -= new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                vMwareControl1.StopServicePolling -= new EventHandler<Util.StatusEventArgs>(Control_StopServicePolling);
                vMwareControl1.LaunchSchedulerScreen += new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                vMwareControl1.RefreshSchedulerScreen += new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                vMwareControl1.VersionInfoVisibleChanged += new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                vMwareControl1.StopServicePolling += new EventHandler<Util.StatusEventArgs>(Control_StopServicePolling);
                vMwareControl1.ApplicationDetails = ApplicationDetails;
                if (vMwareControl1.Launch(isBackupButton, IsFromLocalBackup))
                {
                    ShowControl(ControlNames.VMwareControl);
                    if (Navigated != null)
                    {
                        pnlHomeScreen.Visible = false;
                        // The header comes from the "VMWARE_BKP_RST" localization key. No English
                        // default is applied here.
                        this.HeaderText = LocalizationUtility.GetLocalizationString("VMWARE_BKP_RST");

                        Navigated(new NavigationEventArgs { FromHomeScreen = true, HeaderText = this.HeaderText });
                    }
                }
                else
                {
                    ShowControl(ControlNames.HomeScreen);
                }

                if (btn != null)
                {
                    btn.Enabled = true;
                }

                if (VersionInfoVisibleChanged != null)
                {
                    VersionInfoVisibleChanged(this, new VersionInfoArgs(false));
                }
            }
            catch (Exception ex)
            {
                new Util(Util.GetLocalPath(), Application.StartupPath).Write_Trace("Error in AdvancedBackup.btnVMWareBackupRestore_Click: " + ex.Message.ToString());
                btnVMWareBackup_AdvBkpfrm.Enabled = btnVMWareRestore_AdvBkpfrm.Enabled = true;
            }
        }

        /// <summary>
        /// Re-raises a child's StopServicePolling with this control as sender and the child's
        /// StatusEventArgs unchanged, so the host subscribes only here.
        /// </summary>
        private void Control_StopServicePolling(object sender, Util.StatusEventArgs e)
        {
            if (StopServicePolling != null)
            {
                StopServicePolling(this, e);
            }
        }

        #endregion

        #region Office 365

        /// <summary>
        /// Same sequence as the Hyper-V handler, with the Office365Mailbox component check and a
        /// fixed English header.
        /// </summary>
        private void btnOffice365BackupRestore_Click(object sender, EventArgs e)
        {
            try
            {
                if (Util.IsServiceStopped())
                {
                    if (HandleServiceStopped != null)
                    {
                        HandleServiceStopped(this, new EventArgs());
                    }

                    return;
                }

                if (!CheckForAdvanceComponents(BackupSetType.Office365Mailbox))
                    return;

                Button btn = null;
                if (sender is Button)
                {
                    btn = sender as Button;
                    btn.Enabled = false;
                }

                bool isBackupButton = sender.Equals(btnOffice365Backup_AdvBkpfrm);
                CurrentScreen = isBackupButton ? AdvanceScreen.Office365Backup : AdvanceScreen.Office365Restore;

                office365Control1.LaunchSchedulerScreen -= new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                office365Control1.RefreshSchedulerScreen -= new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                office365Control1.VersionInfoVisibleChanged -= new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                office365Control1.StopServicePolling -= new EventHandler<Util.StatusEventArgs>(Control_StopServicePolling);
                office365Control1.LaunchSchedulerScreen += new LaunchScheduleHandler(Control_LaunchSchedulerScreen);
                office365Control1.RefreshSchedulerScreen += new RefreshScheduleHandler(Control_RefreshSchedulerScreen);
                office365Control1.VersionInfoVisibleChanged += new EventHandler<VersionInfoArgs>(Control_VersionInfoVisibleChanged);
                office365Control1.StopServicePolling += new EventHandler<Util.StatusEventArgs>(Control_StopServicePolling);
                office365Control1.ApplicationDetails = ApplicationDetails;
                if (office365Control1.Launch(isBackupButton, IsFromLocalBackup))
                {
                    ShowControl(ControlNames.Office365Control);
                    if (Navigated != null)
                    {
                        pnlHomeScreen.Visible = false;
                        // HeaderText is stored on this control as well as passed in the navigation
                        // arguments, as in the Hyper-V handler.
                        this.HeaderText = "Office 365 Exchange Mailbox - Backup / Restore";

                        Navigated(new NavigationEventArgs { FromHomeScreen = true, HeaderText = this.HeaderText });
                    }
                }
                else
                {
                    ShowControl(ControlNames.HomeScreen);
                }

                if (btn != null)
                {
                    btn.Enabled = true;
                }

                if (VersionInfoVisibleChanged != null)
                {
                    VersionInfoVisibleChanged(this, new VersionInfoArgs(false));
                }
            }
            catch (Exception ex)
            {
                // Only the message is traced, and both Office 365 buttons are re-enabled because
                // the clicked one may still be disabled.
                new Util(Util.GetLocalPath(), Application.StartupPath).Write_Trace("Error in AdvancedBackup.btnOffice365BackupRestore_Click: " + ex.Message.ToString());
                btnOffice365Backup_AdvBkpfrm.Enabled = btnOffice365Restore_AdvBkpfrm.Enabled = true;
            }
        }

        #endregion
    }
}
