/*
 * Runs the standard user name and password login. Login calls NormalLoginAuthentication, which
 * records a non-SSO flag, may run the multi-user account check, and then asks the server to
 * validate the credentials. On failure, DoVaildation turns the server's error code into a
 * localized message and raises it. On success, PrivateKeyValidationObj decides whether a private
 * key must still be entered or configured, or whether login can finish. Finishing means
 * SetUserDetails stores the encrypted private key in a file and in the registry, the base class
 * saves the rest, and the success event is raised.
 */
using IDComponent.Utility;
using TalmeLin.Utility;
using System;
using System.IO;
using System.Windows.Forms;

namespace TalmeLin.LoginProcess
{
    public class CommonLogin : LoginBase
    {
        private bool skipMultiAccountCheck = false;
        /// <summary>
        /// Backing field for MultiUserObj, which creates it on first read; code should go through
        /// the property.
        /// </summary>
        private MultiUserValidation multiUserObj;
        /// <summary>
        /// Creates the validator on first access, passing this login object, and returns the same
        /// instance after that.
        /// </summary>
        public MultiUserValidation MultiUserObj
        {
            get
            {
                if (multiUserObj == null)
                {
                    multiUserObj = new MultiUserValidation(this);
                }
                return multiUserObj;
            }
        }
        private PrivateKeyValidationClass privateKeyValidationObj;
        /// <summary>
        /// Uses the same lazy pattern. SetUserDetails reads the backing field directly, so this
        /// property must be read first; Login and AuthenticatePrivateKey both do that.
        /// </summary>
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

        private string userName = string.Empty;
        private string password = string.Empty;
        /// <summary>
        /// File name for the stored private key, read from the resource dictionary in the
        /// constructor and used by SetUserDetails.
        /// </summary>
        private string PVT_KEY = "";

        /// <summary>
        /// Keeps its own copies of the credentials for the profile paths and private key calls
        /// below, as well as passing them to the base class.
        /// </summary>
        public CommonLogin(string userName, string passWord) : base(userName, passWord, false, false)
        {
            PVT_KEY = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("PvtKeyFile");
            this.userName = userName;
            this.password = passWord;
        }

        public override void DoVaildation()
        {
            try
            {
                // INVALID_CERT is replaced by the unable-to-connect message before the general
                // parsing, so that localized text then goes through the same split and lookup.
                if (!String.IsNullOrEmpty(ErrorMesgFromServer) && ErrorMesgFromServer.Equals("INVALID_CERT"))
                {
                    ErrorMesgFromServer = LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_TO_CONNECT");
                }

                if (!String.IsNullOrEmpty(ErrorMesgFromServer))
                {
                    // Server errors have the form CODE::arg1::arg2. For example, "MSG_X::a::b"
                    // splits into MSG_X, a and b; the arguments are joined as "a,b" and passed as
                    // {0} to the localized MSG_X text. Because of RemoveEmptyEntries, "MSG_X::"
                    // yields only MSG_X and takes the no-argument branch.
                    string[] err = ErrorMesgFromServer.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                    string errorArg = string.Empty;
                    if (err.Length > 1)
                    {
                        for (int indx = 1; indx < err.Length; indx++)
                        {
                            errorArg = errorArg + err[indx] + ",";
                        }
                        errorArg = errorArg.TrimEnd(',');
                        ErrorMesgFromServer = string.Format(LocalizationUtility.GetLocalizedMessage(err[0]), errorArg);
                    }
                    else if (ErrorMesgFromServer.Equals("sendfailure"))
                    {
                        // A bare sendfailure is not localized. The user's _chk file under IBCOMMON
                        // is deleted, and the raw text is still raised below.
                        Util.Delete(false, (GlobalOp.sAppPath + IBCOMMON + "\\" + userName + "\\" + userName + "_chk"));
                    }
                    else
                    {
                        ErrorMesgFromServer = LocalizationUtility.GetLocalizedMessage(err[0]);
                        // A password-reset error gets the extra note only when scheduled data
                        // exists for this user.
                        if (err[0] == "MSG_EVS_LOGIN_ERR_USER_PWD_RESET" && objUtil.IsSchDataAvailable(userName))
                        {
                            ErrorMesgFromServer += Environment.NewLine + Environment.NewLine + LocalizationUtility.GetLocalizedMessage("MSG_EVS_LOGIN_ERR_USER_PWD_RESET_NOTE");
                        }
                    }

                    // Every non-empty error reaches the error event. Exceptions in this method are
                    // only traced.
                    OnLoginErrorMessageReceived(ErrorMesgFromServer);
                }

            }
            catch (Exception exe)
            {
                objUtil.Write_Trace("Error in CommonLogin.DoValidation: " + exe.Message.ToString());
            }

        }
        public override void OnLoginErrorMessageReceived(string error)
        {
            base.OnLoginErrorMessageReceived(error);
        }

        /// <summary>
        /// Only a successful server check moves on to the private key step; a failed check has
        /// already raised its error inside NormalLoginAuthentication. When AssignPrivateKey returns
        /// false, the validator's two flags are raised, and AuthenticatePrivateKey later completes
        /// the login.
        /// </summary>
        public override void Login(bool isAutologin = false)
        {
            try
            {
                bool result = NormalLoginAuthentication(isAutologin);

                if (result)
                {
                    if (!PrivateKeyValidationObj.AssignPrivateKey(userName, password, result))
                    {
                        RaisePrivateKeyEvent(privateKeyValidationObj.IsNewPrivateKeyRequired, privateKeyValidationObj.IsprivateKeyConfigurationRequired);
                    }
                    else
                    {
                        SetUserDetails(true);
                        // The last argument is true here and false in AuthenticatePrivateKey,
                        // which separates a direct success from one reached after the key step.
                        RaiseLoginSuccessEvent(userName, password, result, true);
                    }

                }


            }
            catch (Exception exe)
            {
                objUtil.Write_Trace("Error in CommonLogin.Login: " + exe.Message.ToString());
            }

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

                // An empty key skips both writes, but the base class still saves the other
                // details. An exception, including one from a null validator field, is traced and
                // skips the base call.
                if (privateKeyValidationObj.PrivateKey != "")
                {
                    //Writing Private Key with a File
                    objUtil.WriteFile(objGOp.sLogPath + IBCOMMON + "\\" + userName.Trim() + "\\", PVT_KEY, Util.EncryptPwd(PrivateKeyValidationObj.PrivateKey), System.Text.Encoding.Unicode);

                    //Writing Private Key with a Registry
                    Util.WriteIntoRegistry("HKEY_CURRENT_USER", "SOFTWARE\\" + IDREGPATH, userName.Trim() + "encw", Util.EncryptPwd(PrivateKeyValidationObj.PrivateKey), "String");
                }
                base.SetUserDetails(bWrittoINIFile);

            }
            catch (Exception exception)
            {
                objUtil.Write_Trace("Error in CommonLogin.SetUserDetails: " + exception.Message.ToString());
            }

        }

        /// <summary>
        /// Returns the server's verdict. The multi-user result matters only for the early exit.
        /// </summary>
        private bool NormalLoginAuthentication(bool isAutologin = false)
        {
            bool status = false;
            try
            {
                string isssoaccount = "0";
                // Marks the account as non-SSO in the per-user server INI before any check runs.
                objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\" + userName + "\\", IBWINSERVERINI, ELMERAIDRIVE, "ISSSOACCOUNT", isssoaccount);
                // Auto-login, or a multi-account state already flagged, skips the check. If the
                // check leaves OnCheckMultiAcc true and returns false, the method returns false
                // without contacting the server.
                if (!isAutologin && !OnCheckMultiAcc())
                {
                    status = MultiUserObj.CheckIfMultiuserAccont(userName, objHttps, GlobalOp);
                    if (OnCheckMultiAcc() && !status)
                    {
                        return status;
                    }
                }


                // Overwrites the multi-user status, so only this call decides the result.
                status = DoServerValidation(userName, password);
                if (!status)
                {
                    DoVaildation();
                    // ValdateUserDetails runs only when the failure produced no server message.
                    if (string.IsNullOrEmpty(ErrorMesgFromServer))
                    {
                        ValdateUserDetails(userName, password,status);
                    }
                }
                else if (ErrorMesgFromServer == "")
                {
                    //Reset the Login Try Count
                    objUtil.WriteUserProfile(GlobalOp.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "LTRY_" + userName, "0");
                    // On success with no server message, the user's login try count is reset to 0
                    // and its time stamp is cleared in the shared IBCOMMON INI under the log path.
                    objUtil.WriteUserProfile(GlobalOp.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "LTRYTIME_" + userName, "");
                }
                return status;
            }
            catch (Exception objException)
            {
                objUtil.Write_Trace("Error in CommonLogin.NormalLoginAuthentication: " + objException.Message.ToString());
                return status;
            }

        }

        public override void AuthenticatePrivateKey(string userName, string passWord, string privateKey, string confirmPrivateKey, bool isDefaultPvtKeyChecked)
        {
            try
            {
                // Both this call and the success event use the password given to the constructor;
                // the passWord argument is not read.
                bool isAuthenticated = PrivateKeyValidationObj.AuthenticatePrivateKey(userName, password,privateKey,confirmPrivateKey,isDefaultPvtKeyChecked);
                if (isAuthenticated)
                {
                    SetUserDetails(true);
                    RaiseLoginSuccessEvent(userName,password,isAuthenticated, false);
                }
            }
            catch (Exception exe)
            {
                objUtil.Write_Trace("Error in CommonLogin.AuthenticatePrivateKey: " + exe.Message.ToString());
            }

        }
    }
}
