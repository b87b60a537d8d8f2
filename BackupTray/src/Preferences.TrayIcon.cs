/*
 * Builds the tray icon's user-facing text for a backup client: a missed or failed scheduled-backup
 * message drawn from per-user profile values, and the tooltip refreshed whenever the mouse moves
 * over the tray icon. CheckforBackupError reads dates and a reason code from the user's profile,
 * decides whether enough time has passed since the last popup, writes the new popup time back, and
 * picks a localized message. The mouse-move handler checks service, quota and progress states in
 * priority order, then writes the result through SetNotifyIconText. The progress form is shown or
 * hidden on the UI thread. pHook and pUnHook install and remove a window-procedure subclass,
 * sharing the previous procedure pointer between them.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using System.Runtime.InteropServices;
using IDComponent;
using IDComponent.Utility;
using IDComponent.AppResource;
using IDComponent.Scheduler;
using UserControls.Utility;
using Microsoft.Win32;

namespace BackupTray
{
    public partial class Preferences : Form
    {
      
      /// <summary>
      /// To Check and Notify for Scheduler Missed Status
      /// </summary>
      /// <param name="strErrUserName">UserName</param>
      /// <returns>Notification message, or an empty string if nothing is to be shown</returns>
      private string CheckforBackupError(string strErrUserName)
      {
          // Dates in the profile are handled as strings of the form yyyyMMdd or yyyyMMddHHmmss and
          // parsed by fixed substring positions further down.
          string szBackupNotificationKey = "";
          string szBackupNotificationvalue = "";
          string strLastSuccbkpdate = string.Empty;
          string strDateFailed = string.Empty;
          string popuptime = string.Empty;
          DateTime myDateTimefail;
          DateTime myTime3, myTime4;
          int iNoofDays = 0;
          string strMsg = "";
          string strMsg1 = "";
          string strCommonUserName = "";
          string strBkpSetName = "";
          bool bNoScheduleJob = false;
          long missedCount = 0;
          long cancelCount = 0;
          long missedSeconds = 0;
          long totalSuccessCount = 0;
          string strTotalCountSec = string.Empty;
          TimeSpan insertedTime, difference, time;
          bool bIsEmptySchJob = false;
          bool bCheckDays = false;
          try
          {
              // The user name becomes a folder name: every per-user profile read below looks in
              // LOCALPATH + IBCOMMON + "\" + user + "\".
              strCommonUserName = strErrUserName;
              // The result is kept between 1 and 30 days, defaulting to 2, or 7 if reading it
              // throws. It is turned into an hour threshold below.
              iNoofDays = ReadNoofDaysforNotification(strErrUserName);
              // The result picks the reminder interval used when Notify_Err is not set: 2 days
              // when it returns true, 7 days otherwise.
              bIsEmptySchJob = CheckforEmptySchJob(strErrUserName); //Check for Empty job

              // When Notify_Err reads "1", the notification path runs without any elapsed-days
              // check. Popup_Time holds the moment this method last produced a message, because it
              // is rewritten further down.
              objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strCommonUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "Notify_Err", ref szBackupNotificationKey);
              objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strCommonUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "Popup_Time", ref popuptime);

              if (string.IsNullOrEmpty(strLastSuccbkpdate))
              {
                  objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strCommonUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "LastSuccBkp_Noti", ref strLastSuccbkpdate);
              }
              // An 8-character date gets six zeros appended, so it reads as midnight and has the
              // 14 characters the substring parsing expects.
              if (strLastSuccbkpdate.Length == 8)
              {
                  strLastSuccbkpdate += "000000";
              }
              // If no popup has been recorded yet, the last successful backup time is the
              // reference point for the elapsed-days check.
              if (string.IsNullOrEmpty(popuptime))
              {
                  popuptime = strLastSuccbkpdate;
              }
              else
              {
                  if (popuptime.Length == 8)
                  {
                      popuptime += "000000";
                  }
              }
              // The substrings are year (0,4), month (4,2), day (6,2), hour (8,2), minute (10,2)
              // and second (12,2). A string shorter than 14 characters, or with impossible values,
              // throws, and the outer catch turns that into an empty result.
              if (!string.IsNullOrEmpty(popuptime))
              {
                  //Make a Datetime Object from Old Date String
                  myDateTimefail = new DateTime(int.Parse(Util.ConvertToType("Int32", popuptime.Substring(0, 4))),
                      int.Parse(Util.ConvertToType("Int32", popuptime.Substring(4, 2))),
                      int.Parse(Util.ConvertToType("Int32", popuptime.Substring(6, 2))),
                      int.Parse(Util.ConvertToType("Int32", popuptime.Substring(8, 2))),
                      int.Parse(Util.ConvertToType("Int32", popuptime.Substring(10, 2))),
                      int.Parse(Util.ConvertToType("Int32", popuptime.Substring(12, 2))));
                  // The cast to int truncates, so 6.9 days counts as 6 and does not yet reach the
                  // 7-day threshold.
                  time = DateTime.Now.Subtract(myDateTimefail);
                  if (bIsEmptySchJob)
                  {
                      if ((int)time.TotalDays >= 2)
                      {
                          bCheckDays = true;
                      }
                  }
                  else
                  {
                      if ((int)time.TotalDays >= 7)
                      {
                          bCheckDays = true;
                      }
                  }
              }

              // The non-short-circuit | only combines two booleans that are already computed. If
              // neither the error flag nor the day threshold holds, the method returns an empty
              // string and writes nothing.
              if ((Util.StripNull(szBackupNotificationKey, false).Trim() == "1") | bCheckDays)
              {
                  objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strCommonUserName.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "SchAlert", ref szBackupNotificationvalue);

                  // Popup_Time is read again here because the earlier value may have been replaced
                  // with the last successful backup date.
                  objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strCommonUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "DateFailed", ref strDateFailed);
                  objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strCommonUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "Popup_Time", ref popuptime);

                  // The failure date falls back to the last successful backup only when the day
                  // threshold triggered. A set error flag with no recorded failure date leaves it
                  // empty.
                  if (string.IsNullOrEmpty(strDateFailed) & bCheckDays)
                  {
                      strDateFailed = strLastSuccbkpdate;
                  }
                  if (string.IsNullOrEmpty(popuptime))
                  {
                      popuptime = strDateFailed;
                  }
                  // Both strings are padded the same way as above before the 14-character check
                  // and parsing.
                  if (strDateFailed.Length == 8)
                  {
                      strDateFailed += "000000";
                  }
                  if (popuptime.Length == 8)
                  {
                      popuptime += "000000";
                  }
                  // Any length other than 14 skips the whole block, and the method then returns
                  // the still-empty strMsg1.
                  if (!string.IsNullOrEmpty(strDateFailed) && strDateFailed.Length == 14)
                  {
                      //Make a Datetime Object from Old Date String
                      myDateTimefail = new DateTime(int.Parse(Util.ConvertToType("Int32", strDateFailed.Substring(0, 4))),
                          int.Parse(Util.ConvertToType("Int32", strDateFailed.Substring(4, 2))),
                          int.Parse(Util.ConvertToType("Int32", strDateFailed.Substring(6, 2))),
                          int.Parse(Util.ConvertToType("Int32", strDateFailed.Substring(8, 2))),
                          int.Parse(Util.ConvertToType("Int32", strDateFailed.Substring(10, 2))),
                          int.Parse(Util.ConvertToType("Int32", strDateFailed.Substring(12, 2))));

                      // popuptime is parsed without a length check of its own. If it is not 14
                      // characters, this throws and the catch returns an empty string.
                      myTime4 = new DateTime(int.Parse(Util.ConvertToType("Int32", popuptime.Substring(0, 4))),
                          int.Parse(Util.ConvertToType("Int32", popuptime.Substring(4, 2))),
                          int.Parse(Util.ConvertToType("Int32", popuptime.Substring(6, 2))),
                          int.Parse(Util.ConvertToType("Int32", popuptime.Substring(8, 2))),
                          int.Parse(Util.ConvertToType("Int32", popuptime.Substring(10, 2))),
                          int.Parse(Util.ConvertToType("Int32", popuptime.Substring(12, 2))));

                      // difference is the time since the last popup. insertedTime starts as the
                      // span from the failure to the last popup and is replaced below when a
                      // last-success date exists.
                      difference = DateTime.Now.Subtract(myTime4);
                      insertedTime = myTime4.Subtract(myDateTimefail);

                      // The day setting becomes hours. For example, 2 days gives 48, so a popup
                      // 47.9 hours ago truncates to 47 and produces no message unless the day
                      // threshold triggered.
                      int iNoofHours = int.Parse(Util.ConvertToType("Int32", iNoofDays.ToString())) * 24;
                      //if Difference time is greater than No of Scheduler Missed Days Notify Msg, Else Continue the Process
                      if ((int)difference.TotalHours >= iNoofHours || bCheckDays)
                      {
                          if (!string.IsNullOrEmpty(strLastSuccbkpdate))
                          {
                              if (strLastSuccbkpdate.Length == 8)
                              {
                                  strLastSuccbkpdate += "000000";
                              }
                              myTime3 = new DateTime(int.Parse(Util.ConvertToType("Int32", strLastSuccbkpdate.Substring(0, 4))),
                                  int.Parse(Util.ConvertToType("Int32", strLastSuccbkpdate.Substring(4, 2))),
                                  int.Parse(Util.ConvertToType("Int32", strLastSuccbkpdate.Substring(6, 2))),
                                  int.Parse(Util.ConvertToType("Int32", strLastSuccbkpdate.Substring(8, 2))),
                                  int.Parse(Util.ConvertToType("Int32", strLastSuccbkpdate.Substring(10, 2))),
                                  int.Parse(Util.ConvertToType("Int32", strLastSuccbkpdate.Substring(12, 2))));
                              // The days reported to the user are then counted from the last
                              // successful backup up to now, rather than from the failure.
                              insertedTime = DateTime.Now.Subtract(myTime3);
                          }
                          // Truncate drops the fractional day, and Round on a whole number leaves
                          // it unchanged, so 3.6 days becomes 3.
                          double iNoofDays1 = Math.Round(Math.Truncate(insertedTime.TotalDays), 0);

                          // Less than one whole day returns an empty string before Popup_Time is
                          // updated, so the next call still measures from the old popup time.
                          if (iNoofDays1 <= 0)
                          {
                              return "";
                          }
                          // Hours is the 0 to 23 hour part beyond the whole days, so 3 days 5
                          // hours reports 4. 3 days 0 hours 40 minutes stays at 3.
                          if (insertedTime.Hours > 0)
                          {
                              iNoofDays1++;
                          }

                          DateTime dt = DateTime.Now;
                          // The current time is stored as yyyyMMddHHmmss, the same layout parsed
                          // above. It is saved before the message is chosen, so the interval
                          // restarts even if no reason code matches and the message stays empty.
                          popuptime = String.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
                          objUtil.WriteUserServerProfile("Popup_Time", popuptime, strCommonUserName);

                          string strCancelAccount = string.Empty;
                          // A result of "C" or "E" gives the cancelled or expired account message
                          // and skips the reason-code lookup entirely.
                          objUtil.CheckForCancelAccount(strCommonUserName, "", ref strCancelAccount);

                          if (strCancelAccount == "C")
                          {
                              strMsg1 = LocalizationUtility.GetLocalizedMessage("MSG_ACCOUNT_CANC");
                          }
                          else if (strCancelAccount == "E")
                          {
                              strMsg1 = LocalizationUtility.GetLocalizedMessage("MSG_ACCOUNT_EXP");
                          }
                          else
                          {
                              // Only strTotalCountSec is inspected afterwards. A case-insensitive
                              // match on "no scheduled jobs" selects the alternate wording of the
                              // day-count prefix.
                              BackupNotificaiton(false, out missedCount, out cancelCount, out missedSeconds, out totalSuccessCount, out strTotalCountSec);
                              if (strTotalCountSec.ToLowerInvariant().Contains("no scheduled jobs"))
                              {
                                  bNoScheduleJob = true;
                              }
                              // Notifymsg holds a reason code. Each code is compared after
                              // ToUpper, so the stored case does not matter.
                              objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strCommonUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "Notifymsg", ref strMsg);

                              strMsg1 = "";

                              string lrMsg = string.Empty;
                              if (!bNoScheduleJob)
                              {
                                  lrMsg = LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_NOT_TAKEN_FOR_PAST");
                              }
                              else
                              {
                                  lrMsg = LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_NOT_TAKEN_FOR_PAST_NO_SCH_JOB");
                              }

                              if (strMsg != "")
                              {
                                  if (strMsg.ToUpper() == "MISSEDBACKUP")
                                  {
                                      // The message is prefix + day count + suffix. For example, 4
                                      // days gives lrMsg + "4" + the
                                      // MSG_SCHBKP_NOT_TAKEN_FOR_PAST_DAYS text.
                                      strMsg1 = lrMsg + iNoofDays1.ToString() + LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_NOT_TAKEN_FOR_PAST_DAYS");
                                  }
                                  else if (strMsg.ToUpper() == "NOSCHEDULEJOB")
                                  {
                                      strMsg1 = LocalizationUtility.GetLocalizedMessage("MSG_YOU_HAV_NOT_SCHD_ANY_JOBS");
                                  }
                                  else if (strMsg.ToUpper().IndexOf("NOBACUPSETDATA_") > -1)
                                  {
                                      strBkpSetName = strMsg.Substring("NOBACUPSETDATA_".Length);
                                      strMsg1 = lrMsg + iNoofDays1.ToString() + LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_NOT_TAKEN_FOR_PAST_DAYS_NO_ITEMS");
                                  }
                                  else if (strMsg.ToUpper() == "LOGINFAILED_CANCEL")
                                  {
                                      strMsg1 = LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR_ACC_CANC");
                                  }
                                  else if (strMsg.ToUpper() == "LOGINFAILED_MAINTENANCE")
                                  {
                                      strMsg1 = LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR_ACC_MNTC");
                                  }
                                  else if (strMsg.ToUpper() == "LOGINFAILED_BLOCKED")
                                  {
                                      strMsg1 = lrMsg + iNoofDays1.ToString() + LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_NOT_TAKEN_FOR_PAST_ACC_BLOCKED");
                                  }
                                  else if (strMsg.ToUpper() == "LOGINFAILED_PWD_RESET")
                                  {
                                      // MSG_DAYS is used as a format string with the day count as
                                      // {0}. A blank line then separates the password-reset note.
                                      strMsg1 = lrMsg + string.Format(LocalizationUtility.GetLocalizedMessage("MSG_DAYS"), iNoofDays1.ToString()) + ". " + LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_CON") + LocalizationUtility.GetLocalizedMessage("MSG_EVS_LOGIN_ERR_USER_PWD_RESET")
                                  + Environment.NewLine + Environment.NewLine + LocalizationUtility.GetLocalizedMessage("MSG_EVS_LOGIN_ERR_USER_PWD_RESET_NOTE");
                                  }
                                  else if (strMsg.ToUpper() == "LOGINFAILED_EXPIRE")
                                  {
                                      strMsg1 = LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR_ACC_EXP");
                                  }
                                  else if (strMsg.ToUpper() == "LOCALPERMISSIONDENIED")
                                  {
                                      string strLocalPath = string.Empty; ;
                                      // PortableDrive comes from the shared IBWINIDRIVEINI file,
                                      // not the user's folder. It is used as a drive letter, so
                                      // "E" would yield "E:\" followed by the StrPortablePath
                                      // resource.
                                      objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PortableDrive", ref strLocalPath);
                                      strMsg1 = LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR_PERM") + strLocalPath + @":\" + ResourceDictionary.Resources.GetResource("StrPortablePath") + @"\'.";
                                  }
                                  else if (strMsg.ToUpper() == "DRIVENOTCONNECTED")
                                  {
                                      string strLocalPath = string.Empty;
                                      if (strBkpSetName == "IDMachineBkset[Local]")
                                      {
                                          objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strCommonUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "EMBLOCALBACKUPPATH", ref strLocalPath);
                                          // An empty or invalid path makes DriveInfo throw, which
                                          // the outer catch turns into an empty result. Network
                                          // drives get a fixed English message.
                                          DriveInfo drInfo = new DriveInfo(strLocalPath);
                                          if (drInfo.DriveType == DriveType.Network)
                                          {
                                              strMsg1 = "Unable to continue the scheduled Backup. Reason: Entire machine backup not supported for Network drive [" + strLocalPath + "]. ";
                                          }
                                          else
                                          {
                                              // The string[] binds as the whole argument array of
                                              // string.Format, because a string[] converts to
                                              // object[]. The two entries therefore fill {0} and
                                              // {1} of the localized template.
                                              strMsg1 = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_DRIVE_NOT_CONNECTED"), new string[2] {
                                              LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH"),
                                              string.Format(@"{0}:\",strLocalPath)
                                               });
                                          }
                                      }
                                      else
                                      {
                                          // Outside the local machine-backup set, the drive letter
                                          // comes from the shared PortableDrive value, formatted
                                          // like the branch above.
                                          objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PortableDrive", ref strLocalPath);
                                          strMsg1 = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_DRIVE_NOT_CONNECTED"), new string[2] {
                                              LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH"),
                                              string.Format(@"{0}:\",strLocalPath)
                                      });
                                      }
                                  }
                                  else if (strMsg.ToUpper() == "DEVICENOTCONNECTED")
                                  {
                                      string strDeviceNameType = string.Empty; ;
                                      objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PortableNameAndType", ref strDeviceNameType);
                                      // The stored value is split on the backspace character. A
                                      // name is taken only when at least two non-empty parts
                                      // exist; otherwise the device name stays empty in the
                                      // message.
                                      string[] arrDeviceNameType = strDeviceNameType.Split(new char[] { '\b' }, StringSplitOptions.RemoveEmptyEntries);
                                      string strDeviceName = string.Empty;
                                      if (arrDeviceNameType.Length > 1)
                                      {
                                          strDeviceName = arrDeviceNameType[0];
                                      }
                                      strMsg1 = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_DEVICE_NOT_CONNECTED"), new string[2] {
                                              LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_TO_CONTINUE_SCH"),
                                               strDeviceName
                                      });
                                  }
                                  else if (strMsg.ToUpper() == "MOBILEONLY")
                                  {
                                      strMsg1 = LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR") + LocalizationUtility.GetLocalizedMessage("MSG_ACCT_MOBILE_ONLY") + ".";
                                  }
                                  else if (strMsg.ToUpper() == "SERVICENOTRUNNING")
                                  {
                                      // Two newlines separate the day count from a description
                                      // naming the stopped service with Util.ProductName.
                                      strMsg1 = lrMsg + string.Format(LocalizationUtility.GetLocalizedMessage("MSG_DAYS"), iNoofDays1.ToString()) + "\n\n" +
                                                    LocalizationUtility.GetLocalizedMessage("MSG_DESCRIPTION") + string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SERVICE_STOPPED"), Util.ProductName) + ".";
                                  }

                                  else if (strMsg.ToUpper() == "LOGINFAILED")
                                  {
                                      string szBkpJobName = string.Empty;
                                      // The job-name file name is built from the current profile
                                      // name with special characters removed, inside the IBCOMMON
                                      // folder.
                                      objUtil.Read_File_ASCII(LOCALPATH + @"\" + IBCOMMON + "\\", "ibwincurjobname_" + Util.StripSpecialChars(Util.GetCurrentProfilename()) + ".txt", ref szBkpJobName);
                                  }
                                  else if (strMsg.ToUpper() == "EVS_ERR_DEVICEID_NOT_FOUND")
                                  {
                                      string szBkpJobName = string.Empty;
                                      objUtil.Read_File_ASCII(LOCALPATH + @"\" + IBCOMMON + "\\", "ibwincurjobname_" + Util.StripSpecialChars(Util.GetCurrentProfilename()) + ".txt", ref szBkpJobName);
                                  }
                                  else if (strMsg.ToUpper() == "EVS_ERR_DEVICEID_DELETED")
                                  {
                                      string szBkpJobName = string.Empty;
                                      objUtil.Read_File_ASCII(LOCALPATH + @"\" + IBCOMMON + "\\", "ibwincurjobname_" + Util.StripSpecialChars(Util.GetCurrentProfilename()) + ".txt", ref szBkpJobName);
                                  }
                                  else if (strMsg.ToUpper() == "SHUTDOWN_INTERRUPTED_BKP")
                                  {
                                      // A fixed English reason is appended to the localized error
                                      // prefix, as in the next branch.
                                      strMsg1 = LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR") + "machine has shut down unexpectedly.";
                                  }
                                  else if (strMsg.ToUpper() == "LOGOFF_INTERRUPTED_BKP")
                                  {
                                      strMsg1 = LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_ERR") + "machine has logged off unexpectedly.";
                                  }
                              }
                              else
                              {
                                  // With no reason code recorded, the generic day-count message
                                  // with the assistance suffix is used.
                                  strMsg1 = lrMsg + iNoofDays1.ToString() + LocalizationUtility.GetLocalizedMessage("MSG_SCHBKP_NOT_TAKEN_FOR_PAST_DAYS_FOR_ASSIST");
                              }
                          }
                      }
                      else
                      {
                          return "";
                      }
                  }
                  // This is empty when the reason code matched no branch or that branch set no
                  // text.
                  return strMsg1;
              }
              else
              {
                  return "";
              }
          }
          catch (Exception ex)
          {
              // Any exception, including bad date strings, is logged and hidden from the caller as
              // "no message".
              objUtil.Write_Trace("Error in Preferences.CheckforBackupError: " + ex.Message);//log that actual exception details
              return "";
          }
      }

      /// <summary>
      /// Read No of Days for Back-Up Failure Notification from the user profile
      /// </summary>
      /// <param name="strUserName">UserName</param>
      /// <returns>Number of days, between 1 and 30</returns>
      private int ReadNoofDaysforNotification(string strUserName)
      {
          // If the profile read leaves this "0", the lower bound below changes it to 2.
          string strNoofDays = "0";
          try
          {
              objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + strUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "NoofDays", ref strNoofDays);
              // Clamping examples: blank gives 2, "45" gives 30, "0" or "-3" gives 2, and "5"
              // stays 5.
              if (strNoofDays.Trim() == "")
              {
                  strNoofDays = "2";
              }
              if (int.Parse(Util.ConvertToType("Int32", strNoofDays)) > 30)
              {
                  strNoofDays = "30";
              }
              else if (int.Parse(Util.ConvertToType("Int32", strNoofDays)) < 1)
              {
                  strNoofDays = "2";
              }
              return int.Parse(Util.ConvertToType("Int32", strNoofDays));
          }
          catch (Exception ex)
          {
              objUtil.Write_Trace("Error in Preferences.ReadNoofDaysforNotification: " + ex.Message);
              // A failure here yields 7 days, unlike the 2-day default used for a blank value.
              return 7;
          }
      }

      /// <summary>
      /// Timer is repeatedly called Scheduler Data to get Scheduled next Job
      /// </summary>
      /// <param name="strSchUserName"></param>
      private void GetImmediateSchedulerData(string strSchUserName)
      {
          bool blnBackupNow = false;
          try
          {
              // A new Scheduler rooted at LOCALPATH is created for each call. Its results go by
              // ref straight into the form's shared fields sSchedulerDateTime, sSmallDate,
              // sBackupsetname and sDesktopName.
              Scheduler schObj = null; 
              schObj = new Scheduler(LOCALPATH);
              schObj.GetImmediateSchedulerData(strSchUserName, objUtil, IBCOMMON, ref sSchedulerDateTime, ref sSmallDate,
                  ref sBackupsetname, ref sDesktopName, ref blnBackupNow);
          }
          catch (Exception ex)
          {
              // On failure the error is logged and the shared fields keep whatever values the call
              // left in them.
              objUtil.Write_Trace("Error in Preferences.GetImmediateSchedulerData: " + ex.Message);
          }
      }

      /// <summary>
      /// Calls from the Program.
      /// To sub-class winform System Trap. to trap system message.
      /// </summary>
      private void pHook()
      {
          try
          {
              // newWndProc is a field, which keeps the delegate referenced for as long as the
              // native pointer to it is installed as the window procedure.
              Int32 newWndProcPtr = Marshal.GetFunctionPointerForDelegate(newWndProc).ToInt32();
              // SetWindowLong returns the previous window procedure. Storing it in lpPrevWndProc
              // is what lets pUnHook restore it, so pUnHook must only run after this.
              lpPrevWndProc = SetWindowLong(this.Handle, GWL_WNDPROC, newWndProcPtr);
          }
          catch (Exception ex)
          {
              objUtil.Write_Trace("Error in Preferences.pHook: " + ex.Message);
          }
      }

      /// <summary>
      /// Calls from the program on Dispose of Program.
      /// Removes Subclassing.
      /// </summary>
      private void pUnHook()
      {
          try
          {
              // Puts back the procedure saved by pHook. This depends on lpPrevWndProc having been
              // set by an earlier pHook on the same window.
              SetWindowLong(this.Handle, GWL_WNDPROC, lpPrevWndProc);
          }
          catch (Exception ex)
          {
              objUtil.Write_Trace("Error in Preferences.pUnHook: " + ex.Message);
          }
      }

      /// <summary>
      /// Sets tooltip text of notification icon
      /// </summary>
      public void SetNotifyIconText(string text)
      {
          try
          {
              // Text of 128 or more characters is cut to 124 plus "...". For example, 130
              // characters become 127.
              if (text.Length >= 128)
              {
                  text = text.Substring(0, 124) + "...";
              }

              Type t = typeof(NotifyIcon);
              BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;

              // The private "text" field is written directly, so the public Text setter's length
              // check is bypassed. If the field or method is not found, the resulting exception is
              // logged by the catch.
              t.GetField("text", hidden).SetValue(notifyIconTray, text);
              // "added" is true once the icon is registered with the shell. Only then is
              // UpdateIcon(true) needed to push the new tooltip; otherwise the text is used when
              // the icon is added.
              if ((bool)t.GetField("added", hidden).GetValue(notifyIconTray))
                  t.GetMethod("UpdateIcon", hidden).Invoke(notifyIconTray, new object[] { true });
          }
          catch (Exception ex)
          {
              objUtil.Write_Trace("Error in SetNotifyIconText : " + ex.ToString());
          }
      }

      /// <summary>
      /// Shows the progress form when requested.
      /// </summary>
      private void notifyIconTray_Progress(bool bShowBalloon)
      {
          try
          {
              int iOldPID = 0;

              if (!frmProgress.Visible)
              {
                  iOldPID = (int)dt_struct.dwData;
              }
              // The form is shown only when the flag is true. The mouse-move handler passes false,
              // so hovering never opens it.
              if (bShowBalloon)
              {
                  ShowSchProgress();
              }
          }
          catch (Exception ex)
          {
              objUtil.Write_Trace("Error in Preferences.notifyIconTray_Progress: " + ex.Message);
          }
      }
      
        /// <summary>
      /// Gets called when mouse hover over notification icon.
      /// </summary>
      private void notifyIconTray_MouseMove(object sender, MouseEventArgs e)
      {


          string szNotifyCurrentBackupStatus = string.Empty;
          string szCurrentStatus = string.Empty;
          try
          {
              notifyIconTray_Progress(false);

              // The checks run in priority order: service stopped and its executable absent,
              // service stopped but running, quota exceeded, backup in progress, and only then the
              // job status texts. The first match wins.
              if (ServiceStopped && !Util.IsExeRunning(ResourceDictionary.Resources.GetResource("SERVICEEXE"), false))
              {
                  brivedorTrayToolTipText = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_SERVICE_NOT_RUNNING"), Util.ProductName) + " To restart, follow the steps:\n\n" +
                                                          string.Format("1. Open the Service Control Manager (SCM) \n2. Locate '{0}' in SCM \n3. Right-click and choose 'Start'", ResourceDictionary.Resources.GetResource("ServiceDisplayName"));
              }
              else if (ServiceStopped && Util.IsExeRunning(ResourceDictionary.Resources.GetResource("SERVICEEXE"), false))
              {
                  brivedorTrayToolTipText = LocalizationUtility.GetLocalizedMessage("MSG_SERVICE_NOT_WORKING");
              }
              else if (IniParams.ContainsKey("QUOTALIMIT") && IniParams["QUOTALIMIT"] == "1")
              {
                  brivedorTrayToolTipText = LocalizationUtility.GetLocalizedMessage("MSG_QUOTA_EXCEEDED");
              }
              // Check backup is in progress 
              else if(CheckforSchduleBackupStatus())
              {
                  brivedorTrayToolTipText = LocalizationUtility.GetLocalizedMessage("MSG_SCHJOB_PRGS");
                  // A paused backup replaces the in-progress text. ContainsKey guards against a
                  // missing PauseStatus entry.
                  if (IniParams.ContainsKey("PauseStatus") && IniParams["PauseStatus"] == "1")
                  {
                      brivedorTrayToolTipText = LocalizationUtility.GetLocalizedMessage("MSG_BKP_PAUSE") ;
                  }
              }
              else
              {
                  // A non-blank current job status is shown as is. Otherwise the next scheduled
                  // run is looked up.
                  szNotifyCurrentBackupStatus = GetSchedulejobStatus();
                  if (szNotifyCurrentBackupStatus.Trim() != "")
                  {
                      szCurrentStatus = szNotifyCurrentBackupStatus;
                      brivedorTrayToolTipText = szCurrentStatus;
                  }
                  else
                  {
                      szNotifyCurrentBackupStatus = GetNextImmediateSchedulerData(sUserName);
                      // The progress check is repeated after the scheduler lookup, so a backup
                      // that started in the meantime still shows as in progress.
                      if (CheckforSchduleBackupStatus())
                      {
                          szNotifyCurrentBackupStatus = LocalizationUtility.GetLocalizedMessage("MSG_SCHJOB_PRGS");
                          if (IniParams["PauseStatus"] == "1")
                          {
                              szNotifyCurrentBackupStatus = LocalizationUtility.GetLocalizedMessage("MSG_BKP_PAUSE");
                          }
                          brivedorTrayToolTipText = szNotifyCurrentBackupStatus;
                      }
                      else
                      {
                          // With no backup running, the balloon text is cleared and the progress
                          // form hidden. Invoke is used when this handler runs on a different
                          // thread from the one that owns the form.
                          strBalloonTipText = "";

                          if (frmProgress.InvokeRequired)
                          {
                              frmProgress.Invoke(new MethodInvoker(delegate
                              {
                                  if (frmProgress.Visible)
                                      frmProgress.Hide();
                              }));
                          }
                          else
                          {
                              if (frmProgress.Visible)
                                  frmProgress.Hide();
                          }
                          if (szNotifyCurrentBackupStatus.Trim() != "")
                          {
                              string s_Value = szNotifyCurrentBackupStatus;
                              // If the next-schedule text contains the localized "no scheduled
                              // jobs" message, the last backup status is preferred. The no-jobs
                              // text is shown only when that status is blank.
                              if (s_Value.IndexOf(LocalizationUtility.GetLocalizedMessage("MSG_NO_SCH_JOBS")) < 0)
                              {
                                  szCurrentStatus = szNotifyCurrentBackupStatus;
                                  brivedorTrayToolTipText = szCurrentStatus;
                              }
                              else
                              {
                                  szNotifyCurrentBackupStatus = GetLastBackup(sUserName);
                                  if (szNotifyCurrentBackupStatus.Trim() != "")
                                  {
                                      szCurrentStatus = szNotifyCurrentBackupStatus;
                                      brivedorTrayToolTipText = szCurrentStatus;
                                  }
                                  else
                                  {
                                      szCurrentStatus = s_Value;
                                      brivedorTrayToolTipText = szCurrentStatus;
                                  }
                              }
                          }
                      }
                  }
              }

              if (IDRIVEAPPLICATION == 1)
              {
                  // An empty tooltip falls back to strPortable.
                  brivedorTrayToolTipText = (!string.IsNullOrEmpty(brivedorTrayToolTipText)) ? brivedorTrayToolTipText : strPortable;
              }
              else
              {
                  brivedorTrayToolTipText = (!string.IsNullOrEmpty(brivedorTrayToolTipText)) ? brivedorTrayToolTipText : strPortable;
              }


              if (!string.IsNullOrEmpty(brivedorTrayToolTipText))
              {
                  SetNotifyIconText(brivedorTrayToolTipText);
                  // The text is cleared after use, so each mouse move rebuilds the tooltip from
                  // current state.
                  brivedorTrayToolTipText = string.Empty;
              }
          }
          catch (Exception ex)
          {
              objUtil.Write_Trace("Error in Preferences.notifyIconTray_MouseMove: " + ex.Message);
          }
      }

      /// <summary>
      /// Shows the in-progress details form.
      /// </summary>
      private void ShowSchProgress()
      {
          string sBkpMode = string.Empty;
          
          try
          {
              // Schedule and sync settings are read before the form is shown.
              objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "SchBackupMode", ref sBkpMode);
              if (frmProgress != null)
              {
                  string SyncEnabled = string.Empty;
                  objUtil.ReadUserProfile(LOCALPATH + IBCOMMON + "\\" + sUserName + "\\", IBWINSERVERINI, "Sync", "SyncEnabled", ref SyncEnabled);
                  // The form is shown through Invoke when called off its owning thread; both paths
                  // run the same steps.
                  if (frmProgress.InvokeRequired)
                  {
                      frmProgress.Invoke(new MethodInvoker(delegate
                      {
                          bShowBallon = false;
                          // TopMost is set, the form is shown, ShowWindow with 1 (SW_SHOWNORMAL)
                          // and SetForegroundWindow are called, then TopMost is cleared. This
                          // brings the form to the front once without leaving it always on top.
                          frmProgress.TopMost = true;
                          frmProgress.Show();
                          ShowWindow((int)frmProgress.Handle, 1);
                          SetForegroundWindow((int)frmProgress.Handle);
                          frmProgress.TopMost = false;
                      }));
                  }
                  else
                  {
                      // Clearing bShowBallon here marks that the progress form has taken the place
                      // of the balloon.
                      bShowBallon = false;
                      frmProgress.TopMost = true;
                      frmProgress.Show();
                      ShowWindow((int)frmProgress.Handle, 1);
                      SetForegroundWindow((int)frmProgress.Handle);
                      frmProgress.TopMost = false;
                  }
              }
          }
          catch (Exception ex)
          {
              objUtil.Write_Trace("Error in Preferences.ShowSchProgress: " + ex.Message);
          }
      }
      #region Balloon

      /// <summary>
      /// Gets called when ballon tip is clicked.
      /// If details is clicked, shows backup progress form.
      /// </summary>
      private void notifyIconTray_BalloonTipClicked(object sender, EventArgs e)
      {
          try
          {
              // IndexOf > 0 needs the details marker after the first character, so a balloon text
              // that begins with the marker does not open the form.
              if (notifyIconTray.BalloonTipText.IndexOf(LocalizationUtility.GetLocalizedMessage("MSG_CLICK_DETAILS")) > 0)
              {
                  ShowSchProgress();
              }

              // Any click, with or without the details marker, marks the balloon as no longer
              // visible.
              bBallonVisible = false;
          }
          catch (Exception ex)
          {
              objUtil.Write_Trace("Error in Preferences.notifyIconTray_BalloonTipClicked: " + ex.Message);
          }
      }
      #endregion
    }
}
