/*
 * Gathers every setting an engine job needs into one mutable object of public fields. The
 * constructor takes a snapshot of the paths, profile name and credentials in CurrentUserData, so
 * later changes there do not reach objects already built. Callers then set the operation, file
 * names and flags before passing the object on, and GetProxyStatus reads the proxy INI afresh on
 * each call.
 */
using System.Diagnostics;
using IDComponent.AppResource;
using IDComponent.Utility;
using TalmeLin.Utility;

namespace Client.Utility
{
    /// <summary>
    /// Settings of one engine job. A new object starts with the signed-in user's credentials and
    /// folders; the caller fills in the operation and its file names.
    /// </summary>
    public class GlobalOperation
    {
        #region Fields
        public string sUsername = string.Empty;
        public string sPassword = string.Empty;
        public string sPvtKey = string.Empty;
        public string sAppPath = string.Empty;
        public string sEXEPath = string.Empty;
        /// <summary>
        /// Starts equal to sAppPath; GetProxyStatus appends IBCOMMON\\ directly to it, so it must
        /// end with a path separator.
        /// </summary>
        public string sLogPath = string.Empty;
        public string sprofilename = string.Empty;
        public string OpType = string.Empty;
        public string OpName = string.Empty;
        public string sArgsFile = string.Empty;
        public string sOutputLog = string.Empty;
        public string sErrorLog = string.Empty;
        public string sTerminateFile = string.Empty;
        public string sCancelFile = string.Empty;
        public string sLocalTemp = string.Empty;
        public string sSourcePath = string.Empty;
        public string sDestPath = string.Empty;
        public string sFilesFrom = string.Empty;
        public string sPortablePath = string.Empty;
        public int nPortable;
        public int nTotRetryCount;
        /// <summary>
        /// Not set here; stays null until a caller assigns it.
        /// </summary>
        public Process pWinProcess;
        public string deviceID = string.Empty;
        public bool bIsLocalBackup;
        public bool bNoMirrorPath;
        public string sNoMirrorPath = string.Empty;
        public string sPortNum = string.Empty;
        public string sSSLExeName = string.Empty;
        public string sSessionFile = string.Empty;
        public string sBkpsetFile = string.Empty;
        public string sBWfile = string.Empty;
        public string sVSSTempPath = string.Empty;
        public string sRestoreVersion = string.Empty;
        public bool IsMappedDriveBackup;
        public bool IsMultiEngineBackup;
        public bool IsImpersonationRequired;
        public bool isTrashRestore;
        public bool IsSnapShotRestore;
        public bool org_loc_restore;
        #endregion

        public GlobalOperation()
        {
            sAppPath = CurrentUserData.AppPath;
            sLogPath = CurrentUserData.AppPath;
            sEXEPath = CurrentUserData.ExePath;
            sprofilename = CurrentUserData.ProfileName;
            sUsername = CurrentUserData.Username;
            sPassword = CurrentUserData.Password;
            sPvtKey = CurrentUserData.PrivateKey;
            // Computed once from sAppPath; changing sAppPath later does not move the temporary
            // folder.
            sLocalTemp = Util.CurrentUser(sAppPath) + "\\IDTEMP";
            nPortable = UserDetails.IDRIVEAPPLICATION;
        }

        /// <summary>True when the global INI names a proxy (section Proxy, key ProxyName).</summary>
        public bool GetProxyStatus()
        {
            string sProxy = string.Empty;
            // A new Util is built from the current sLogPath and sEXEPath on every call, so changes
            // to those fields after construction change where the INI is looked for.
            new Util(sLogPath, sEXEPath).ReadUserProfile(sLogPath + "IBCOMMON\\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), "Proxy", "ProxyName", ref sProxy);
            // A value of only spaces counts as no proxy; because sProxy starts empty, the result
            // is also false if nothing is read into it.
            return !string.IsNullOrEmpty(sProxy.Trim());
        }
    }
}
