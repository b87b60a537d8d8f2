using System;
using System.Net;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace IDComponent.Connect
{
    /// <summary>Sync-account details that a login reply may carry.</summary>
    public class SyncLoginOutData
    {
        public string strMappedSyncUser = string.Empty;
    }

    /// <summary>
    /// Signs an account in at the account server (resource ServerName, path /evs/validateAccount?).
    /// The reply is one element: message="SUCCESS" with the account's settings as attributes, or
    /// message="ERROR" with desc holding the reason (a message key, or "KEY::arg"). The settings are
    /// stored in the user's server INI; every refused attempt adds one to LTRY_&lt;user&gt; in the
    /// global INI, which the login screen uses to lock sign-in after ten tries.
    /// </summary>
    public class Authentication
    {
        private string localPath = string.Empty;
        private string exePath = string.Empty;
        private Util objUtil;

        /// <summary>Reply attribute and the server INI key it is stored under.</summary>
        private static readonly string[,] accountKeys =
        {
            { "quotaserver", "QUOTASERVER" }, { "webport", "WEBPORT" }, { "accstatus", "ACCSTATUS" },
            { "accblocked", "ACCBLOCKED" }, { "datacenter", "DATACENTER" }, { "datacentertype", "DATACENTERTYPE" },
            { "plan", "PLAN" }, { "tquota", "TQUOTA" }, { "keystatus", "KEYSTATUS" }, { "keytype", "KEYTYPE" },
            { "subacc", "SUBACC" }, { "subacc_enc_flag", "SUBACC_ENC_FLAG" }, { "dedup", "IsDedupServer" }
        };

        public Authentication(string localPath, string exePath)
        {
            this.localPath = localPath;
            this.exePath = exePath;
            objUtil = new Util(localPath, exePath);
        }

        public bool Cont_login(string userName, string password, bool bProxy, ref string sMessage, ref SyncLoginOutData syncData, string source)
        {
            string IBCOMMON = ResourceDictionary.Resources.GetResource("IBCOMMON");
            string IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            string IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            string ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            try
            {
                string sResponse = string.Empty;
                string sBody = "uid=" + WebUtility.UrlEncode(userName.Trim()) + "&pwd=" + WebUtility.UrlEncode(password.Trim()) + "&source=" + WebUtility.UrlEncode(source);
                HttpConnect objConnect = new HttpConnect(localPath, exePath);
                if (!objConnect.ExecutePost(ResourceDictionary.Resources.GetResource("ServerName"), "/evs/validateAccount?", sBody, bProxy, "POST", out sResponse, "application/x-www-form-urlencoded") || string.IsNullOrEmpty(sResponse))
                {
                    sMessage = "MSG_UNABLE_TO_CONNECT";
                    return false;
                }

                if (Util.GetAttributeValue("message=\"", sResponse) != "SUCCESS")
                {
                    sMessage = Util.GetAttributeValue("desc=\"", sResponse);
                    string sTries = string.Empty;
                    objUtil.ReadUserProfile(localPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "LTRY_" + userName, ref sTries);
                    int nTries = int.Parse(Util.ConvertToType("int32", sTries));
                    objUtil.WriteUserProfile(localPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "LTRY_" + userName, (nTries + 1).ToString());
                    return false;
                }

                string userDir = localPath + IBCOMMON + "\\" + userName.Trim() + "\\";
                for (int i = 0; i < accountKeys.GetLength(0); i++)
                {
                    string sValue = Util.GetAttributeValue(accountKeys[i, 0] + "=\"", sResponse);
                    if (accountKeys[i, 1] == "IsDedupServer")
                        sValue = (sValue.ToLowerInvariant() == "on") ? "1" : "0";
                    objUtil.WriteUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, accountKeys[i, 1], sValue);
                }
                syncData.strMappedSyncUser = Util.GetAttributeValue("syncuser=\"", sResponse);
                UtilDedup.Instance.IsDedupServer = Util.GetAttributeValue("dedup=\"", sResponse).ToLowerInvariant() == "on";
                sMessage = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Authentication.Cont_login: " + ex.Message);
                sMessage = "MSG_UNABLE_TO_CONNECT";
                return false;
            }
        }
    }
}
