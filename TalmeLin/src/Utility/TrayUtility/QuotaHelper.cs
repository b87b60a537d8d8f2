/*
 * Reads three values from the user's server INI and turns them into display text for the tray view
 * model. LOCALPATH, FILEPATHNAME and objUtil come from TrayHelper, and objUtil is replaced on
 * every call.
 */
using System;
using IDComponent.AppResource;
using IDComponent.Utility;
using TalmeLin.ViewModels.TrayViewModels;

namespace TalmeLin.Utility.TrayUtility
{
    /// <summary>
    /// Fills the tray popup's quota lines from the quota last stored for the user (USPACEBYTES,
    /// TQUOTA and QUOTALIMIT of the user's server INI, written by Quota).
    /// </summary>
    public class QuotaHelper : TrayHelper
    {
        public void GetQuotaValue(string userName, DesktopNotifyViewModel notifyViewModel)
        {
            try
            {
                // Either path is concatenated directly below, so it must end with a path
                // separator.
                string localPath = string.IsNullOrEmpty(LOCALPATH) ? Util.GetLocalPath() : LOCALPATH;
                objUtil = new Util(localPath, FILEPATHNAME);
                string userDir = localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\" + userName.Trim() + "\\";
                string IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
                string ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
                string sUsed = string.Empty, sTotal = string.Empty, sLimit = string.Empty;
                objUtil.ReadUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "USPACEBYTES", ref sUsed);
                objUtil.ReadUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "TQUOTA", ref sTotal);
                objUtil.ReadUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "QUOTALIMIT", ref sLimit);
                // A value that does not parse as a long throws, leaving the view model partly
                // updated: QuotaUsed may change while TotalQuota and QuotaExceeded keep old
                // values.
                notifyViewModel.QuotaUsed = Util.FormatSize(long.Parse(Util.ConvertToType("int64", sUsed)));
                notifyViewModel.TotalQuota = Util.FormatSize(long.Parse(Util.ConvertToType("int64", sTotal)));
                // Only a trimmed value of exactly 1 marks the quota as exceeded.
                notifyViewModel.QuotaExceeded = sLimit.Trim() == "1";
            }
            catch (Exception ex)
            {
                // A failure before objUtil is assigned is traced through the previous call's Util
                // if one exists, and otherwise goes unrecorded.
                if (objUtil != null)
                    objUtil.Write_Trace("Error in QuotaHelper.GetQuotaValue: " + ex.Message);
            }
        }
    }
}
