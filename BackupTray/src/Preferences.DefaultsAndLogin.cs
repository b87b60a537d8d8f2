/*
 * Handles the preferences form's header layout and menu actions, and reads and seeds the INI
 * settings that drive them. Event handlers re-pin header controls to the right edge on resize,
 * refresh the scheduled-jobs manager and show it centered over the main window when one is found,
 * and open a web link that depends on login state. Helper methods fill in missing default keys in
 * the shared INI and the per-user server INI, and judge login state from the stored user name, a
 * decrypted password file and two status keys. They also decide upgrade visibility from plan and
 * quota values. All of them share objUtil, the LOCALPATH/IBCOMMON folder layout and form fields
 * such as sUserName, bFromMainUI and IniParams.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;

using IDComponent;
using IDComponent.Utility;
using IDComponent.AppResource;
using IDComponent.Localization;
using UserControls;
using UserControls.Utility;

namespace BackupTray
{
    public partial class Preferences : Form 
    {
        #region Events

        /// <summary>
        /// Looks up the close-button tooltip text by key on every hover rather than once, then
        /// assigns it to pic_Close.
        /// </summary>
        private void pic_Close_MouseHover(System.Object sender, System.EventArgs e)
        {
            toolTips.SetToolTip(pic_Close, IDComponent.AppResource.ToolTips.GetLocalizationString("TT_CLOSE"));
        }

        /// <summary>
        /// Keeps the header controls pinned to the right edge with fixed pixel offsets from the
        /// form width. For example, at width 800 the top-right panel sits at 719, the upgrade
        /// button at 670 and the help icon at 758.
        /// </summary>
        private void Preferences_Resize(object sender, EventArgs e)
        {
            pnl_TopRight.Left = this.Width - 81;

            btnUpgrade.Left = this.Width - 130;
            pictHelp.Left = this.Width - 42;

            // The change-password label sits 10px left of whichever control is rightmost beside
            // it. At width 800 with a 100px label, it goes to 560 when the upgrade button shows
            // and to 648 when it is hidden.
            if (btnUpgrade.Visible)
            {
                lblChangePswd.Left = btnUpgrade.Left - lblChangePswd.Width - 10;
            }
            else
            {
                lblChangePswd.Left = pictHelp.Left - lblChangePswd.Width - 10;
            }
            lblAppUsername.Left = this.Width - 361;
            pic_TopSeparator.Left = this.Width - 393;
            // Any exception from resizing the title panel is swallowed, so the handler still
            // finishes.
            try
            {
                pnl_Title.Width = this.Width -2;
            }
            catch { }
        }

        /// <summary>
        /// Reloads the schedule list before showing the manager window, so it reflects current data
        /// each time it opens.
        /// </summary>
        private void mnuManageAllSchJob_Click(object sender, EventArgs e)
        {
            try
            {
                // If the manager form was never created nothing is shown, but bFromMainUI is still
                // reset below.
                if (frm_ManageSch != null)
                {
                    LocalizationUtility.RenderControls(frm_ManageSch);
                    frm_ManageSch.ManageSch.Sch_list_lv.Items.Clear();
                    frm_ManageSch.ManageSch.ReadSchData(false, true);

                    // When opened from the main UI, the main window is found by a title equal to
                    // the product name. If found, the manager is centered on it and shown
                    // non-modal with that window as owner. If not found, the manager is shown
                    // modally.
                    if (bFromMainUI)
                    {
                        int hTrayWnd = FindWindow(null, IDComponent.Utility.Util.ProductName);
                        if (hTrayWnd != 0)
                        {
                            HandleRef hw = new HandleRef(this, (IntPtr)hTrayWnd);
                            frm_ManageSch.StartPosition = FormStartPosition.CenterParent;
                            try
                            {
                                UtilDeclare.RECT tr = new UtilDeclare.RECT();
                                if (UtilDeclare.GetWindowRect(hw, ref tr))
                                {
                                    // Centering example: a window rect of left 100, right 900, top
                                    // 50, bottom 650 gives 800x600. A 400x300 manager is then
                                    // placed at (300, 250).
                                    int TWWidth = tr.Right - tr.Left;
                                    int TWHeight = tr.Bottom - tr.Top;

                                    frm_ManageSch.Location = new Point((tr.Left + (TWWidth / 2) - (frm_ManageSch.Width / 2)), (tr.Top + (TWHeight / 2) - (frm_ManageSch.Height / 2)));
                                }
                                // Passing the wrapped handle as owner keeps the manager above that
                                // external window. Errors in positioning or showing are ignored.
                                frm_ManageSch.Show(new WindowWrapper((IntPtr)hTrayWnd));
                            }
                            catch { }
                        }
                        else
                        {
                            frm_ManageSch.ShowDialog();
                        }
                    }
                    else
                    {
                        frm_ManageSch.Show();
                    }
                    // After any of the show paths, the manager is raised, its selected record is
                    // initialized and it is forced to the foreground.
                    frm_ManageSch.BringToFront();
                    frm_ManageSch.IntializeSelectedRecord();
                    SetForegroundWindow((int)frm_ManageSch.Handle);
                }
                // Resetting the flag means the next open without the main UI takes the plain Show
                // path.
                bFromMainUI = false;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("mnuScheduler_Click: " + ex.Message);
            }
        }

        private void mnuLaunchBriveDor_Click(object sender, EventArgs e)
        {
            LaunchBriveDor();
        }

        private void mnuBriveDorWebsite_Click(object sender, EventArgs e)
        {
            try
            {
                // A logged-in user gets the account-aware link. Otherwise the HomeLink resource,
                // if non-empty, is formatted with the current language code and launched as a
                // process.
                if (CheckforAppLogin())
                {
                    CallBriveDorWebLinks("home", sUserName);
                }
                else if (ResourceDictionary.Resources.GetResource("HomeLink").Length > 0)
                {
                    Process.Start(string.Format(ResourceDictionary.Resources.GetResource("HomeLink"), strCurLanguageCode));
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("mnuBriveDorWebsite_Click: " + ex.Message);
            }
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// Seeds default settings. COMP, INC, UNCOMP and SHUTDOWN default to "0", and AUTOCON and
        /// desktopnotify to "1", only when absent. TempFolder, ENCON, FILEVER and DECRYPT are
        /// overwritten on every call. MIRROR in the per-user server INI defaults to "1". An
        /// exception is logged and skips the remaining keys.
        /// </summary>
        private void SetDefaultINIKeys()
        {
            string StrKeyValue = "";
            try
            {
                // Cleared before each read, so a value left over from the previous key is never
                // taken as already present.
                StrKeyValue = "";
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "COMP", ref StrKeyValue);
                if (StrKeyValue == "")
                {
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "COMP", "0");
                }

                StrKeyValue = "";
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "INC", ref StrKeyValue);
                if (StrKeyValue == "")
                {
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "INC", "0");
                }

                StrKeyValue = "";
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UNCOMP", ref StrKeyValue);
                if (StrKeyValue == "")
                {
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UNCOMP", "0");
                }

                StrKeyValue = "";
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "AUTOCON", ref StrKeyValue);
                if (StrKeyValue == "")
                {
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "AUTOCON", "1");
                }

                // Written unconditionally, so any user change to these keys is replaced each time
                // this runs.
                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "TempFolder", FILEPATHNAME + "\\IBWINTEMP");
                // The per-user server INI lives in a folder named after sUserName, so that field
                // must be set before this runs.
                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\" + sUserName + "\\", IBWINSERVERINI, ELMERAIDRIVE, "ENCON", "0");

                StrKeyValue = "";
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "SHUTDOWN", ref StrKeyValue);
                if (StrKeyValue == "")
                {
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "SHUTDOWN", "0");
                }

                StrKeyValue = "";
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "desktopnotify", ref StrKeyValue);
                if (StrKeyValue == "")
                {
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "desktopnotify", "1");
                }

                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "FILEVER", "0");
                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "DECRYPT", "0");

                // MIRROR is checked in the per-user server INI, not the shared INI used for the
                // other keys.
                StrKeyValue = "";
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + sUserName + "\\", IBWINSERVERINI, ELMERAIDRIVE, "MIRROR", ref StrKeyValue);
                if (StrKeyValue == "")
                {
                    objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\" + sUserName + "\\", IBWINSERVERINI, ELMERAIDRIVE, "MIRROR", "1");
                }

            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in SetDefaultINIKeys, Reason: " + ex.ToString());
            }
        }

        /// <summary>
        /// Reports whether the app counts as logged in. The stored user name names both a folder
        /// and a &lt;name&gt;.txt password file, whose contents are decrypted. An empty name or
        /// password means false. Otherwise StatusKey and Loggedin decide the result. Any exception
        /// is traced and gives false.
        /// </summary>
        public bool CheckforAppLogin()
        {
            string StrKeyValue = "";
            string strLoggedIn = "";
            string strUsername = "";
            string strDecryptedPassword = "";

            try
            {
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref strUsername);
                string strpwdpath = LOCALPATH + IBCOMMON + "\\" + strUsername.Trim() + "\\";
                string strEncryptedPwdFileName = strUsername.Trim() + ".txt";

                objUtil.Read_File(strpwdpath, strEncryptedPwdFileName, ref strDecryptedPassword);
                strDecryptedPassword = Util.DecryptPwd(strDecryptedPassword);

                if (strUsername == "" || strDecryptedPassword == "")
                {
                    return false;
                }

                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "StatusKey", ref StrKeyValue);
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "Loggedin", ref strLoggedIn);

                // Outcomes: StatusKey "1" gives true. Neither key "1" gives false. Loggedin "1"
                // alone gives true only while the GUI executable is running, and false otherwise.
                if (StrKeyValue == "1")
                    return true;
                else if (StrKeyValue != "1" && strLoggedIn != "1") //Not loggedin case when TRAY is running
                    return false;
                else if (StrKeyValue != "1" && strLoggedIn == "1" && !Util.IsExeRunning(BRIVEDOR_GUI_EXE_NAME, false)) //RE-login case
                    return false;
                else
                    return true;

            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("CheckforAppLogin: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns whether an upgrade is due, setting upgrade-control visibility as a side effect.
        /// It returns true when there is no user name, for Paid at or over quota, for Unpaid, for
        /// any unmatched plan and on any exception. It returns false for sub-accounts or "ibwin"
        /// accounts, Business or private-cloud plans, and Personal or Paid plans with quota left.
        /// </summary>
        private bool IsShowUpgrade()
        {
            string strUsername = string.Empty;
            string plan = string.Empty;
            string bytesUsed = string.Empty;
            string strPlanBytes = string.Empty;
            string strSubAccount = string.Empty;
            string strAcctType = string.Empty;
            string datacenter = string.Empty;
            double lUserBytes = 0;
            double lPlanBytes = 0;

            try
            {
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref strUsername);
                if (string.IsNullOrEmpty(strUsername))
                    return true;

                strUsername = strUsername.Trim();

                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE, "SUBACC", ref strSubAccount);
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE, "ACCTYPE", ref strAcctType);
                // Sub-accounts and "ibwin" accounts lose the quota, referral and
                // toolStripMenuItem5 menus and the upgrade button. The label moves so its right
                // edge meets where the button's right edge was.
                if (strSubAccount.Trim().ToLowerInvariant() == "true" || strAcctType.Trim().ToLowerInvariant() == "ibwin")
                {
                    mnuQuotaUpgrade.Visible =
                        mnuReferral.Visible = toolStripMenuItem5.Visible = false;
                    
                    btnUpgrade.Hide();
                    lblChangePswd.Left = btnUpgrade.Right - lblChangePswd.Width;
                    return false;
                }

                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE, "PLAN", ref plan);
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE, "USPACEBYTES", ref bytesUsed);
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE, "TQUOTA", ref strPlanBytes);
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE, "DATACENTER", ref datacenter);

                // Empty byte counts become "0" so the conversion does not throw. A non-numeric
                // value still throws and lands in the catch, which returns true.
                if (bytesUsed == "")
                {
                    bytesUsed = "0";
                }
                if (strPlanBytes == "")
                {
                    strPlanBytes = "0";
                }

                lUserBytes = Convert.ToInt64(bytesUsed);
                lPlanBytes = Convert.ToInt64(strPlanBytes);

                // The datacenter match is case-insensitive through ToUpper. These plans show the
                // upgrade controls but report no upgrade as due.
                if (plan.Trim().ToLowerInvariant() == "BUSINESS".ToLowerInvariant() || datacenter.ToUpper() == "PRIVATECLOUD")
                {
                    lblChangePswd.Left = btnUpgrade.Left - lblChangePswd.Width - 10;
                    mnuQuotaUpgrade.Visible = true;
                    mnuQuotaUpgrade.Enabled = true;
                    btnUpgrade.Enabled = true;
                    btnUpgrade.Visible = true;
                    return false;
                }
                else if ((plan.Trim().ToLowerInvariant() == "Personal".ToLowerInvariant() || plan.Trim().ToLowerInvariant() == "Paid".ToLowerInvariant()) && lPlanBytes > lUserBytes)
                {
                    // Example: Personal with TQUOTA 100 and USPACEBYTES 40 matches here and
                    // returns false. Paid at 100 of 100 falls to the next branch and returns true.
                    lblChangePswd.Left = btnUpgrade.Left - lblChangePswd.Width - 10;
                    mnuQuotaUpgrade.Enabled = true;
                    mnuQuotaUpgrade.Visible = true;
                    btnUpgrade.Enabled = true;
                    btnUpgrade.Visible = true;
                    return false;
                }
                else if (plan.Trim().ToLowerInvariant() == "Paid".ToLowerInvariant() && lPlanBytes <= lUserBytes)
                {
                    lblChangePswd.Left = btnUpgrade.Left - lblChangePswd.Width - 10;
                    mnuQuotaUpgrade.Enabled = true;
                    mnuQuotaUpgrade.Visible = true;
                    btnUpgrade.Enabled = true;
                    btnUpgrade.Visible = true;
                    return true;
                }
                else if (plan.Trim().ToLowerInvariant() == "Unpaid".ToLowerInvariant())
                {
                    lblChangePswd.Left = btnUpgrade.Left - lblChangePswd.Width - 10;
                    mnuQuotaUpgrade.Enabled = true;
                    mnuQuotaUpgrade.Visible = true;
                    btnUpgrade.Enabled = true;
                    btnUpgrade.Visible = true;
                    return true;
                }
                // Reached by any plan not matched above, for example Personal at 100 of 100. It
                // returns true without touching control visibility.
                return true;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the localized "all schedules disabled" message only when IniParams holds
        /// DisableAllSchdulers with value "1". Otherwise, or on an exception, it returns an empty
        /// string.
        /// </summary>
        private string GetSchedulejobStatus()
        {
            try
            {
                if (IniParams.ContainsKey("DisableAllSchdulers") && IniParams["DisableAllSchdulers"] == "1")
                {
                    return LocalizationUtility.GetLocalizedMessage("MSG_DISABLEDALLSCHJOBS");
                }
                else
                    return "";
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in GetSchedulejobStatus, Reason: " + ex.ToString());
                return "";
            }
        }

        #endregion

     
    }
    
}
