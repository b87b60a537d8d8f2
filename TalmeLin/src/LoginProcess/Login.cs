/*
 * Holds the login environment and re-exposes login outcomes as events of its own. InitializeLogin,
 * called from the constructor, copies the application, executable and profile paths from
 * CurrentUserData. It also creates the global operation object and an HTTP connection on its log
 * and executable paths, and loads the INI, section, key and registry names from ClientConstants.
 * The LoginBaseObject_ methods are handlers that pass their arguments unchanged to the matching
 * event of this class.
 */
using IDComponent.Connect;
using IDComponent.Utility;
using TalmeLin.LoginProcess;
using TalmeLin.Utility;
using System;
using System.Collections.ObjectModel;

namespace TalmeLin.LoginProcess
{
    class Login
    {
        #region Global Variable
        HttpConnect objHttps;


        #region Paths
        Client.Utility.GlobalOperation GlobalOp;
        #endregion

        private string AppPath = string.Empty;
        private string ExePath = string.Empty;
        private string ProfileName = String.Empty;
        string IBWINSERVERINI = string.Empty;
        string IBWINIDRIVEINI = string.Empty;
        string ELMERAIDRIVE = string.Empty;
        string IBCOMMON = string.Empty;
        string PVTKEY = String.Empty;
        string IDREGPATH = string.Empty;

        Util objUtil;


        DateTime currentTime;
        public string outResponse = string.Empty;

        #endregion Global Variable


        #region LoginBase Object

        bool skipMultiAccountCheck = false;

        LoginBase LoginBaseObject;

        string strServer = string.Empty;


        #endregion LoginBase Object


        #region Delegates

        public event LoginCompletedHandler LoginCompleted;
        public delegate void LoginCompletedHandler(bool loginStatus, string userName, string passWord);

        public event LoginErrorHandler LoginErrorMessageReceived;
        public delegate void LoginErrorHandler(string errorMessage);

        public event MuliUserAccountHandler MultiUserAccountsReceived;
        public delegate void MuliUserAccountHandler(ObservableCollection<String> multiUserList, string notification);

        public event LoginStatusHandler LoginStatusReceived;
        public delegate void LoginStatusHandler(bool loginStatus, string userName, string passWord);

        public event LoginPrivateKeyHandler LoginPrivateKeyRequired;
        /// <summary>
        /// The second flag defaults to false, so callers may pass only whether a new key is
        /// required.
        /// </summary>
        public delegate void LoginPrivateKeyHandler(bool IsNewPrivateKeyRequired, bool IsPrivateKeyConfRequired = false);


        #endregion Delegates

        #region Constructor

        internal Login()
        {
            InitializeLogin();
        }

        private void InitializeLogin()
        {
            AppPath = CurrentUserData.AppPath;
            ExePath = CurrentUserData.ExePath;
            ProfileName = CurrentUserData.ProfileName;
            GlobalOp = new Client.Utility.GlobalOperation();
            objHttps = new HttpConnect(GlobalOp.sLogPath, GlobalOp.sEXEPath);
            IBWINSERVERINI = ClientConstants.IBWINSERVERINI;
            IBWINIDRIVEINI = ClientConstants.IBWINIDRIVEINI;
            ELMERAIDRIVE = ClientConstants.ELMERAIDRIVE;
            IBCOMMON = "IBCOMMON";
            PVTKEY = ClientConstants.PVTKEY;
            IDREGPATH = ClientConstants.IDREGPATH;
            // Util is built last, once the three paths it receives are set.
            objUtil = new Util(AppPath, ExePath, ProfileName);
        }
        #endregion Constructor

        /// <summary>
        /// Raises LoginStatusReceived directly, so a subscriber must be attached before this runs.
        /// The same holds for the completed and error forwarders.
        /// </summary>
        void LoginBaseObject_LoginStatusReceived(bool loginStatus, string userName, string passWord)
        {
            LoginStatusReceived(loginStatus, userName, passWord);
        }

        void LoginBaseObject_LoginCompleted(bool loginStatus, string userName, string passWord)
        {
            LoginCompleted(loginStatus, userName, passWord);
        }

        /// <summary>
        /// Only this forwarder allows having no subscriber; it raises nothing when none is
        /// attached.
        /// </summary>
        void LoginBaseObject_LoginPrivateKeyRequired(bool IsNewPrivateKeyRequired, bool IsPrivateKeyConfRequired = false)
        {
            if (LoginPrivateKeyRequired != null)
                LoginPrivateKeyRequired(IsNewPrivateKeyRequired, IsPrivateKeyConfRequired);
        }

        void LoginBaseObject_LoginErrorMessageReceived(string errorMessage)
        {
            LoginErrorMessageReceived(errorMessage);
        }
    }


}
