/*
 * Validates sign-in input and drives the shared client-side steps around a login, while subclasses
 * supply the server exchange through the abstract Login and DoVaildation. The constructor copies
 * paths, reads the previously stored user name into prevuser and runs DoBasicValidationUICheck at
 * once. Subclasses then call DoServerValidation, ValdateUserDetails and the Raise methods, which
 * turn results into the events declared here. After success, SetUserDetails records the user in
 * CurrentUserData, INI files and the registry, and PostLoginActions notifies the TCP service.
 * CommonThreadStart then runs the later setup: default settings, the private-key retry count,
 * device or database status work and checksum files. Most state lives in INI keys handled by
 * Util.ReadUserProfile and WriteUserProfile, and most methods trace exceptions through Write_Trace
 * instead of raising them.
 */
using TalmeLin.Utility;
using TalmeLin.ViewModels;
using TalmeLin.ViewModelServices;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using IDComponent;
using IDComponent.LDB;
using IDComponent.TCP;
using TalmeLin.TCP;
using TalmeLin.EVSOperations;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using Util = IDComponent.Utility.Util;
using UtilDedup = IDComponent.Utility.UtilDedup;

namespace TalmeLin.LoginProcess
{
    /// <summary>
    /// Abstarct class , which is declaring login properties and do common validations for login function
    /// </summary>
    public abstract class LoginBase
    {
        #region Declarations

        /// <summary>
        /// Helper for all INI reads and writes, file writes and tracing, created in the constructor
        /// from AppPath and ExePath; GetLoginFailedBlockTime and CreateChecksumfiles use their own
        /// local instances instead.
        /// </summary>
        public Util objUtil;
        /// <summary>
        /// HTTP connector built in the constructor from GlobalOp's log and exe paths and exposed
        /// for subclasses.
        /// </summary>
        public IDComponent.Connect.HttpConnect objHttps;
        /// <summary>
        /// Supplies sLogPath, under which the login-attempt counters and per-user server INI files
        /// are read, and the proxy status that DoServerValidation passes to Cont_login.
        /// </summary>
        protected Client.Utility.GlobalOperation GlobalOp;

        /// <summary>
        /// Copied from CurrentUserData in the constructor; AppPath + IBCOMMON + "\\" is the folder
        /// holding the shared INI that WriteSettingInitailisations and SetDefaultINIKeys fill.
        /// </summary>
        protected string AppPath = string.Empty;
        protected string ExePath = string.Empty;
        protected string ProfileName = string.Empty;
        /// <summary>
        /// INI file, section and registry names copied from ClientConstants, except IBCOMMON, the
        /// fixed folder name joined into every profile path; IBWINIDRIVEINI with section
        /// ELMERAIDRIVE is the shared file, IBWINSERVERINI the per-user file under a subfolder
        /// named after the user.
        /// </summary>
        protected string IBWINSERVERINI = string.Empty, 
                         IBWINIDRIVEINI = string.Empty, 
                         ELMERAIDRIVE = string.Empty, 
                         IBCOMMON = string.Empty, 
                         IDREGPATH = string.Empty;

        /// <summary>
        /// User name last stored in the shared INI, read in the constructor and possibly re-read in
        /// SetUserDetails; CheckIfUserNameChanged and SetUserDetails compare it with the new name,
        /// and PostLoginActions sends it.
        /// </summary>
        string prevuser = string.Empty;
        #endregion



        /// <summary>
        /// Credentials under validation; set by the constructor and replaceable through
        /// UpdateUserName and UpdatePassword before later steps use them.
        /// </summary>
        private string userName;
        private string password;
        /// <summary>
        /// isGoogleSignIn skips all input checks in DoBasicValidationUICheck; isSSO drops the
        /// password requirement there, and together they pick the reply code in ValdateUserDetails.
        /// </summary>
        private bool isSSO,isGoogleSignIn;
        /// <summary>
        /// Result of the constructor's DoBasicValidationUICheck run.
        /// </summary>
        public bool isBasicVaildationSuccess;
        private string errorMesgFromServer;
        /// <summary>
        /// Set by CheckIfUserNameChanged during SetUserDetails and passed to
        /// DeviceRegistration.GetDeviceList in CommonThreadStart, so SetUserDetails must run first
        /// for the flag to reflect this login.
        /// </summary>
        public bool IsUserChanged=false;

        /// <summary>
        /// Error message received from server during validation
        /// </summary>
        public string ErrorMesgFromServer
        {
            // Holds the string returned by reference from Cont_login in DoServerValidation.
            get { return errorMesgFromServer; }
            set { errorMesgFromServer = value; }
        }
        
        #region Delegate
        /// <summary>
        /// delegate for Login Status received event
        /// </summary>
        /// <param name="loginStatus"></param>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        public delegate void LoginStatusHandler(bool loginStatus, string userName, string passWord);

        /// <summary>
        /// delegate for private key required event
        /// </summary>
        /// <param name="IsNewPrivateKeyRequired"></param>
        /// <param name="IsPrivateKeyConfRequired"></param>
        public delegate void LoginPrivateKeyHandler(bool IsNewPrivateKeyRequired, bool IsPrivateKeyConfRequired = false);

        /// <summary>
        /// delegate for Login Error message received event
        /// </summary>
        /// <param name="error"></param>
        public delegate void LoginErrorHandler(string errorMessage);
        #endregion

        #region Delegate Eventhandlers
        /// <summary>
        /// Event raised when login error message is received
        /// </summary>
        public event LoginErrorHandler LoginErrorMessageReceived;

        /// <summary>
        /// Event raised on compleetion of login process
        /// </summary>
        public event LoginCompletedHandler LoginCompleted;

        /// <summary>
        /// Event raised when user need to input private key
        /// </summary>
        public event LoginPrivateKeyHandler LoginPrivateKeyRequired;

        /// <summary>
        /// Event raised when login status is recieved from server
        /// </summary>
        public event LoginStatusHandler LoginStatusReceived;
        #endregion

        /// <summary>
        /// Event to get the multi user accounts in the case of multi type login
        /// </summary>
        public event MuliUserAccountHandler MultiUserAccountsReceived;

        /// <summary>
        /// Queried by OnCheckMultiAcc; with several handlers attached, only the last handler's
        /// return value comes back.
        /// </summary>
        public event CheckIsMuliUserAccountHandler CheckIsMuliUserAccount;

        #region Constructor

        /// <summary>
        /// Constructor for login object
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="PassWord"></param>
        /// <param name="isSSO"></param>
        public LoginBase(string userName, string PassWord, bool isSSO,bool isGoogleSignin=false)
        {
            // Strings are copied once here, so later changes to CurrentUserData paths do not reach
            // these fields, though SetUserDetails, PostLoginActions and CommonThreadStart's
            // callees still read CurrentUserData directly in places.
            this.AppPath = CurrentUserData.AppPath;
            this.ExePath = CurrentUserData.ExePath;
            this.ProfileName = CurrentUserData.ProfileName;
            this.IBWINSERVERINI = ClientConstants.IBWINSERVERINI;
            this.IBWINIDRIVEINI = ClientConstants.IBWINIDRIVEINI;
            this.ELMERAIDRIVE = ClientConstants.ELMERAIDRIVE;
            this.IBCOMMON = "IBCOMMON";
            this.IDREGPATH = ClientConstants.IDREGPATH;

            // GlobalOp must exist before objHttps, which takes its log and exe paths, and before
            // DoBasicValidationUICheck, which reads the attempt counter under GlobalOp.sLogPath.
            this.GlobalOp = new Client.Utility.GlobalOperation();
            objHttps = new IDComponent.Connect.HttpConnect(GlobalOp.sLogPath, GlobalOp.sEXEPath);
            objUtil = new Util(this.AppPath, this.ExePath);
            this.userName = userName;
            this.password = PassWord;
            this.isSSO = isSSO;
            this.isGoogleSignIn = isGoogleSignin;
            prevuser = string.Empty;
            // Reads the key "username" from the shared INI under AppPath; prevuser stays empty
            // when no user has been stored, which CheckIfUserNameChanged later treats as a changed
            // user.
            objUtil.ReadUserProfile(this.AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "username", ref prevuser);

            // Runs last, after credentials and helpers are set; its error is raised before any
            // handler can be attached to LoginErrorMessageReceived, so callers learn the outcome
            // only from isBasicVaildationSuccess.
            if (DoBasicValidationUICheck(isGoogleSignin))
                this.isBasicVaildationSuccess = true;
            else
                this.isBasicVaildationSuccess = false;
        }
        #endregion



        #region Public Functions
        
        /// <summary>
        /// Update Password for our instance
        /// </summary>
        /// <param name="pwd"></param>
        protected internal void UpdatePassword(string pwd)
        {
            // Replaces the password used by later steps such as SetUserDetails; the constructor's
            // basic validation is not rerun.
            this.password = pwd;
        }

        /// <summary>
        /// Update User name for our instance
        /// </summary>
        /// <param name="user"></param>
        protected internal void UpdateUserName(string user)
        {
            // Replaces the name used by SetUserDetails and SetDefaultINIKeys;
            // isBasicVaildationSuccess still reflects the name given to the constructor.
            this.userName = user;
        }

        /// <summary>
        /// On Multi User account updation notify
        /// </summary>
        /// <param name="multiUserList"></param>
        public virtual void OnMultiAccRecieved(ObservableCollection<string> multiUserList, string notification)
        {
            // The event is invoked with no null check, so a MultiUserAccountsReceived handler has
            // to be attached before this is called.
            MultiUserAccountsReceived(multiUserList, notification);

        }

        public bool OnCheckMultiAcc()
        {
           // Same rule here: a CheckIsMuliUserAccount handler must be attached, and its return
           // value is passed straight back.
           return CheckIsMuliUserAccount();
        }
        /// <summary>
        /// On Login Error Message Recived
        /// </summary>
        /// <param name="error"></param>
        public virtual void OnLoginErrorMessageReceived(string error)
        {
            // Raises the message only when a handler is attached; otherwise it is dropped.
            if (LoginErrorMessageReceived != null)
                LoginErrorMessageReceived(error);
        }

        #endregion

        #region private Functions
        /// <summary>
        /// Do basic validation on button click events
        /// </summary>
        /// <returns></returns>
        private bool DoBasicValidationUICheck(bool isGoggleSignIn)
        {
            // Holds the error found so far; a non-empty value at the end makes the method raise it
            // and return false, and the attempt-limit check can overwrite a field error.
            string sError = string.Empty;
            try
            {

                // Google sign-in returns before both the field checks and the attempt-limit check
                // below.
                if (isGoggleSignIn)
                {
                    return true;
                }
                //validates the username and password fields
                if (isSSO)
                {
                    // SSO needs only the user name; the message is formatted with the product name
                    // and the localized "Server" resource.
                    if (string.IsNullOrEmpty(userName))
                    {
                        sError = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_ENTER_UNAME_EMAIL"), Util.ProductName, IDComponent.AppResource.ResourceDictionary.Resources.GetResource("Server"));
                    }
                }
                else
                {
                    // Both-empty is tested first so one combined message is shown instead of only
                    // the user-name message.
                    if (string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(password))
                    {
                        sError = "Username/ Email address and Password can not be empty.";
                    }
                    else if (string.IsNullOrEmpty(userName))
                    {
                        sError = "Username / Email address can not be empty.";
                    }
                    else if (string.IsNullOrEmpty(password))
                    {
                        sError = "Password can not be empty.";
                    }
                }

                #region Added for too many login attempts message

                string sOut = string.Empty;
                // Reads the failed-attempt count for this user name from the shared INI under
                // GlobalOp.sLogPath; an empty result means no count is stored and the limit check
                // is skipped.
                objUtil.ReadUserProfile(GlobalOp.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "LTRY_" + userName, ref sOut);

                if (!string.IsNullOrEmpty(sOut))
                {
                    // At 10 or more stored attempts the user is held for 10 minutes from the
                    // LTRYTIME_ stamp: inside the window the too-many-attempts message replaces
                    // any field error, and after it both keys are cleared so sign-in can proceed.
                    if (Convert.ToInt16(Util.ConvertToType("int16", sOut)) >= 10)
                    {
                        // GetLoginFailedBlockTime returns minutes since the stamp and, with no
                        // stamp, writes the current time and returns 0, so the first check past
                        // the limit starts the window. Example: a stamp 4 minutes old gives 4,
                        // below 10, so the message shows; 12 minutes resets the counters.
                        if (GetLoginFailedBlockTime(userName, false) < 10)
                        {
                            sError = LocalizationUtility.GetLocalizedMessage("MSG_TOO_MANY_SIGNIN_ATTEMPTS");
                        }
                        else
                        {
                            objUtil.WriteUserProfile(GlobalOp.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "LTRY_" + userName, "0");
                            objUtil.WriteUserProfile(GlobalOp.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "LTRYTIME_" + userName, "");
                        }

                    }
                }
                #endregion
            }

            catch (Exception exp)
            {
                // Exceptions are only traced; sError as set before the exception still decides the
                // return value.
                objUtil.Write_Trace("Error in LoginBase.Login: " + exp.Message.ToString());
            }


            // Raises the error only if a handler is attached, but returns false either way.
            if (sError != string.Empty)
            {
                if (LoginErrorMessageReceived != null)
                    LoginErrorMessageReceived(sError);
                return false;
            }

            return true;
        }

        #region Mainly plugin operations
        /// <summary>
        /// Gets Longged or unblock time
        /// </summary>
        /// <param name="sUsername"></param>
        /// <param name="bIsPvtKey"></param>
        /// <returns></returns>
        public double GetLoginFailedBlockTime(string sUsername, bool bIsPvtKey)
        {
            // Builds its own GlobalOperation and Util instead of using the fields; the INI file
            // and section names still come from this instance.
            Client.Utility.GlobalOperation objOper = new Client.Utility.GlobalOperation();
            Util objUtil = new Util(objOper.sAppPath, objOper.sEXEPath);

            try
            {
                string sOut = string.Empty;
                // bIsPvtKey picks the stamp kept for private-key attempts (PTRYTIME_) over the one
                // for password attempts (LTRYTIME_).
                if (!bIsPvtKey)
                {
                    objUtil.ReadUserProfile(objOper.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "LTRYTIME_" + sUsername, ref sOut);
                }
                else
                {
                    objUtil.ReadUserProfile(objOper.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "PTRYTIME_" + sUsername, ref sOut);
                }
                if (!string.IsNullOrEmpty(sOut))
                {
                    // The stamp has the form month/day/year/hour/minute/second, as written further
                    // down, so words[0] is the month, words[1] the day and words[2] the year.
                    string[] words = sOut.Split("/".ToCharArray());

                    if (words.Length >= 5)
                    {
                        // DateTime takes year, month, day in that order, hence words[2], words[0],
                        // words[1]; a part that int.Parse or DateTime rejects lands in the catch,
                        // which returns 0 without writing a new stamp.
                        DateTime dtBlockTime = new DateTime(int.Parse(Util.ConvertToType("Int32", words[2])), int.Parse(Util.ConvertToType("Int32", words[0])), int.Parse(Util.ConvertToType("Int32", words[1])), int.Parse(Util.ConvertToType("Int32", words[3])), int.Parse(Util.ConvertToType("Int32", words[4])), int.Parse(Util.ConvertToType("Int32", words[5])));
                        // Current time truncated to whole seconds to match the stamp; the
                        // difference is fractional, so 90 seconds gives 1.5 minutes.
                        DateTime dtCurrTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                        TimeSpan timediff = dtCurrTime - dtBlockTime;
                        return timediff.TotalMinutes;
                    }
                }

                // Reached when no stamp is stored, including the empty value
                // DoBasicValidationUICheck writes on reset: the current local time becomes the
                // start of the window and 0 minutes is reported. Month and day are zero-padded;
                // hour, minute and second are not.
                objUtil.WriteUserProfile(objOper.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, (bIsPvtKey ? "PTRYTIME_" : "LTRYTIME_") + sUsername, DateTime.Now.Month.ToString("00") + "/" + DateTime.Now.Day.ToString("00") + "/" + DateTime.Now.Year.ToString("0000") + "/" + DateTime.Now.Hour + "/" + DateTime.Now.Minute + "/" + DateTime.Now.Second);
                return 0;
            }
            catch (Exception ex)
            {
                // Failures are traced and reported as 0 minutes, which DoBasicValidationUICheck
                // treats as still inside the 10-minute window.
                objUtil.Write_Trace("GetTimeForLastSupportMail: " + ex.Message);
                return 0;
            }
        }

        #endregion
        #endregion

        #region Abstract Functions
        /// <summary>
        /// Login the user to BriveDor 
        /// </summary>
        /// <param name="isAutologin">indicate autologin or not</param>
        public abstract void Login(bool isAutologin = false);

        /// <summary>
        /// Do server validation
        /// </summary>
        public abstract void DoVaildation();

        /// <summary>
        /// Does nothing by default; subclasses that handle private keys override it.
        /// </summary>
        public virtual void AuthenticatePrivateKey(string userName, string passWord, string privateKey, string confirmPrivateKey = "", bool isDefaultPvtKeyChecked = false)
        { }
        #endregion

        #region Common Functions

        /// <summary>
        /// Handle raise private key event
        /// </summary>
        /// <param name="isnewpvtkeyRequied"></param>
        /// <param name="ispvtKeyConfigrequired"></param>
        public void RaisePrivateKeyEvent(bool isnewpvtkeyRequied, bool ispvtKeyConfigrequired)
        {
            // A new-key request wins when both flags are true, and with both false no event is
            // raised. Handlers receive (true, false) for a new key and (false, true) for key
            // confirmation.
            if (isnewpvtkeyRequied == true)
            {                
                if (LoginPrivateKeyRequired != null)
                    LoginPrivateKeyRequired(true);

            }
            else if (ispvtKeyConfigrequired == true)
            {
               
                if (LoginPrivateKeyRequired != null)
                    LoginPrivateKeyRequired(false, true);

            }


        }
        /// <summary>
        /// Raise login success event
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="loginState"></param>
        public void RaiseLoginSuccessEvent(string userName, string password, bool loginState, bool is2faRequired = true)
        {
            // Raises LoginCompleted and then LoginStatusReceived with the same values whether
            // loginState is true or false; only LoginCompleted receives is2faRequired.
            if (LoginCompleted != null)
                LoginCompleted(loginState, userName, password, is2faRequired);

            if (LoginStatusReceived != null)
                LoginStatusReceived(loginState, userName, password);
        }

        /// <summary>
        /// Set current user details for client use.
        /// </summary>
        public virtual void SetUserDetails(bool bWrittoINIFile)
        {
            try
            {
                // A fresh GlobalOperation supplies sLogPath for the INI paths below.
                Client.Utility.GlobalOperation objOper = new Client.Utility.GlobalOperation();

                // Must be set before CheckIfUserNameChanged, which compares it with prevuser, and
                // before CommonThreadStart and CreateChecksumfiles, which read it.
                CurrentUserData.Username = userName;
                              
                CurrentUserData.DeviceId = objUtil.GetDeviceInfo(userName).DeviceID;

                #region User Changed event

                // Runs before prevuser can be re-read below, so this comparison uses the name read
                // by the constructor.
                CheckIfUserNameChanged(objOper);

                #endregion

                if (bWrittoINIFile)
                {
                    #region write into .ini file

                    // The new name is stored as EmailUserName, then prevuser is re-read from
                    // UserName before that key is overwritten, so it holds the previous login's
                    // name for the checks that follow.
                    objUtil.WriteUserProfile(objOper.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "EmailUserName", userName.Trim());
                    prevuser = string.Empty;
                    objUtil.ReadUserProfile(objOper.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref prevuser);
                    #endregion
                }
                // UserName is written whether or not bWrittoINIFile is set; without the flag,
                // prevuser keeps the constructor's value.
                objUtil.WriteUserProfile(objOper.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", userName);

                // Stores the password, passed through Util.EncryptPwd, as <userName>.txt in a
                // per-user folder under IBCOMMON, in Unicode encoding.
                objUtil.WriteFile(objOper.sLogPath + IBCOMMON + "\\" + userName.Trim() + "\\", userName.Trim() + ".txt", Util.EncryptPwd(password), System.Text.Encoding.Unicode);

                #region Check for Firstlogin condition

                string oldVersion = string.Empty;

                objUtil.ReadUserProfile(CurrentUserData.AppPath + IBCOMMON + "\\" + userName + "\\", this.IBWINSERVERINI, ClientConstants.ELMERAIDRIVE, "FirstLogin", ref oldVersion);
                #endregion

                // Unlike CheckIfUserNameChanged, this test is case-sensitive and untrimmed and
                // ignores an empty prevuser; prevuser "user1" with userName "User1" sets
                // IsBackupUserChanged while IsUserChanged stays false.
                if ((!string.IsNullOrEmpty(prevuser)) && (!prevuser.Equals(userName)))
                {
                    ViewModelService.Instance.IsBackupUserChanged = true;
                }


                // Runs after prevuser is settled, since PostLoginActions sends it to the TCP
                // service together with the new name.
                PostLoginActions(userName, password);

                string sCheckPC = string.Empty;
                // The per-user server INI decides the private-cloud flag; any DATACENTER value
                // other than PRIVATECLOUD (compared upper-cased), or none, clears it.
                objUtil.ReadUserProfile(objOper.sLogPath + IBCOMMON + "\\" + userName + "\\", this.IBWINSERVERINI, ClientConstants.ELMERAIDRIVE, "DATACENTER", ref sCheckPC);
                if ((!string.IsNullOrEmpty(sCheckPC)) && (sCheckPC.ToUpper() == "PRIVATECLOUD"))
                {
                    Client.Utility.UserDetails.GetUserDetailsObj().bPrivateCloud = true;

                }
                else
                {
                    Client.Utility.UserDetails.GetUserDetailsObj().bPrivateCloud = false;

                }

            }
            catch (Exception ex)
            {
                // A failure skips the remaining steps and is only traced, so callers cannot tell
                // that the details were partly written.
                objUtil.Write_Trace("Exception in setuserdaetails" + ex.Message);
            }
        }
        /// <summary>
        /// checks username 
        /// </summary>
        /// <param name="objOper"></param>
        /// <returns></returns>
        private void CheckIfUserNameChanged(Client.Utility.GlobalOperation objOper)
        {
            string user = "";
            try
            {
                // With no current user name, IsUserChanged keeps whatever value it already had.
                if (!string.IsNullOrEmpty(CurrentUserData.Username))
                {
                    // Compares case-insensitively after trimming the current name: prevuser
                    // "USER1" and current " user1 " count as the same user, so the else branch
                    // clears IsUserChanged.
                    if (((!string.IsNullOrEmpty(prevuser)) && prevuser.ToLowerInvariant() != CurrentUserData.Username.Trim().ToLowerInvariant()))
                    {
                        user = Util.StripSpecialChars(Environment.UserName);
                        IsUserChanged = true;
                    }
                    else if ((string.IsNullOrEmpty(prevuser)) && (!string.IsNullOrEmpty(CurrentUserData.Username)))
                    {
                        // An empty prevuser means no earlier user was stored, which also counts as
                        // a change.
                        IsUserChanged = true;
                    }
                    else
                    {
                        IsUserChanged = false;
                    }
                }


            }
            catch (Exception exp)
            {
                objUtil.Write_Trace("Error in LoginBase.CheckIfUserNameChanged: " + exp.Message.ToString());
            }


        }
        /// <summary>
        /// called after login is successful
        /// writes in registry
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="Password"></param>
        private void PostLoginActions(string userName, string Password)
        {
            try
            {
                // Tells the TCP service about the login with both the new and previous user names;
                // all steps share one try block, so an exception here skips the database, INI and
                // registry writes that follow.
                TCPClientOperations.Instance.SendMessage(new LoginCommand(true, userName, prevuser));
                // Registers a database manager for this user, keyed by the stripped current
                // profile name.
                ManageDBWrapper.Instance.AddDBManager(Util.StripSpecialChars(Util.GetCurrentProfilename()), userName);
                objUtil.WriteUserProfile(CurrentUserData.AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "MultiPC", "1");
                objUtil.WriteUserProfile(CurrentUserData.AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "LocalDBVer", "1");

                // CurrLogin is written with the trimmed name under both HKEY_CURRENT_USER and
                // HKEY_LOCAL_MACHINE.
                Util.WriteIntoRegistry("HKEY_CURRENT_USER", "SOFTWARE\\" + IDREGPATH, "CurrLogin", userName.Trim(), "String");
                Util.WriteIntoRegistry("HKEY_LOCAL_MACHINE", "SOFTWARE\\" + IDREGPATH, "CurrLogin", userName.Trim(), "String");

            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("PostLoginActions" + ex.Message);
            }
        }

        /// <summary>
        /// Delegate used to receive the multi login accounts
        /// </summary>
        /// <param name="multiUserList"></param>
        /// <param name="notification"></param>
        public delegate void MuliUserAccountHandler(ObservableCollection<string> multiUserList, string notification);
        /// <summary>
        /// Signature for CheckIsMuliUserAccount, whose result OnCheckMultiAcc returns.
        /// </summary>
        public delegate bool CheckIsMuliUserAccountHandler();
        #endregion


        /// <summary>
        /// Private-key attempt count, loaded by CommonThreadStart from the PTRY_ key for the
        /// current user; 0 when the key is absent.
        /// </summary>
        public int nPvtRetryCnt { get; set; }
        /// <summary>
        /// When true, CreateChecksumfiles writes nothing.
        /// </summary>
        public bool IsForcedLogin { get; set; }
        /// <summary>
        /// Signature for LoginCompleted; is2faRequired defaults to true, and ValdateUserDetails
        /// always passes true.
        /// </summary>
        public delegate void LoginCompletedHandler(bool loginStatus, string userName, string passWord, bool is2faRequired = true);
        public void CommonThreadStart(ReadWriteLoginDetails readWriteLogin)
        {
            try
            {
                // Created up front but used only when IsDedupServer is true.
                ViewModels.DeviceRegistration devregs = new ViewModels.DeviceRegistration();
                // Order matters: first-login and enumeration setup, then default settings, then
                // the retry count and device or database work, then checksums, with
                // readWriteLogin.InifileWritings last, after device registration.
                readWriteLogin.DoFirstLogin();
                readWriteLogin.SetEnumerationType();

                WriteSettingInitailisations();
                //Get the pvt key retry count
                string sOut = string.Empty;
                objUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", this.IBWINIDRIVEINI, ClientConstants.ELMERAIDRIVE, "PTRY_" + CurrentUserData.Username, ref sOut);
                if (!string.IsNullOrEmpty(sOut))
                {
                    // Stored as a number; a value that cannot be converted throws, which the catch
                    // traces and rethrows.
                    nPvtRetryCnt = Convert.ToInt16(Util.ConvertToType("int16", sOut));
                }
                else
                {
                    nPvtRetryCnt = 0;
                }
                // One of the two branches runs while IsDedupServer keeps its value: otherwise a
                // new thread runs EVSDBStatus.UpdateDBStatus and is not waited on; for a dedup
                // server the device list is fetched with IsUserChanged.
                if (!UtilDedup.Instance.IsDedupServer)
                {
                    Thread dbstatusthread = new Thread(new EVSDBStatus().UpdateDBStatus);
                    dbstatusthread.Start();
                }
                if (UtilDedup.Instance.IsDedupServer == true)
                {
                    devregs.GetDeviceList(readWriteLogin, IsUserChanged);

                }
                CreateChecksumfiles();
                //write ini file after device reg process
                readWriteLogin.InifileWritings();



            }
            catch (Exception exp)
            {
                // Unlike the other methods here, exceptions are rethrown after tracing, so the
                // caller sees the failure.
                objUtil.Write_Trace("coomon thread start" + exp.Message);
                throw;
            }



        }

        #region Login validation function

        /// <summary>
        ///do invaludated users checksum calculation on login
        /// </summary>
        private void CreateChecksumfiles()
        {
            Client.Utility.GlobalOperation objOper = new Client.Utility.GlobalOperation();
            string sEncStr = string.Empty;
            try
            {
                // A forced login writes no checksum files at all.
                if (IsForcedLogin)
                    return;
                // This local Util shadows the field for the rest of the try block; the catch still
                // traces through the field.
                Util objUtil = new Util(objOper.sAppPath, objOper.sEXEPath);
                // The checksum covers the encoded user name lower-cased with the invariant
                // culture, so names differing only in case give the same value; an empty checksum
                // ends the method.
                string sChecksumValue = Util.CreateChecksumForString(Util.GetEncodedString(CurrentUserData.Username.ToLower(System.Globalization.CultureInfo.InvariantCulture)));
                if (string.IsNullOrEmpty(sChecksumValue))
                    return;
                // Written as <sUsername>_chk in the folder named after objOper.sUsername, which
                // comes from the GlobalOperation rather than CurrentUserData.
                objUtil.WriteFile(objOper.sAppPath + IBCOMMON + "\\" + objOper.sUsername + "\\", objOper.sUsername + "_chk", sChecksumValue, Encoding.ASCII);
                // If ibwtemptxt in the same folder has content, its checksum is stored beside it
                // as ibwtemptxt_chk; an empty or missing file leaves that checksum unwritten.
                objUtil.File_ReadLineAll(objOper.sAppPath + IBCOMMON + "\\" + objOper.sUsername + "\\", "ibwtemptxt", false, Encoding.Unicode, 0, ref sEncStr);
                if (!string.IsNullOrEmpty(sEncStr))
                {
                    string sChecksumValue1 = Util.CreateChecksumForString(sEncStr);
                    if (string.IsNullOrEmpty(sChecksumValue1))
                        return;
                    objUtil.WriteFile(objOper.sAppPath + IBCOMMON + "\\" + objOper.sUsername + "\\", "ibwtemptxt_chk", sChecksumValue1, Encoding.ASCII);
                }
            }
            catch (Exception exp)
            {
                objUtil.Write_Trace("CreateChecksumfiles: " + exp.Message);
            }
        }
        #endregion

        #region Server Validation Functions

        /// <summary>
        /// Do Server side validation for given login credenitials, and provides back as login is success or not
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        protected bool DoServerValidation(string userName, string password)
        {
            try
            {
                string sTerminalDevideID = string.Empty;
                IDComponent.Connect.Authentication obj_auth = new IDComponent.Connect.Authentication(this.GlobalOp.sLogPath, this.GlobalOp.sEXEPath);
                bool result = this.GlobalOp.GetProxyStatus();
                IDComponent.Connect.SyncLoginOutData objLogin = new IDComponent.Connect.SyncLoginOutData();
                // Sends the credentials with the proxy status and the "AppLogin" tag; the string
                // returned by reference goes into errorMesgFromServer whatever the result.
                bool bRes = obj_auth.Cont_login(userName, password, result, ref sTerminalDevideID, ref objLogin,"AppLogin");
                errorMesgFromServer = sTerminalDevideID;
                return bRes;
            }
            catch (Exception exp)
            {
                objUtil.Write_Trace("Error in LoginBase.DoServerValidation: " + exp.Message.ToString());
                // An exception counts as a failed validation and leaves errorMesgFromServer
                // unchanged.
                return false;
            }
        }

        #endregion

        /// <summary>
        /// validate user details after login responese is success
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="pwd"></param>
        /// <param name="loginState"></param>
        public void ValdateUserDetails(string userName, string pwd, bool loginState)
        {
            try
            {
                string sAccStatus = string.Empty;
                string sAccBlocked = string.Empty;
                string res = string.Empty;


                // Account status and blocked flag come from the per-user server INI under
                // GlobalOp.sLogPath; an absent key leaves the value empty, which matches none of
                // the status letters.
                objUtil.ReadUserProfile(GlobalOp.sLogPath + IBCOMMON + "\\" + userName + "\\", this.IBWINSERVERINI, ClientConstants.ELMERAIDRIVE, "ACCSTATUS", ref sAccStatus);
                objUtil.ReadUserProfile(GlobalOp.sLogPath + IBCOMMON + "\\" + userName + "\\", this.IBWINSERVERINI, ClientConstants.ELMERAIDRIVE, "ACCBLOCKED", ref sAccBlocked);
                // The first match sets res: status letters first, then the blocked flag, then,
                // only for IDRIVEAPPLICATION 1 or 2, the OLDIDRIVEUSER value and finally the
                // checksum test.
                if (sAccStatus == "C")//closed
                    res = "5";
                else if (sAccStatus == "E")// expired
                    res = Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_CON_ACCT_EXPIRE"), userName);
                else if (sAccStatus == "M") //maintenance
                    res = Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_CON_ACCT_UNDER_MAINT"), userName);
                else if (sAccBlocked.ToLowerInvariant() == "y")
                    res = Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_CON_SUB_ACCT_BLOCKED"), userName);
                else if (Client.Utility.UserDetails.IDRIVEAPPLICATION == 1 || Client.Utility.UserDetails.IDRIVEAPPLICATION == 2)
                {
                    string sOld = string.Empty;
                    objUtil.ReadUserProfile(GlobalOp.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "OLDIDRIVEUSER", ref sOld);
                    if (sOld == "1")
                        res = Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_ACCT_CREATED_PRIOR_DOWNLOAD"), userName);
                    else if (sOld == "2")
                        res = Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_ACCT_CREATED_PRIOR"), userName);
                    else if (sOld == "3")
                        res = Util.GetMsg(LocalizationUtility.GetLocalizedMessage("MSG_ACCT_CREATED_PRIOR_DOWNLOAD_IDMAC"), userName);
                    else if (!objUtil.CheckForFileChecksum_Login(userName, password))
                    {
                        if (!isSSO && isGoogleSignIn==false)
                        {
                            res = "4"; // Set as 4 for registering the user with password
                            // This event is invoked without a null check, so a
                            // LoginErrorMessageReceived handler must be attached before this
                            // method runs.
                            LoginErrorMessageReceived(res);
                            return;
                        }
                        else
                        {   //SSO Login

                            // Google sign-in sends "1" and other SSO logins "2"; only
                            // isGoogleSignIn tells them apart.
                            if (isGoogleSignIn == true)
                            {
                                res = "1";
                                LoginErrorMessageReceived(res);
                                return;
                            }
                            res = "2";
                            LoginErrorMessageReceived(res);
                            return;
                        }
                    }
                    else//for success
                    {
                        // A passing checksum completes the login with is2faRequired true and
                        // raises no error.
                        if (LoginCompleted != null)
                            LoginCompleted(loginState, userName, pwd, true);
                        return;
                    }

                }
                // Every other outcome ends here; when no branch set res, such as an active account
                // with IDRIVEAPPLICATION outside 1 and 2, the handler receives an empty string.
                LoginErrorMessageReceived(res);
            }
            catch (Exception exp)
            {
                // Exceptions are traced and no event is raised.
                objUtil.Write_Trace("Error in LoginBase.ValdateUserDetails: " + exp.Message.ToString());
            }
        }
        /// <summary>
        /// check error message started
        /// </summary>
        public void ErrorMessageCheck()
        {
            string spref = LocalizationUtility.GetLocalizedMessage("MSG_PREF");
            string sBriveDorCom = LocalizationUtility.GetLocalizedMessage("MSG_WWW_ID_COM");
            string sClick = LocalizationUtility.GetLocalizedMessage("MSG_CLICK");
            string sContact = LocalizationUtility.GetLocalizedMessage("MSG_CONTACT");
            string sReactivate = LocalizationUtility.GetLocalizedMessage("MSG_RE_ACTIVATE");
            string sHere = LocalizationUtility.GetLocalizedMessage("MSG_CLICK_HERE");
        }

        /// <summary>
        /// write settings initailisations
        /// </summary>
        public void WriteSettingInitailisations()
        {
            try
            {
                // Records the stripped current profile name on every call, before defaults are
                // applied.
                objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "AppProfileUser", Util.StripSpecialChars(Util.GetCurrentProfilename()));
                string sRead = string.Empty;
                objUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "COMP", ref sRead);
                // A missing COMP key is taken to mean the defaults were never written, so
                // SetDefaultINIKeys runs; once COMP exists those defaults are not revisited here.
                if (string.IsNullOrEmpty(sRead))
                {
                    SetDefaultINIKeys();
                }

                // MultiPC is forced to 1 on every call, while IGNOREPROTECTIONERRORS and
                // MULTIENGINE are set to 1 only when absent, so a stored 0 survives.
                objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "MultiPC", "1");

                string sForIgnoreProtection = string.Empty;

                objUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "IGNOREPROTECTIONERRORS", ref sForIgnoreProtection);
                if (string.IsNullOrEmpty(sForIgnoreProtection))
                {
                    objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "IGNOREPROTECTIONERRORS", "1");
                }

                string sMultiEngine = string.Empty;
                objUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "MULTIENGINE", ref sMultiEngine);
                if (string.IsNullOrEmpty(sMultiEngine))
                {
                    objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "MULTIENGINE", "1");
                }
            }
            catch (Exception exp)
            {
                objUtil.Write_Trace("Error in LoginBase.WriteSettingInitailisations: " + exp.Message.ToString());
            }

        }

        /// <summary>
        /// set deafult INI keys
        /// </summary>
        private void SetDefaultINIKeys()
        {
            string sRead = string.Empty;
            try
            {
                sRead = string.Empty;
                // Each key is re-read and written only when empty, so existing settings survive;
                // TempFolder, ENCON, FILEVER and DECRYPT are written unconditionally and overwrite
                // any stored value.
                objUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "COMP", ref sRead);
                if (string.IsNullOrEmpty(sRead))
                    objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "COMP", "0");

                sRead = string.Empty;
                objUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "INC", ref sRead);
                if (string.IsNullOrEmpty(sRead))
                    objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "INC", "0");

                sRead = string.Empty;
                objUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UNCOMP", ref sRead);
                if (string.IsNullOrEmpty(sRead))
                    objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "UNCOMP", "0");

                sRead = string.Empty;
                objUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "AUTOCON", ref sRead);
                if (string.IsNullOrEmpty(sRead))
                    objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "AUTOCON", "1");

                // TempFolder points to IBWINTEMP under ExePath.
                objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "TempFolder", ExePath + "\\IBWINTEMP");

                // ENCON and MIRROR live in the per-user server INI under AppPath, so they depend
                // on userName being set; ENCON is always reset to 0, while MIRROR defaults to 1
                // only when absent.
                objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\" + userName + "\\", this.IBWINSERVERINI, ClientConstants.ELMERAIDRIVE, "ENCON", "0");


                sRead = string.Empty;
                objUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "SHUTDOWN", ref sRead);
                if (string.IsNullOrEmpty(sRead))
                    objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "SHUTDOWN", "0");

                sRead = string.Empty;
                objUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "desktopnotify", ref sRead);
                if (string.IsNullOrEmpty(sRead))
                    objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "desktopnotify", "1");

                objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "FILEVER", "0");

                objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "DECRYPT", "0");

                sRead = string.Empty;
                objUtil.ReadUserProfile(AppPath + IBCOMMON + "\\" + userName + "\\", this.IBWINSERVERINI, ClientConstants.ELMERAIDRIVE, "MIRROR", ref sRead);
                if (string.IsNullOrEmpty(sRead))
                    objUtil.WriteUserProfile(AppPath + IBCOMMON + "\\" + userName + "\\", this.IBWINSERVERINI, ClientConstants.ELMERAIDRIVE, "MIRROR", "1");
            }
            catch (Exception exp)
            {
                objUtil.Write_Trace("Error in LoginBase.SetDefaultINIKeys: " + exp.Message.ToString());
            }
        }
    }
}
