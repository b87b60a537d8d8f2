/*
 * Signs a user in through a browser-based Google step, then follows the same server and private
 * key steps as the password login. LoginWithGoogleAccount asks the backup service for a token URL
 * and opens it in the default browser. It then polls that URL until the response carries a user
 * name and an encrypted password, which it decrypts. Login stores those credentials in the view
 * model and in the UserName and Password fields and validates them with the server. It then either
 * raises the private key event, or marks the profile as a Google account, saves the details and
 * raises success.
 */
using IDComponent.Connect;
using IDComponent.Utility;
using TalmeLin.Utility;
using TalmeLin.ViewModelServices;
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace TalmeLin.LoginProcess
{
    public class GoogleSignin : LoginBase
    {
        /// <summary>
        /// Created on first read of PrivateKeyValidationObj. SetUserDetails reads this field
        /// directly, so it relies on Login or AuthenticatePrivateKey having used the property
        /// first.
        /// </summary>
        private PrivateKeyValidationClass privateKeyValidationObj;
        public PrivateKeyValidationClass PrivateKeyValidationObj
        {
            get
            {
                if (privateKeyValidationObj == null)
                {
                    privateKeyValidationObj = new PrivateKeyValidationClass(this);
                }
                return privateKeyValidationObj;
            }
        }
        /// <summary>
        /// Left empty, so this flow does no error-code parsing; errors are raised directly through
        /// CheckForError and IsProxyValid.
        /// </summary>
        public override void DoVaildation()
        {
        }


        private string strServer = string.Empty;
        /// <summary>
        /// Holds the latest polling response, overwritten on each attempt.
        /// </summary>
        private string outResponse = string.Empty;
        /// <summary>
        /// Both bodies are rebuilt on each sign-in. postBody is sent to get the token and again on
        /// every poll; sPostDelToken is sent once afterwards.
        /// </summary>
        private string postBody = "";
        private string sPostDelToken = string.Empty;
        public string g_strWindowType = string.Empty;

        /// <summary>
        /// Filled by Login from the Google response and used when AuthenticatePrivateKey is called
        /// without a user name.
        /// </summary>
        private string UserName = string.Empty;
        private string Password = string.Empty;
        private string PVT_KEY = "";

        /// <summary>
        /// Does not keep the credentials passed in; UserName and Password stay empty until Login
        /// runs.
        /// </summary>
        public GoogleSignin(string userName, string PassWord, bool isSSO) : base(userName, PassWord, isSSO, true)
        {
            PVT_KEY = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("PvtKeyFile");
        }

        /// <summary>
        /// Write the password to the file.
        /// </summary>
        /// <param name="bWrittoINIFile"></param>
        public override void SetUserDetails(bool bWrittoINIFile)
        {
            try
            {
                Client.Utility.GlobalOperation objGOp = new Client.Utility.GlobalOperation();

                // An empty key skips both writes. An exception, including one from a null
                // validator field, is traced and skips the base call.
                if (privateKeyValidationObj.PrivateKey != "")
                {
                    //Writing Private Key with a File
                    objUtil.WriteFile(objGOp.sLogPath + IBCOMMON + "\\" + UserName.Trim() + "\\", PVT_KEY, Util.EncryptPwd(PrivateKeyValidationObj.PrivateKey), System.Text.Encoding.Unicode);

                    //Writing Private Key with a Registry
                    Util.WriteIntoRegistry("HKEY_CURRENT_USER", "SOFTWARE\\" + IDREGPATH, UserName.Trim() + "encw", Util.EncryptPwd(PrivateKeyValidationObj.PrivateKey), "String");
                }
                base.SetUserDetails(bWrittoINIFile);

            }
            catch (Exception exception)
            {
                objUtil.Write_Trace("Error in CommonLogin.SetUserDetails: " + exception.Message.ToString());
            }

        }

        public override void AuthenticatePrivateKey(string userName, string passWord, string privateKey, string confirmPrivateKey, bool isDefaultPvtKeyChecked)
        {
            try
            {
                // A call without a user name reuses both the user name and the password from the
                // last Login.
                if (string.IsNullOrEmpty(userName))
                {
                    userName = UserName;
                    passWord = Password;
                }
                bool isAuthenticated = PrivateKeyValidationObj.AuthenticatePrivateKey(userName, passWord, privateKey, confirmPrivateKey, isDefaultPvtKeyChecked);
                if (isAuthenticated)
                {
                    SetUserDetails(true);
                    RaiseLoginSuccessEvent(userName, passWord, isAuthenticated,false);
                }
            }
            catch (Exception exe)
            {
                objUtil.Write_Trace("Error in CommonLogin.AuthenticatePrivateKey: " + exe.Message.ToString());
            }

        }

        public override void Login(bool isAutologin = false)
        {
            try
            {
                // The Google step's own status is not checked. DoServerValidation runs even when
                // the browser step failed and left both values empty, and its result replaces
                // isSuccess.
                bool isSuccess = false;
                LoginWithGoogleAccount(out UserName, out Password, ref isSuccess);
                // The view model gets the credentials before server validation, whatever its
                // outcome.
                ViewModelService.Instance.SecretPass = Password;
                ViewModelService.Instance.SecretUsername = UserName;

                isSuccess = DoServerValidation(UserName, Password);
                if (!isSuccess)
                {
                    // The failure path passes empty credentials to ValdateUserDetails.
                    ValdateUserDetails("", "", isSuccess);
                }
                else
                {
                    // Base-class credentials are updated only after the server accepts them.
                    UpdatePassword(Password);
                    UpdateUserName(UserName);
                    if (!PrivateKeyValidationObj.AssignPrivateKey(UserName, Password, isSuccess))
                    {
                        RaisePrivateKeyEvent(privateKeyValidationObj.IsNewPrivateKeyRequired, privateKeyValidationObj.IsprivateKeyConfigurationRequired);
                    }
                    else
                    {
                        // The Google-account flag is written only when the private key is already
                        // in place. The key-entry path through AuthenticatePrivateKey does not
                        // write it.
                        objUtil.WriteUserProfile(CurrentUserData.AppPath + IBCOMMON + "\\" + UserName + "\\", IBWINSERVERINI, ELMERAIDRIVE, "ISGOOGLEACCOUNT", "1");
                        SetUserDetails(true);
                        RaiseLoginSuccessEvent(UserName, Password, isSuccess, true);
                    }
                }
            }
            catch (Exception exe)
            {
                objUtil.Write_Trace("Error in GoogleSignin.Login: " + exe.Message.ToString());
            }
        }
        private void LoginWithGoogleAccount(out string username, out string password, ref Boolean status)
        {
            // Cleared first, so every early return leaves empty credentials.
            username = ""; password = "";
            try
            {


                string postResponse = string.Empty;
                string strOut = string.Empty;
                bool bProxy = false;
                string tempUserName = "";
                string tempPassword = "";
                byte[] password_key_iv = null;
                byte[] del_token_key_iv = null;
                Client.Utility.GlobalOperation objGlobalOperation = new Client.Utility.GlobalOperation();
                // The proxy setting is used for the proxy check and the token request; the polling
                // and delete requests pass false.
                bProxy = objGlobalOperation.GetProxyStatus();

                HttpConnect objHttps = new HttpConnect(CurrentUserData.AppPath, CurrentUserData.ExePath);
                strServer = "www.backupservice.example";
                postResponse = "/account/login/social/client_token";

                byte[] utf8Message = Encoding.UTF8.GetBytes(objUtil.GetUUID(true) + Util.GetCurrentProfilename());
                // Both bodies carry the same machine id, made from the UUID and profile name, and
                // the same text as auth, each encrypted with its own IV. The delete body only adds
                // "delete":"yes". password_key_iv keeps the IV from the first call, and that IV is
                // the one later used to decrypt the returned password.
                postBody = "{ \"machineId\":\"" + objUtil.GetUUID(true) + Util.GetCurrentProfilename() + "\",\"auth\":\"" + Util.AESEncrypt(utf8Message, Encoding.UTF8.GetBytes("PLACEHOLDER_KEY!"), out password_key_iv) + "\"}";
                sPostDelToken = "{ \"machineId\":\"" + objUtil.GetUUID(true) + Util.GetCurrentProfilename() + "\",\"auth\":\"" + Util.AESEncrypt(utf8Message, Encoding.UTF8.GetBytes("PLACEHOLDER_KEY!"), out del_token_key_iv) + "\",\"delete\":\"yes\"}";

                status = false;
                objUtil.Write_Trace("[LoginWithGoogleAccount] : Running Google Login Script with MachineDetails");

                // A failed proxy check or token request ends the sign-in, and a non-empty response
                // is scanned for a message to show. Because of ||, the token request is not sent
                // when the proxy check fails.
                if (!IsProxyValid(bProxy, objHttps) || !objHttps.ExecutePost(strServer, postResponse, postBody, bProxy, "POST", out strOut, "application/json"))
                {
                    if (strOut != "")
                    {
                        CheckForError(strOut);
                    }
                    status = false;
                    objUtil.Write_Trace("[LoginWithGoogleAccount] : Google Login Script Failed error : " + strOut);
                    return;
                }

                strOut = strOut.Trim('\n', '\r');
                // Reads the token URL from result.token in the JSON response. An empty value ends
                // in failure below.
                strServer = Util.GetJsonAttribValue("result", "token", strOut);
                if (!string.IsNullOrEmpty(strServer))
                {
                    string tempUrl = strServer;
                    Uri tokenUri;
                    // Only an absolute https URL is opened; anything else fails the sign-in before
                    // a process starts.
                    if (!Uri.TryCreate(tempUrl, UriKind.Absolute, out tokenUri) || tokenUri.Scheme != Uri.UriSchemeHttps)
                    {
                        status = false;
                        objUtil.Write_Trace("[LoginWithGoogleAccount] : Google Login Script Failed, token is not an https URL.");
                        return;
                    }
                    // With UseShellExecute, the shell opens the URL in the default browser.
                    Process P = new Process();
                    ProcessStartInfo PI = new ProcessStartInfo();
                    PI.FileName = tempUrl;
                    PI.UseShellExecute = true;
                    P.StartInfo = PI;
                    P.Start();

                    int iCount = 0;
                    // Polling passes host and path as the server with an empty path argument, so
                    // the prefix is removed.
                    strServer = strServer.Replace("https://", "");
                    objUtil.Write_Trace("Started Waiting for Google Login!");
                    // Twelve attempts, each after a 10 second sleep, give the user about 12 × 10 s
                    // = 120 s to finish in the browser. The return value of ExecutePost is
                    // ignored; only the parsed response decides.
                    for (; iCount < 12; iCount++)
                    {
                        System.Threading.Thread.Sleep(10000);
                        objHttps.ExecutePost(strServer, "", postBody, false, "POST", out outResponse, "application/json");
                        if (IsGoogleLoginSuccess(outResponse, out tempUserName, out tempPassword))
                        {

                            objUtil.Write_Trace("Quitting Google Login Loop");
                            status = true;
                            break;
                        }
                    }
                    string delToken_out = string.Empty;
                    // The delete request is sent whether or not polling succeeded. It has its own
                    // try, so a failure there is only traced and does not change status.
                    try
                    {
                        objHttps.ExecutePost(strServer, "", sPostDelToken, false, "POST", out delToken_out, "application/json");
                        objUtil.Write_Trace("Google Login token Delete: " + delToken_out);
                    }
                    catch (Exception ex)
                    {
                        objUtil.Write_Trace("Error in Delete token.");
                        objUtil.Write_Trace("Error in GoogleSignin.LoginWithGoogleAccount: " + ex.Message.ToString());
                    }

                    if (status)
                    {
                        username = tempUserName;
                        password = tempPassword;
                        // The returned password is Base64 text, decrypted with the same key and
                        // the IV from postBody. A decoding or decryption exception is caught below
                        // and sets status to false.
                        password = Util.AESDecrypt(Convert.FromBase64String(password), Encoding.UTF8.GetBytes("PLACEHOLDER_KEY!"), password_key_iv);
                    }
                    else
                    {
                        objUtil.Write_Trace("[LoginWithGoogleAccount] : Google Login Script With Polling failed.");
                    }
                    // Set after any finished polling run, whether it succeeded or not.
                    g_strWindowType = "Login".ToLowerInvariant();
                }
                else
                {
                    status = false;
                    objUtil.Write_Trace("[LoginWithGoogleAccount] : Google Login Script Failed No Reason Empty output.");
                }
            }
            catch (Exception exception)
            {
                objUtil.Write_Trace("Error in GoogleSignin.LoginWithGoogleAccount: " + exception.Message.ToString());
                status = false;
            }

        }

        /// <summary>
        /// Success needs the error attribute to be exactly "false" and both result.username and
        /// result.password to be non-blank. For example, error "false" with an empty password
        /// returns false and polling goes on. The out values are filled even when the method
        /// returns false.
        /// </summary>
        private bool IsGoogleLoginSuccess(string content, out string tempUserName, out string tempPassword)
        {
            tempUserName = "";
            tempPassword = "";
            try
            {
                string error = Util.GetJsonAttribValue("error", content);
                tempUserName = Util.GetJsonAttribValue("result", "username", content);
                tempPassword = Util.GetJsonAttribValue("result", "password", content);

                return (error == "false" && !String.IsNullOrWhiteSpace(tempUserName) && !String.IsNullOrWhiteSpace(tempPassword));
            }
            catch (Exception exception)
            {
                objUtil.Write_Trace("Error in GoogleSignin.IsGoogleLoginSuccess: " + exception.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// Skips the check when AvoidProxy is "1". Otherwise a GET to ProxyCheckUrl must succeed;
        /// on failure its output is raised as the login error. Any exception counts as invalid.
        /// </summary>
        private bool IsProxyValid(bool bProxy, HttpConnect objHttps)
        {
            try
            {
                string tempStrOut;
                if (!(objHttps.AvoidProxy.Equals("1")))
                {
                    if (!objHttps.HttpPost(objHttps.ProxyCheckUrl, "", "", bProxy, "https://", "GET", out tempStrOut, "application/x-www-form-urlencoded", true))
                    {
                        OnLoginErrorMessageReceived(tempStrOut);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception exe)
            {
                objUtil.Write_Trace("Error in GoogleSignin.IsProxyValid: " + exe.Message.ToString());
                return false;
            }

        }

        /// <summary>
        /// Raises the response's message attribute as a login error. An empty message raises
        /// nothing.
        /// </summary>
        private void CheckForError(string strOut)
        {
            try
            {
                string responseMsg = Util.GetJsonAttribValue("message", strOut);
                if (responseMsg != "")
                {
                    OnLoginErrorMessageReceived(responseMsg);
                }
            }
            catch (Exception exception)
            {
                objUtil.Write_Trace("Error in GoogleSignin.CheckForError: " + exception.Message.ToString());
            }
        }
    }
}
