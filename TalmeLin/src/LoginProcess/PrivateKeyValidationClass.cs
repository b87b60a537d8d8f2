/*
 * Decides from the user's stored profile whether a private key is available for login, and sets
 * one up with the server when asked. AssignPrivateKey reads KEYSTATUS and KEYTYPE. On success it
 * fills PrivateKey from GetPrivateKey or with DEFAULTACCOUNT; on failure it leaves
 * IsNewPrivateKeyRequired or IsprivateKeyConfigurationRequired set for the caller to read.
 * AuthenticatePrivateKey posts the chosen key type to the account's quota server, checks the reply
 * with ConfigInfoParsing and, for a private cloud whose login succeeds, saves the key through
 * PrivateKeySettings. GetPrivateKey reads back what PrivateKeySettings stores.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using Client.Utility;
using IDComponent.Connect;
using TalmeLin.Utility;
using IDComponent.Utility;

namespace TalmeLin.LoginProcess
{
    /// <summary>
    /// The PrivateKey value and both flags persist between calls on the same instance, so callers
    /// read them after AssignPrivateKey or AuthenticatePrivateKey returns.
    /// </summary>
    public class PrivateKeyValidationClass
    {
        #region Variables
        /// <summary>
        /// Holds the last accepted key: the decrypted stored key, the text DEFAULTACCOUNT for the
        /// default key type, or the key passed to AuthenticatePrivateKey. Locals and parameters of
        /// the same name hide this field, so methods update it through the PrivateKey property.
        /// </summary>
        private string privateKey = string.Empty;
        /// <summary>
        /// Set to true by AssignPrivateKey when a private key is expected but none can be loaded,
        /// when SUBACC_ENC_FLAG is y, or when an exception occurs. Neither this flag nor the next
        /// is reset on a successful return.
        /// </summary>
        private bool isprivateKeyConfigurationRequired = false;
        /// <summary>
        /// Set to true by AssignPrivateKey when KEYSTATUS is missing or is anything other than set,
        /// unless SUBACC_ENC_FLAG is y.
        /// </summary>
        private bool isNewPrivateKeyRequired = false;
        private LoginBase loginBaseObj = null;

        IDComponent.Utility.Util objUtil = null;

        #region IBCONSTANTS
        /// <summary>
        /// Profile and registry names are copied from ClientConstants by the constructor. IBCOMMON
        /// is the folder under the application or log path that holds one subfolder per user.
        /// </summary>
        protected string IBWINSERVERINI = string.Empty;
        protected string IBWINIDRIVEINI = string.Empty;
        protected string IBACKUPIDRIVE = string.Empty;
        protected string IBCOMMON = string.Empty;
        private string PVTKEY = string.Empty;
        private string IDREGPATH = string.Empty;
        #endregion
        #endregion

        #region Properties
        public string PrivateKey
        {
            get{return privateKey;}
            set{privateKey = value;}
        }

        public bool IsprivateKeyConfigurationRequired
        {
            get{return isprivateKeyConfigurationRequired;}
            set{isprivateKeyConfigurationRequired = value;}
        }

        public bool IsNewPrivateKeyRequired
        {
            get { return isNewPrivateKeyRequired; }
            set { isNewPrivateKeyRequired = value; }
        }
        #endregion

        #region Events

        /// <summary>
        /// IsPrivateKeyConfRequired defaults to false, so a handler may be invoked with a single
        /// argument.
        /// </summary>
        public delegate void LoginPrivateKeyHandler(bool IsNewPrivateKeyRequired,bool IsPrivateKeyConfRequired=false);
        public event LoginPrivateKeyHandler LoginPrivateKeyRequired;
        #endregion

        #region Constructor
        public PrivateKeyValidationClass(LoginBase LoginBaseObj)
        {
            IBWINSERVERINI = ClientConstants.IBWINSERVERINI;
            IBWINIDRIVEINI = ClientConstants.IBWINIDRIVEINI;
            IBACKUPIDRIVE = ClientConstants.IBACKUPIDRIVE;
            IBCOMMON = "IBCOMMON";
            PVTKEY = ClientConstants.PVTKEY;
            IDREGPATH = ClientConstants.IDREGPATH;
            loginBaseObj = LoginBaseObj;
            objUtil = loginBaseObj.objUtil;
        }
        #endregion

        #region PrivateKeyConfiguration

        public bool AssignPrivateKey(string userName, string password, bool loginState)
        {
            string strPrivateKey = string.Empty;
            
            string strKeyStatus = string.Empty;
            string privateKey = string.Empty;
            GlobalOperation GlobalOp = new GlobalOperation();
            try
            {
                // KEYSTATUS is compared after trimming and lowercasing, so ' SET ' counts as set.
                objUtil.ReadUserProfile(CurrentUserData.AppPath + IBCOMMON + "\\" + userName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "KEYSTATUS", ref strKeyStatus);
                if (!string.IsNullOrEmpty(strKeyStatus) && strKeyStatus.Trim().ToLower() == "set")
                {
                    objUtil.ReadUserProfile(CurrentUserData.AppPath + IBCOMMON + "\\" + userName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "KEYTYPE", ref strPrivateKey);
                    // A private key type loads the stored key through GetPrivateKey. An empty
                    // result, including one caused by a read or decrypt error, means the user must
                    // configure the key.
                    if (strPrivateKey.Trim().ToLower() == "private")
                    {
                        privateKey = GetPrivateKey(userName);                        
                        if (string.IsNullOrEmpty(privateKey))
                        {
                            isNewPrivateKeyRequired = false;
                            IsprivateKeyConfigurationRequired = true;                            
                            return false;                            
                        }

                        PrivateKey = privateKey;
                        return true;
                        
                    }

                    // The default key type needs no stored key; the text DEFAULTACCOUNT is used as
                    // the key value instead.
                    if (strPrivateKey.Trim().ToLower() == "default")
                    {
                        privateKey = "DEFAULTACCOUNT";
                        PrivateKey = privateKey;
                        return true;
                    }
                }
                else
                {
                    // Example: an empty KEYSTATUS fails this test and the else branch asks for a
                    // new key. Only 'not set', in any case, leads on to the sub-account flag.
                    if (strKeyStatus.Trim().ToLower() == "not set".ToLower())
                    {
                        string strEnableflag = string.Empty;
                        objUtil.ReadUserProfile(GlobalOp.sLogPath + IBCOMMON + "\\" + userName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "SUBACC_ENC_FLAG", ref strEnableflag);
                        // A y value in any case sets the configuration flag; any other value sets
                        // the new-key flag.
                        if (strEnableflag.ToLower() == "y")
                        {

                            IsNewPrivateKeyRequired = false;
                            IsprivateKeyConfigurationRequired = true;
                            return false;
                        }
                        else
                        {
                            isNewPrivateKeyRequired = true;
                            return false;
                        }

                    }
                    else
                    {
                        isNewPrivateKeyRequired = true;
                        return false;
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception during the reads is logged and handled as a request for key
                // configuration.
                objUtil.Write_Trace("Error in PrivateKeyValidationClass.AssignPrivateKey: " + Ex.Message.ToString());
                IsprivateKeyConfigurationRequired = true;
                return false;
            }

            // Reached when KEYSTATUS is set but KEYTYPE is neither private nor default;
            // PrivateKey is then left unchanged.
            return true;
        }

        /// <summary>
        /// Pulls quoted attribute values out of the reply text with Util.GetAttributeValue and
        /// reports whether the required ones are present. message and desc are always required.
        /// With bConfig false, configtype, webserver and appserver are also required, and
        /// configstatus only when message is SUCCESS. Only message is returned, the other values
        /// are discarded, and the caller in this file passes true.
        /// </summary>
        private bool ConfigInfoParsing(string sXMLResponse, out string sMessage, bool bConfig)
        {
            try
            {
                sMessage = string.Empty;
                string result = string.Empty;
                string description = string.Empty;
                string reason = string.Empty;
                string configtype = string.Empty;
                string webserver = string.Empty;
                string appserver = string.Empty;

                sMessage = Util.GetAttributeValue("message=\"", sXMLResponse);
                if (string.IsNullOrEmpty(sMessage))
                    return false;

                description = Util.GetAttributeValue("desc=\"", sXMLResponse);
                if (string.IsNullOrEmpty(description))
                    return false;

                if (sMessage == "SUCCESS" && !bConfig)
                {
                    string configstatus = Util.GetAttributeValue("configstatus=\"", sXMLResponse);
                    if (string.IsNullOrEmpty(configstatus))
                        return false;
                }

                if (!bConfig)
                {
                    configtype = Util.GetAttributeValue("configtype=\"", sXMLResponse);
                    if (string.IsNullOrEmpty(configtype))
                        return false;

                    webserver = Util.GetAttributeValue("webserver=\"", sXMLResponse);
                    if (string.IsNullOrEmpty(webserver))
                        return false;

                    appserver = Util.GetAttributeValue("appserver=\"", sXMLResponse);
                    if (string.IsNullOrEmpty(appserver))
                        return false;
                }
                return true;
            }
            catch (Exception Ex)
            {
                objUtil.Write_Trace("Error in PrivateKeyValidationClass.ConfigInfoParsing: " + Ex.Message.ToString());
                // On an exception the out value is emptied, so the caller does not see a partial
                // message.
                sMessage = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Without a confirmation key and without the default option, no server call is made: the
        /// given key is stored in PrivateKey and true is returned. Otherwise only whether
        /// confrimPrivateKey is non-empty matters here, and its text is not compared with
        /// privateKey.
        /// </summary>
        internal bool AuthenticatePrivateKey(string userName, string password, string privateKey, string confrimPrivateKey = null, bool IsDefaultPvyKeyChecked = false)
        {
            try
            {
                GlobalOperation GlobalOp = new GlobalOperation();
                bool configureAcc = false;
                string result = string.Empty;
                HttpConnect ic = new HttpConnect(GlobalOp.sLogPath, GlobalOp.sEXEPath);
                if (!string.IsNullOrEmpty(confrimPrivateKey) || IsDefaultPvyKeyChecked)
                {
                    // Example: user 'a b', password 'p' and key 'k' give
                    // uid=a+b&pwd=p&enctype=private&pvtkey=k, because UrlEncode turns spaces into
                    // plus signs.
                    string param = "uid=" + HttpUtility.UrlEncode(userName.Trim()) + "&pwd=" + HttpUtility.UrlEncode(password.Trim());

                    if (IsDefaultPvyKeyChecked)
                    {
                        param += "&enctype=default";
                    }
                    else
                    {
                        param += "&enctype=private&pvtkey=" + HttpUtility.UrlEncode(privateKey.Trim());
                    }
                    
                    string sServerip = string.Empty;
                    string sDatacenter = string.Empty;
                    string sPortNo = string.Empty;
                    string response = string.Empty;

                    // The target host comes from QUOTASERVER in the server profile, read with the
                    // user's credentials.
                    objUtil.ReadServerProfile(CurrentUserData.AppPath + IBCOMMON + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "QUOTASERVER", userName.Trim(), password.Trim(), ref sServerip);

                    objUtil.ReadUserProfile(CurrentUserData.AppPath + "\\" + IBCOMMON + "\\" + userName.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "DATACENTER", ref sDatacenter);
                    
                    // For a private cloud, the host is replaced by QUOTASERVERIP when the type is
                    // LOCALPRIVATECLOUD. For any private cloud a non-empty WEBPORT is appended, so
                    // host and 8080 become host:8080.
                    if (!string.IsNullOrEmpty(sDatacenter) && sDatacenter.ToUpper() == "PRIVATECLOUD")
                    {
                        // Read the local private cloud server ip address
                        string sDatacenterType = string.Empty;
                        objUtil.ReadUserProfile(CurrentUserData.AppPath + IBCOMMON + "\\" + userName.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "DATACENTERTYPE", ref sDatacenterType);
                        if(!string.IsNullOrEmpty(sDatacenterType) && sDatacenterType.ToUpper() == "LOCALPRIVATECLOUD")
                        {
                            objUtil.ReadServerProfile(CurrentUserData.AppPath + IBCOMMON + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "QUOTASERVERIP", userName.Trim(), password.Trim(), ref sServerip);                            
                        }

                        objUtil.ReadServerProfile(CurrentUserData.AppPath + IBCOMMON + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "WEBPORT", userName.Trim(), password.Trim(), ref sPortNo);
                        if (!string.IsNullOrEmpty(sPortNo))
                        {
                            sServerip = sServerip + ":" + sPortNo;
                        }
                    }

                    bool proxyStatus = GlobalOp.GetProxyStatus();
                    // The form is posted to /evs/configureAccount? on that host with the current
                    // proxy setting.
                    ic.ExecutePost(sServerip, "/evs/configureAccount?", param, proxyStatus, "POST", out response, "application/x-www-form-urlencoded");

                    string strMessage = string.Empty;
                    // When parsing fails because the call got no reply or message or desc is
                    // missing, the user is told the server could not be reached and false is
                    // returned, as for an error reply.
                    if (ConfigInfoParsing(response, out strMessage, true))
                    {
                        if (!string.IsNullOrEmpty(strMessage) && strMessage == "SUCCESS")
                        {
                            string sAccountCreationDatacenter = string.Empty;
                            objUtil.ReadUserProfile(CurrentUserData.AppPath + "\\" + IBCOMMON + "\\" + userName.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "DATACENTER", ref sAccountCreationDatacenter);
                            // Only a private-cloud account runs a full login with Cont_login, and
                            // the key is saved locally through PrivateKeySettings only if that
                            // login succeeds. A SUCCESS reply returns true either way, because
                            // configureAcc is then set to true regardless.
                            if (!string.IsNullOrEmpty(sDatacenter) && sDatacenter.ToUpper() == "PRIVATECLOUD")
                            {
                                Authentication objAuth = new Authentication(GlobalOp.sLogPath, GlobalOp.sEXEPath);
                                string sMessage = string.Empty;
                                SyncLoginOutData syncData = new SyncLoginOutData();
                                configureAcc = objAuth.Cont_login(userName.Trim(), password.Trim(), proxyStatus, ref sMessage, ref syncData, "AppLogin");
                            }
                            if (configureAcc)
                            {
                                PrivateKeySettings(privateKey, userName, IsDefaultPvyKeyChecked);
                            }
                            configureAcc = true;
                        }
                        else
                        {
                            // Any other message reports the server's desc text, lowercased,
                            // through LoginBase and returns false.
                            string errordesc = Util.GetAttributeValue("desc=\"", response);
                            errordesc = string.IsNullOrEmpty(errordesc) ? "Your account is already configured" : errordesc.ToLowerInvariant();
                            loginBaseObj.OnLoginErrorMessageReceived(errordesc);
                            return false;
                        }
                        
                    }
                    else
                    {
                        loginBaseObj.OnLoginErrorMessageReceived(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_TO_CONNECT"));
                        return false;
                    }
                }
                else
                {
                    configureAcc = true;
                }
                // PrivateKey takes the argument as given, while the server received the trimmed
                // form.
                PrivateKey = privateKey;
                return true;
            }
            catch (Exception Ex)
            {
                objUtil.Write_Trace("Error in PrivateKeyValidationClass.AuthenticatePrivateKey: " + Ex.Message.ToString());
                // Errors are logged and return false without any message to the user.
                return false;
            }

        }

        /// <summary>
        /// Set or reset the private key to the registry with encryption/decryption
        /// </summary>
        public void PrivateKeySettings(string privateKey, string UserName,bool IsDefaultPvyKeyChecked)
        {
            try
            {
                // Stores the key for the user. When KEYSTATUS already reads exactly SET, only the
                // key material is rewritten, and KEYSTATUS and KEYTYPE stay as they are even if
                // the default option is checked.
                GlobalOperation GlobalOp = new GlobalOperation();
                string keysetting = string.Empty;
                objUtil.ReadUserProfile(GlobalOp.sLogPath + IBCOMMON + "\\" + UserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "KEYSTATUS", ref keysetting);

                // The comparison is exact, so 'set' or ' SET' falls through to the branches below,
                // which write KEYSTATUS again.
                if (keysetting == "SET")
                {
                    // The key is encrypted with Util.EncryptPwd and written in three places: the
                    // PVTKEY file in the user's folder, and a value named after the user with an
                    // encw suffix under HKCU and under HKLM. GetPrivateKey reads them in that
                    // order.
                    objUtil.WriteFile(GlobalOp.sLogPath + IBCOMMON + "\\" + UserName.Trim(), PVTKEY, Util.EncryptPwd(privateKey.Trim()), Encoding.Unicode);
                    Util.WriteIntoRegistry("HKEY_CURRENT_USER", "SOFTWARE\\" + IDREGPATH, UserName.Trim() + "encw", Util.EncryptPwd(privateKey.Trim()), "String");
                    Util.WriteIntoRegistry("HKEY_LOCAL_MACHINE", "SOFTWARE\\" + IDREGPATH, UserName.Trim() + "encw", Util.EncryptPwd(privateKey.Trim()), "String");
                    string strTestValue = "";
                    objUtil.Read_File(GlobalOp.sLogPath + IBCOMMON + "\\" + UserName.Trim() + "\\", UserName.Trim() + ".txt", ref strTestValue);
                    strTestValue = Util.DecryptPwd(strTestValue);                 
                    return;
                }

                // The default key type stores no key material, only the two profile values. Their
                // uppercase text passes AssignPrivateKey's lowercased comparisons.
                if (IsDefaultPvyKeyChecked)
                {
                    objUtil.WriteUserServerProfile("KEYSTATUS", "SET", UserName.Trim());
                    objUtil.WriteUserServerProfile("KEYTYPE", "DEFAULT", UserName.Trim());
                }
                else
                {
                    // The key is written before KEYSTATUS and KEYTYPE, so an exception partway
                    // through leaves the status values unwritten.
                    objUtil.WriteFile(GlobalOp.sLogPath + IBCOMMON + "\\" + UserName.Trim(), PVTKEY, Util.EncryptPwd(privateKey.Trim()), Encoding.Unicode);
                    Util.WriteIntoRegistry("HKEY_CURRENT_USER", "SOFTWARE\\" + IDREGPATH, UserName.Trim() + "encw", Util.EncryptPwd(privateKey.Trim()), "String");
                    Util.WriteIntoRegistry("HKEY_LOCAL_MACHINE", "SOFTWARE\\" + IDREGPATH, UserName.Trim() + "encw", Util.EncryptPwd(privateKey.Trim()), "String");

                    objUtil.WriteUserServerProfile("KEYSTATUS", "SET", UserName.Trim());
                    objUtil.WriteUserServerProfile("KEYTYPE", "PRIVATE", UserName.Trim());
                }
            }
            catch (Exception Ex)
            {
                // Errors are only logged: writes completed before the exception stay in place and
                // the caller is not told.
                objUtil.Write_Trace("Error in PrivateKeyValidationClass.PrivateKeySettings: " + Ex.Message.ToString());
            }
        }
        
        /// <summary>
        /// Get the private key from the key file or the registry
        /// </summary>
        public string GetPrivateKey(string userName)
        {
            // Returns the decrypted key, or an empty string when no key file or registry value
            // exists or any step throws. AssignPrivateKey reads an empty result as needing key
            // configuration.
            string privateKey = string.Empty;
            GlobalOperation GlobalOp = new GlobalOperation();
            try
            {
                // The key file takes precedence; the registry is read only when the file is
                // absent.
                if (File.Exists(GlobalOp.sLogPath + IBCOMMON + "\\" + userName + "\\" + PVTKEY))
                {
                    objUtil.Read_File(CurrentUserData.AppPath + IBCOMMON + "\\" + userName + "\\", PVTKEY, ref privateKey);
                    privateKey = Util.DecryptPwd(privateKey);
                }
                else
                {
                    object objCurrVer = null;
                    // HKCU is checked first, and HKLM only when HKCU has no value.
                    objCurrVer = Util.ReadFromRegistry("HKEY_CURRENT_USER", "Software\\" + IDREGPATH, userName.Trim() + "encw");
                    if (objCurrVer == null)
                    {
                        objCurrVer = Util.ReadFromRegistry("HKEY_LOCAL_MACHINE", "SOFTWARE\\" + IDREGPATH, userName.Trim() + "encw");
                    }

                    if (objCurrVer != null)
                    {
                        privateKey = objCurrVer.ToString();
                        privateKey = Util.DecryptPwd(privateKey);
                        objCurrVer = null;
                    }
                }
            }
            catch (Exception Ex)
            {
                objUtil.Write_Trace("Error in PrivateKeyValidationClass.GetPrivateKey: " + Ex.Message.ToString());
            }
            return privateKey;
        }
        #endregion
    }
}
