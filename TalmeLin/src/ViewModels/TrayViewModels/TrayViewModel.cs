using System;
using System.Diagnostics;
using System.Web;
using IDComponent.AppResource;
using IDComponent.Connect;
using IDComponent.Utility;
using TalmeLin.BaseViewModels;
using TalmeLin.Utility;
using TalmeLin.Utility.TrayUtility;

namespace TalmeLin.ViewModels.TrayViewModels
{
    /// <summary>
    /// State of the tray menu: which scheduler and remote-management entries are shown or
    /// enabled, and the helpers the tray's popups share.
    /// </summary>
    public class TrayViewModel : BaseViewModel
    {
        public QuotaHelper QutaHelper;
        public SchedulerTrayHelper scheduler;

        public TrayViewModel()
        {
            QutaHelper = new QuotaHelper();
            scheduler = new SchedulerTrayHelper(this);
        }

        #region Menu flags
        public bool ScheduledStatus { get; set; }
        public bool SchPauseEnable { get; set; }
        public bool ShowProgressEnable { get; set; }
        public bool ScheduledPause { get; set; }
        public bool DisableAllSchIsEnable { get; set; }
        public bool ManageAllSchJobs { get; set; }
        public bool RemoteManageEnabled { get; set; }
        public bool StatusEnabled { get; set; }
        public bool DisableWebAccess { get; set; }
        public bool EnableWebAccess { get; set; }
        public bool RemoteManageVisibility { get; set; }
        public bool SchedulerEnabled { get; set; }
        #endregion

        /// <summary>
        /// Opens the account web page of the given kind ("upgrade", "home", ...) signed in as the
        /// user: the web server (resource TomcatServerName) answers "SUCCESS:&lt;token&gt;", which is
        /// appended to the resource SuccessLink; without an answer the resource HomeLink opens.
        /// </summary>
        public void CallBriveDorWebLinks(string sType, string strUserName)
        {
            try
            {
                string strPassword = string.Empty, sOutput = string.Empty;
                ObjUtil.Read_File(AppPath + IBCOMMON + "\\" + strUserName.Trim() + "\\", strUserName.Trim() + ".txt", ref strPassword);
                strPassword = Util.DecryptPwd(strPassword);
                string sParams = "uid=" + HttpUtility.UrlEncode(strUserName.Trim()) + "&pwd=" + HttpUtility.UrlEncode(strPassword) + "&op_type=" + sType;
                HttpConnect objHttp = new HttpConnect(AppPath, CurrentUserData.ExePath);
                if (objHttp.ExecutePost(ResourceDictionary.Resources.GetResource("TomcatServerName"), ResourceDictionary.Resources.GetResource("WebLinkPath"), sParams, GlobalOp.GetProxyStatus(), "POST", out sOutput, "application/x-www-form-urlencoded")
                    && sOutput.Contains("SUCCESS:"))
                {
                    Process.Start(ResourceDictionary.Resources.GetResource("SuccessLink") + sOutput.Trim('\r', '\n').Replace("SUCCESS:", ""));
                }
                else if (ResourceDictionary.Resources.GetResource("HomeLink").Length > 0)
                {
                    Process.Start(ResourceDictionary.Resources.GetResource("HomeLink"));
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message, nameof(CallBriveDorWebLinks));
            }
        }
    }
}
