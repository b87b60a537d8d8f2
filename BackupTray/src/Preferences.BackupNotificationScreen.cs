/*
 * Builds the end-of-job desktop notification for one user and shows it. It reads the last
 * scheduled backup set and a pending error code from the shared IBWINIDRIVEINI profile, then maps
 * that code to a localized message. Based on the code, it sets up the notification form as an
 * "errornotification" panel or a normal "desktopnotification" panel. The branch is chosen first by
 * whether all four counters are zero, then by the stored ErrMsg code; a code a branch does not
 * list falls through to a quota check. Afterwards ErrMsg is blanked, so a later call does not
 * report the same code again, and the frmNotifyBackupStatus form is raised and shown; any
 * exception inside is traced, not thrown.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using Microsoft.Win32;

using UserControls.Utility;
using IDComponent;
using IDComponent.Utility;
using IDComponent.AppResource;
using IDComponent.Localization;

namespace BackupTray
{
    public partial class Preferences : Form
    {
        /// <summary>
        /// Configures frmNotify through three calls: SetUserName, optionally SetErrorMessage, and
        /// InitialPanelSettings. The four counters and strNextTransferTime are passed unchanged to
        /// InitialPanelSettings, and OpType is lower-cased into several messages. The incoming
        /// bQuotaExceededMessage value is replaced in every branch that passes it on, so callers
        /// cannot force it. frmNotify is never reassigned here, so only the object it points to
        /// changes.
        /// </summary>
        private void ShowBackupNotificationScreen(ref DesktopNotify frmNotify, string strUserName, long nTotCnt, long nTotSyncCnt, long nTotErrCnt, long nTotBkdCnt, string strNextTransferTime, string OpType, bool bQuotaExceededMessage)
        {
            try
            {
                // Treats a null, empty or "0" user name as having no user to report on. Returning
                // here skips everything below: no message is set, the form is not shown, and the
                // stored ErrMsg is not cleared, so the same code is still waiting for the next
                // call with a real user.
                if (string.IsNullOrEmpty(strUserName) || (strUserName == "0"))
                {
                    return;
                }

                // Stays empty unless ReadUserProfile fills it; it is used twice, for the
                // machine-backup test just below and for the exact "IDMachineBkset[Local]" match
                // in the DRIVENOTCONNECTED case.
                string strBackupsetType = string.Empty;
                // Decides which operation-type label goes into several backup error messages, and
                // whether the quota check may turn a normal result into a quota error.
                bool bIsIDMachineBackup = false;
                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "LastSchBkpset", ref strBackupsetType);

                // A set counts as a machine backup when GetBackupsetType says so for the trimmed
                // user, or when its name ends with "[local]" in any letter case. For example,
                // "IDMachineBkset[Local]" lower-cases to "idmachinebkset[local]", which passes the
                // suffix test even if the first test fails.
                if (objUtil.GetBackupsetType(strBackupsetType, strUserName.Trim()) == BackupSetType.IDMachineBkpSet || ((strBackupsetType.ToLowerInvariant().EndsWith("[local]"))))
                {
                    bIsIDMachineBackup = true;
                }

                // Set before any branching, so the user name is on the form on every path that
                // reaches the Show below, including codes that set no message.
                frmNotify.SetUserName(strUserName);

                // All four counters being zero means the job reported no files at all. This branch
                // recognises a different set of codes from the non-zero branch below. A code known
                // only to the other branch, such as UNEXPECTEDERR with all counts zero, ends up in
                // this branch's final else and is treated like an unknown code.
                if (nTotCnt == 0 && nTotSyncCnt == 0 && nTotErrCnt == 0 && nTotBkdCnt == 0)
                {
                    string strErrMsg = "";
                    // ErrMsg is the single pending code shared through the profile. Both branches
                    // read it here and blank it once a notification is prepared.
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "ErrMsg", ref strErrMsg);

                    // An empty value means no code is pending. Control then goes to the outer
                    // else, which only runs the upgrade and quota checks.
                    if (strErrMsg != "")
                    {
                        // Each code is compared after ToUpper, so a stored "adverror" matches the
                        // same as "ADVERROR". The first matching arm wins, and its message is set
                        // before InitialPanelSettings so the panel is built with the message
                        // already in place.
                        if (strErrMsg.ToUpper() == "ADVERROR")
                        {
                            // Unlike most arms, this text is a fixed English string and does not
                            // come from the localization tables.
                            frmNotify.SetErrorMessage("Failed to continue the backup operation. Reason: There are no files to backup.");

                            // This if/else copies the IsShowUpgrade result into
                            // bQuotaExceededMessage: true gives true, false gives false. The same
                            // pattern repeats in almost every arm, so the flag passed to
                            // InitialPanelSettings always reflects the user's current upgrade
                            // state rather than what the caller sent.
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            // The arguments are the panel kind, the four counters, the next
                            // transfer time, the upgrade flag, and a final bool. Arms in this
                            // branch pass false up to SCH_DISABLED and true from MOBILEONLY
                            // onward, so copy that value from a neighbour with care when adding a
                            // code.
                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "NOBACUPSETDATA")
                        {
                            // Both calls use the same template; only the operation-type label
                            // given to Util.GetMsg changes, chosen by the machine-backup test made
                            // at the start.
                            if (bIsIDMachineBackup)
                            {
                                frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_BKP_ERR_NO_FILES"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16")));
                            }
                            else
                            {
                                frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_BKP_ERR_NO_FILES"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1")));
                            }

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "NORESTORESETDATA")
                        {
                            // The restore variant has no machine-backup split and takes its
                            // message straight from the localization table without Util.GetMsg.
                            frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_RST_ERR_NO_FILES"));

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "PVTKEYMISMATCH" || strErrMsg.ToUpper() == "PVTKEYMISMATCH_RST")
                        {
                            // The outer test already limits strErrMsg to one of the two codes, so
                            // exactly one of the inner arms sets a message: the backup form with a
                            // type label, or the _RST restore form without one.
                            if (strErrMsg.ToUpper() == "PVTKEYMISMATCH")
                            {
                                if (bIsIDMachineBackup)
                                {
                                    frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_PVTENC_FAIL"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16")));
                                }
                                else
                                {
                                    frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_PVTENC_FAIL"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1")));
                                }
                            }
                            else if (strErrMsg.ToUpper() == "PVTKEYMISMATCH_RST")
                            {
                                frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_RESTOP_REASON_PVTENC_FAIL"));
                            }

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "OPRCANCEL" || strErrMsg.ToUpper() == "OPRCANCEL_RST")
                        {
                            // Follows the same backup-versus-_RST split as the key-mismatch case,
                            // only with the operation-cancelled templates.
                            if (strErrMsg.ToUpper() == "OPRCANCEL")
                            {
                                if (bIsIDMachineBackup)
                                {
                                    frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_OP_CANCEL"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16")));
                                }
                                else
                                {
                                    frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_OP_CANCEL"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1")));
                                }
                            }
                            else if (strErrMsg.ToUpper() == "OPRCANCEL_RST")
                            {
                                frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_RESTOP_REASON_OP_CANCEL"));
                            }

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "UNAMEPSWMISMATCH" || strErrMsg.ToUpper() == "UNAMEPSWMISMATCH_RST")
                        {
                            // Same split again for a user name or password mismatch: the plain
                            // code takes the typed backup message, and _RST takes the restore
                            // message.
                            if (strErrMsg.ToUpper() == "UNAMEPSWMISMATCH")
                            {
                                if (bIsIDMachineBackup)
                                {
                                    frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_UIDPWD_MISMATCH"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16")));
                                }
                                else
                                {
                                    frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_UIDPWD_MISMATCH"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1")));
                                }
                            }
                            else if (strErrMsg.ToUpper() == "UNAMEPSWMISMATCH_RST")
                            {
                                frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_RESTOP_REASON_UIDPWD_MISMATCH"));
                            }

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "LOGINFAILED_CANCEL")
                        {
                            // An account-cancelled login sets the flag to false directly, without
                            // asking IsShowUpgrade, so no upgrade offer goes with this
                            // notification whatever the user's state. LOGINFAILED_EXPIRE below
                            // does the same.
                            frmNotify.SetErrorMessage(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_CANC"), OpType.ToLowerInvariant()));
                            bQuotaExceededMessage = false;
                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "LOGINFAILED_MAINTENANCE")
                        {
                            // The template's placeholder receives OpType in lower case. For
                            // example, OpType "Backup" puts "backup" into the maintenance message.
                            // A null OpType would throw here, and the outer catch would then skip
                            // the Show.
                            frmNotify.SetErrorMessage(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_MNTC"), OpType.ToLowerInvariant()));

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "LOGINFAILED_BLOCKED")
                        {
                            // Built like the maintenance message but from the blocked-account
                            // template. The upgrade flag still follows IsShowUpgrade here.
                            frmNotify.SetErrorMessage(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_BLOCKED"), OpType.ToLowerInvariant()));

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "LOGINFAILED_PWD_RESET")
                        {
                            // string.Format runs over the joined text of three localized pieces,
                            // so a {0} in any of them becomes the lower-cased OpType. The two
                            // NewLines leave one blank line before the reset note.
                            frmNotify.SetErrorMessage(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_CON") + LocalizationUtility.GetLocalizedMessage("MSG_EVS_LOGIN_ERR_USER_PWD_RESET") + Environment.NewLine + Environment.NewLine + LocalizationUtility.GetLocalizedMessage("MSG_EVS_LOGIN_ERR_USER_PWD_RESET_NOTE"), OpType.ToLowerInvariant()));
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }
                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "LOGINFAILED_EXPIRE")
                        {
                            // Uses the account-expired template. As with the cancelled case, the
                            // flag is forced to false and IsShowUpgrade is not consulted.
                            frmNotify.SetErrorMessage(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_EXP"), OpType.ToLowerInvariant()));
                            bQuotaExceededMessage = false;
                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "LOGINFAILED")
                        {
                            // Only the first piece is formatted with OpType. The generic
                            // login-failure text is then appended and a period added to end the
                            // sentence.
                            string strMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR"), OpType.ToLowerInvariant()) + LocalizationUtility.GetLocalizedMessage("MSG_SCH_LOGIN_FAILED_GENERIC_MSG") + ".";
                            frmNotify.SetErrorMessage(strMessage);

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "SCH_DISABLED")
                        {
                            // Passes OpType inside a string array, which is how Util.GetMsg takes
                            // its substitution values in this call.
                            frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_DISABLE_SCH_JOB"), new string[] { OpType.ToLowerInvariant() }));

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "LOCALPERMISSIONDENIED")
                        {
                            // Starts empty, and stays empty if the profile has no PortableDrive
                            // entry. In that case the message below begins with ":\" and no drive
                            // letter.
                            string strPath = string.Empty;

                            // Reads the portable drive from the shared common profile, not from
                            // the per-user folder.
                            objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "PortableDrive", ref strPath);

                            // The path is assembled by hand. For example, PortableDrive "F" gives
                            // "F:\", then the StrPortablePath resource, then a backslash, a
                            // closing quote and a period, all appended after the permission
                            // message.
                            frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR_PERM") + strPath + ":\\" + ResourceDictionary.Resources.GetResource("StrPortablePath") + "\\'.");

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "DRIVENOTCONNECTED")
                        {
                            string strDrive = string.Empty;
                            string strMessage = string.Empty;

                            // An exact, case-sensitive comparison, stricter than the suffix test
                            // at the start. A set named "IDMachineBkset[local]" counts as a
                            // machine backup there, but it takes the else arm here and reads
                            // PortableDrive instead.
                            if (strBackupsetType == "IDMachineBkset[Local]")
                            {
                                // The machine-backup drive comes from IBWINSERVERINI in the user's
                                // own subfolder under the common path, not from the shared
                                // IBWINIDRIVEINI.
                                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUserName + "\\", IBWINSERVERINI, ELMERAIDRIVE, "EMBLOCALBACKUPPATH", ref strDrive);

                                // DriveInfo throws ArgumentException for an empty or invalid drive
                                // value. The outer catch then traces the error, and the form is
                                // not shown and ErrMsg is not cleared.
                                DriveInfo drive = new DriveInfo(strDrive);

                                // A network target gets a fixed English explanation naming the
                                // drive, not the localized not-connected template.
                                if (drive.DriveType == DriveType.Network)
                                {
                                    strMessage = "Unable to continue the scheduled Backup. Reason: Entire machine backup not supported for Network drive [" + strDrive + "]. ";
                                }
                                else
                                {
                                    // The root is formatted as "{0}:\", so a stored drive of "E"
                                    // shows as "E:\". A value that already has a colon would show
                                    // a doubled colon.
                                    strMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_DRIVE_NOT_CONNECTED"), LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH"), string.Format("{0}:\\", strDrive));
                                }
                            }
                            else
                            {
                                objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "PortableDrive", ref strDrive);
                                // Same template as the local machine case, but the drive letter
                                // comes from the shared PortableDrive entry.
                                strMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_DRIVE_NOT_CONNECTED"), LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH"), string.Format("{0}:\\", strDrive));
                            }

                            frmNotify.SetErrorMessage(strMessage);

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "DEVICENOTCONNECTED")
                        {
                            string strDevice = string.Empty;

                            // The value holds a device name and a type joined by a backspace
                            // character ('\b'), stored under PortableNameAndType.
                            objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "PortableNameAndType", ref strDevice);

                            // RemoveEmptyEntries drops empty pieces, so "Disk\bUSB" gives ["Disk",
                            // "USB"], and a value starting with the separator loses its empty
                            // first part.
                            string[] strSplitVal = strDevice.Split(new[] { '\b' }, StringSplitOptions.RemoveEmptyEntries);

                            string strDevicename = string.Empty;
                            // The name is used only when at least two pieces exist. A stored value
                            // with no separator, such as just "Disk", leaves the name empty in the
                            // message.
                            if (strSplitVal.Length > 1)
                            {
                                strDevicename = strSplitVal[0];
                            }

                            string strMessage = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_DEVICE_NOT_CONNECTED"), LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH"), strDevicename);

                            frmNotify.SetErrorMessage(strMessage);

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if(strErrMsg.ToUpper() == "MOBILEONLY")
                        {
                            // MSG_SCHBKP_ERR is joined here without string.Format, so any
                            // placeholder in it is shown as written. LOGINFAILED formats the same
                            // key with OpType.
                            frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR") + (LocalizationUtility.GetLocalizedMessage("MSG_ACCT_MOBILE_ONLY")));

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "MISSEDBACKUP")
                        {
                        }
                        else if (strErrMsg.ToUpper() == "SERVICENOTRUNNING")
                        {
                            // Joins the localized stopped-service text, with the product name
                            // inserted, to fixed English restart steps. Those steps name the
                            // service by its ServiceDisplayName resource.
                            frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR") + string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SERVICE_STOPPED"), Util.ProductName) + "\n\nTo restart, follow the steps:\n\n" + string.Format("1. Open the Service Control Manager (SCM) \n2. Locate '{0}' in SCM \n3. Right-click and choose 'Start'", ResourceDictionary.Resources.GetResource("ServiceDisplayName")));
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "EVS_ERR_DEVICEID_INVALID")
                        {
                            // The reason after the localized prefix is fixed English text. The two
                            // device-id cases below follow the same pattern with a different
                            // prefix source.
                            frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR") + "failed to get the device information");                            
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "EVS_ERR_DEVICEID_DELETED")
                        {
                            frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR") + "Device deleted from account.");
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "DRIVE_NOT_CONNECTED")
                        {
                            // DRIVE_NOT_CONNECTED, with underscores, is a different code from
                            // DRIVENOTCONNECTED above. It shows only a general English note and
                            // looks up no drive.
                            frmNotify.SetErrorMessage("Note: Files / folders may not be considered for backup if the selected drives are disconnected");
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "EVS_LOGIN_ERR_UNAUTH_USER")
                        {
                            // The prefix comes from LocalizationResourceManager instead of
                            // LocalizationUtility. The device-id and interruption arms that follow
                            // use the same source.
                            frmNotify.SetErrorMessage(LocalizationResourceManager.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH") + "Unexpected error.");
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "EVS_ERR_DEVICEID_NOT_FOUND")
                        {
                            frmNotify.SetErrorMessage(LocalizationResourceManager.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH") + "This computer has been replaced by another computer.");
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "SHUTDOWN_INTERRUPTED_BKP")
                        {
                            // Shutdown and log-off interruptions differ only in the fixed English
                            // reason appended to the shared prefix.
                            frmNotify.SetErrorMessage(LocalizationResourceManager.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH") + "machine has shut down unexpectedly.");
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "LOGOFF_INTERRUPTED_BKP")
                        {
                            frmNotify.SetErrorMessage(LocalizationResourceManager.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH") + "machine has logged off unexpectedly.");
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "IDMACHINEBKSETERR")
                        {
                            // No SetErrorMessage call is made for this code in this method; only
                            // the panel kind, counters and flags are set.
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else
                        {
                            // Reached by any non-empty code this branch does not list. It is
                            // handled the same way as no code at all.
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            // Quota overuse turns the result into an error panel, but only for
                            // backup sets that are not machine backups. A machine backup over
                            // quota still gets the normal desktop panel.
                            if (CheckforQuotaExceed(strUserName) && !bIsIDMachineBackup)
                            {
                                frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_BKPOP_ABORTED_DUE_TO_EXCEEDED_QUOTA"));
                                frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                            }
                            else
                            {
                                frmNotify.InitialPanelSettings("desktopnotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                            }
                        }

                        // Runs after every arm in this branch, including MISSEDBACKUP, which sets
                        // no message and no panel. The code is therefore consumed even when
                        // nothing was configured for it.
                        objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "ErrMsg", "");
                    }
                    else
                    {
                        // With no code stored, only the upgrade and quota checks decide between
                        // the error panel and the normal desktop panel.
                        if (!IsShowUpgrade(strUserName, false))
                        {
                            bQuotaExceededMessage = false;
                        }
                        else
                        {
                            bQuotaExceededMessage = true;
                        }

                        if (CheckforQuotaExceed(strUserName) && !bIsIDMachineBackup)
                        {
                            frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_BKPOP_ABORTED_DUE_TO_EXCEEDED_QUOTA"));
                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else
                        {
                            frmNotify.InitialPanelSettings("desktopnotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                    }
                }
                else
                {
                    // Some files were counted, so this branch lists the codes that can arise
                    // partway through a job, including UNEXPECTEDERR and the OPRCANCEL_ reasons.
                    string strErrMsg = "";
                    objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "ErrMsg", ref strErrMsg);

                    if (strErrMsg != "")
                    {
                        // This arm always uses the MSG_LOG_OPTYPE_1 label, even for machine
                        // backups.
                        if (strErrMsg.ToUpper() == "UNEXPECTEDERR")
                        {
                            frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_LOG_BKP_UNEXP_ERR"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1")));

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "PVTKEYMISMATCH" || strErrMsg.ToUpper() == "PVTKEYMISMATCH_RST")
                        {
                            if (strErrMsg.ToUpper() == "PVTKEYMISMATCH")
                            {
                                if (bIsIDMachineBackup)
                                {
                                    frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_PVTENC_FAIL"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16")));
                                }
                                else
                                {
                                    frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_PVTENC_FAIL"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1")));
                                }
                            }
                            else if (strErrMsg.ToUpper() == "PVTKEYMISMATCH_RST")
                            {
                                frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_RESTOP_REASON_PVTENC_FAIL"));
                            }

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg == "OPRCANCEL" || strErrMsg == "OPRCANCEL_RST")
                        {
                            if (strErrMsg == "OPRCANCEL")
                            {
                                if (bIsIDMachineBackup)
                                {
                                    frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_OP_CANCEL"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16")));
                                }
                                else
                                {
                                    frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_OP_CANCEL"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1")));
                                }
                            }
                            else if (strErrMsg == "OPRCANCEL_RST")
                            {
                                frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_RESTOP_REASON_OP_CANCEL"));
                            }

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "OPRCANCEL_VERIFYBACKUPSETNOW")
                        {
                            // The OPRCANCEL_ sub-reasons are recognised only when counters are
                            // non-zero. Each puts its own localized reason into the
                            // MSG_LOG_OPTYPE_1 label, with no machine-backup split.
                            frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_BACKUPSETVERIFYNOWCLICKED"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1")));

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "OPRCANCEL_EXCLUDELISTCHANGED")
                        {
                            frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_EXCLUDELISTCHANGED"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1")));

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "OPRCANCEL_FORCERESTART")
                        {
                            frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_OP_FORCERESTART"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1")));

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "OPRCANCEL_DEVICEID_NOT_FOUND")
                        {
                            frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_OP_DEVICEID_NOT_FOUND"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1")));

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg == "UNAMEPSWMISMATCH" || strErrMsg == "UNAMEPSWMISMATCH_RST")
                        {
                            if (strErrMsg == "UNAMEPSWMISMATCH")
                            {
                                if (bIsIDMachineBackup)
                                {
                                    frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_UIDPWD_MISMATCH"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_16")));
                                }
                                else
                                {
                                    frmNotify.SetErrorMessage(Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_BKPOP_REASON_UIDPWD_MISMATCH"), LocalizationUtility.GetLocalizedMessage("MSG_LOG_OPTYPE_1")));
                                }
                            }
                            else if (strErrMsg == "UNAMEPSWMISMATCH_RST")
                            {
                                frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_PERFORM_RESTOP_REASON_UIDPWD_MISMATCH"));
                            }

                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "LOGINFAILED_CANCEL")
                        {
                            // As in the zero-count branch, a cancelled account forces the upgrade
                            // flag to false.
                            frmNotify.SetErrorMessage(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_CANC"), OpType.ToLowerInvariant()));
                            bQuotaExceededMessage = false;
                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "LOGINFAILED_MAINTENANCE")
                        {
                            frmNotify.SetErrorMessage(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_MNTC"), OpType.ToLowerInvariant()));
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "LOGINFAILED_EXPIRE")
                        {
                            frmNotify.SetErrorMessage(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_EXP"), OpType.ToLowerInvariant()));
                            bQuotaExceededMessage = false;
                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "LOGINFAILED_BLOCKED")
                        {
                            frmNotify.SetErrorMessage(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKPRST_ERR_ACC_BLOCKED"), OpType.ToLowerInvariant()));
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "LOGINFAILED_PWD_RESET")
                        {
                            frmNotify.SetErrorMessage(string.Format(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_CON") + LocalizationUtility.GetLocalizedMessage("MSG_EVS_LOGIN_ERR_USER_PWD_RESET") + Environment.NewLine + Environment.NewLine + LocalizationUtility.GetLocalizedMessage("MSG_EVS_LOGIN_ERR_USER_PWD_RESET_NOTE"), OpType.ToLowerInvariant()));
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }
                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "SERVICENOTRUNNING")
                        {
                            // Same message as in the zero-count branch, but the last
                            // InitialPanelSettings argument here is false rather than true.
                            frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR") + string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SERVICE_STOPPED"), Util.ProductName) + "\n\nTo restart, follow the steps:\n\n" + string.Format("1. Open the Service Control Manager (SCM) \n2. Locate '{0}' in SCM \n3. Right-click and choose 'Start'", ResourceDictionary.Resources.GetResource("ServiceDisplayName")));
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                        else if (strErrMsg.ToUpper() == "DRIVE_NOT_CONNECTED")
                        {
                            // The following arms pass true as the last argument, matching their
                            // twins in the zero-count branch.
                            frmNotify.SetErrorMessage("Note: Files / folders may not be considered for backup if the selected drives are disconnected");
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "EVS_LOGIN_ERR_UNAUTH_USER")
                        {
                            frmNotify.SetErrorMessage(LocalizationResourceManager.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH") + "Unexpected error.");
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "EVS_ERR_DEVICEID_NOT_FOUND")
                        {
                            frmNotify.SetErrorMessage(LocalizationResourceManager.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH") + "This computer has been replaced by another computer.");
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "SHUTDOWN_INTERRUPTED_BKP")
                        {
                            frmNotify.SetErrorMessage(LocalizationResourceManager.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH") + "machine has shut down unexpectedly.");
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "LOGOFF_INTERRUPTED_BKP")
                        {
                            frmNotify.SetErrorMessage(LocalizationResourceManager.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH") + "machine has logged off unexpectedly.");
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else if (strErrMsg.ToUpper() == "EVS_ERR_DEVICEID_DELETED")
                        {
                            // In this branch the device-deleted message starts with
                            // MSG_UNABLE_TO_CONTINUE_SCH, while the zero-count branch starts it
                            // with MSG_SCHBKP_ERR.
                            frmNotify.SetErrorMessage(LocalizationResourceManager.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH") + "Device deleted from account.");
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else
                        {
                            // Any unlisted code, for example ADVERROR or NOBACUPSETDATA when
                            // counters are non-zero, is treated like having no code.
                            if (!IsShowUpgrade(strUserName, false))
                            {
                                bQuotaExceededMessage = false;
                            }
                            else
                            {
                                bQuotaExceededMessage = true;
                            }

                            // The same rule as the zero-count branch: only non-machine backups are
                            // turned into a quota error.
                            if (CheckforQuotaExceed(strUserName) && !bIsIDMachineBackup)
                            {
                                frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_BKPOP_ABORTED_DUE_TO_EXCEEDED_QUOTA"));
                                frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                            }
                            else
                            {
                                frmNotify.InitialPanelSettings("desktopnotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                            }
                        }

                        // Blanks the code here as well, so even an unrecognised code is consumed
                        // once it has been shown.
                        objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "ErrMsg", "");
                    }
                    else
                    {
                        // No pending code and non-zero counters is the usual successful case. It
                        // gets a desktop panel unless quota is exceeded for a non-machine backup.
                        if (!IsShowUpgrade(strUserName, false))
                        {
                            bQuotaExceededMessage = false;
                        }
                        else
                        {
                            bQuotaExceededMessage = true;
                        }

                        if (CheckforQuotaExceed(strUserName) && !bIsIDMachineBackup)
                        {
                            frmNotify.SetErrorMessage(LocalizationUtility.GetLocalizedMessage("MSG_BKPOP_ABORTED_DUE_TO_EXCEEDED_QUOTA"));
                            frmNotify.InitialPanelSettings("errornotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, true);
                        }
                        else
                        {
                            frmNotify.InitialPanelSettings("desktopnotification", nTotCnt, nTotSyncCnt, nTotErrCnt, nTotBkdCnt, strNextTransferTime, bQuotaExceededMessage, false);
                        }
                    }
                }

                // Runs on every path that gets this far, including those where no code was stored.
                // The profile therefore always has an empty ErrMsg after a completed call.
                objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "ErrMsg", "");

                // The form shown is the frmNotifyBackupStatus field, not the frmNotify parameter,
                // so the caller must pass that same form for the configured content to appear.
                // TopMost is set before Show so the window opens above other windows.
                frmNotifyBackupStatus.TopMost = true;
                frmNotifyBackupStatus.Show();
                // Processes pending window messages so the newly shown form paints before TopMost
                // is cleared.
                Application.DoEvents();
                // Clearing TopMost after the first paint leaves the window visible but lets other
                // windows cover it again later.
                frmNotifyBackupStatus.TopMost = false;
            }
            catch (Exception ex)
            {
                // Any exception, such as from DriveInfo or a null OpType, is only traced with its
                // full text. Code after the throw point, including the ErrMsg clearing and the
                // Show, does not run.
                objUtil.Write_Trace("Error in ShowBackupNotificationScreen, Reason: " + ex.ToString());
            }
        }
    }
}
