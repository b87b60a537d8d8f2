/*
 * Carries the parameters of one engine call as public fields. IntialiseEVSAPIParameters takes one
 * argument per field, in field order, and stores each in the field of the same name; DeviceName,
 * the only field without an argument, is read from objGlobal. Nothing is checked or converted, so
 * a field holds exactly what the caller passed, null included. Until the initializer runs, every
 * string field is empty, the numbers are 0 and the flags false.
 */
namespace IDComponent.Utility
{
    /// <summary>
    /// The parameters of one engine call, collected by IntialiseEVSAPIParameters and read by
    /// EVSOperations when it writes the engine's argument file. sErrors receives the engine's
    /// error text after the call.
    /// </summary>
    public class EVSAPIParameters
    {
        #region Fields
        /// <summary>
        /// May be null; DeviceName then becomes an empty string.
        /// </summary>
        public EVSGlobals objGlobal;
        public GlobalType.OperationTypes strucOptType;
        public GlobalType.SearchMethods strucSearch;
        public GlobalType.RenameDetail strucRename;
        public string sUsername = string.Empty;
        public string sPassword = string.Empty;
        public string sTerminateFile = string.Empty;
        public string sFilesFrom = string.Empty;
        public string sSourcePath = string.Empty;
        public string sOutputLog = string.Empty;
        public string sErrorLog = string.Empty;
        public string sCancelFile = string.Empty;
        public string sArgsFile = string.Empty;
        public string sDestPath = string.Empty;
        public string sLocalTemp = string.Empty;
        public string sExcludeFile = string.Empty;
        public string sErrors = string.Empty;
        public string sPvtKey = string.Empty;
        public int nRetryCount;
        public bool bProxy;
        public int nBandwidth;
        public bool bCompress;
        public string sTimeStampFile = string.Empty;
        public string sSessionFile = string.Empty;
        public string sOpType = string.Empty;
        public bool bRsync;
        public string sPortNum = string.Empty;
        public string sBksetName = string.Empty;
        public bool bMultiEngine;
        public string sEncType = string.Empty;
        public string sSSLExeName = string.Empty;
        public int nThreads;
        public bool bIsLocalBackup;
        public string sProfileUser = string.Empty;
        public bool org_loc_restore;
        public bool IsDedupServer;
        public bool IsDedupUser;
        public bool IsImpersonationRequired;
        public string sRestoreVersion = string.Empty;
        public bool isTrashRestore;
        public bool IsSnapshotRestore;
        public bool IsMappedDriveBackup;
        public string DeviceName = string.Empty;
        #endregion

        /// <summary>
        /// Many adjacent parameters share a type, strings or bools, so two swapped arguments in a
        /// positional call still compile; named arguments keep each value in its intended field.
        /// </summary>
        public void IntialiseEVSAPIParameters(EVSGlobals objGlobal, GlobalType.OperationTypes strucOptType, GlobalType.SearchMethods strucSearch, GlobalType.RenameDetail strucRename,
            string sUsername, string sPassword, string sTerminateFile, string sFilesFrom, string sSourcePath,
            string sOutputLog, string sErrorLog, string sCancelFile, string sArgsFile, string sDestPath, string sLocalTemp, string sExcludeFile,
            string sErrors, string sPvtKey, int nRetryCount, bool bProxy, int nBandwidth, bool bCompress, string sTimeStampFile, string sSessionFile,
            string sOpType, bool bRsync, string sPortNum, string sBksetName, bool bMultiEngine, string sEncType, string sSSLExeName, int nThreads,
            bool bIsLocalBackup, string sProfileUser, bool org_loc_restore, bool IsDedupServer, bool IsDedupUser, bool IsImpersonationRequired,
            string sRestoreVersion, bool isTrashRestore, bool IsSnapshotRestore, bool IsMappedDriveBackup)
        {
            // Each parameter has its field's name, so this. is needed on every line; without it
            // the parameter would be assigned to itself and the field left unchanged.
            this.objGlobal = objGlobal;
            this.strucOptType = strucOptType;
            this.strucSearch = strucSearch;
            this.strucRename = strucRename;
            this.sUsername = sUsername;
            this.sPassword = sPassword;
            this.sTerminateFile = sTerminateFile;
            this.sFilesFrom = sFilesFrom;
            this.sSourcePath = sSourcePath;
            this.sOutputLog = sOutputLog;
            this.sErrorLog = sErrorLog;
            this.sCancelFile = sCancelFile;
            this.sArgsFile = sArgsFile;
            this.sDestPath = sDestPath;
            this.sLocalTemp = sLocalTemp;
            this.sExcludeFile = sExcludeFile;
            // Overwritten with the argument, so error text from an earlier call on this object is
            // lost when the object is initialised again.
            this.sErrors = sErrors;
            this.sPvtKey = sPvtKey;
            this.nRetryCount = nRetryCount;
            this.bProxy = bProxy;
            this.nBandwidth = nBandwidth;
            this.bCompress = bCompress;
            this.sTimeStampFile = sTimeStampFile;
            this.sSessionFile = sSessionFile;
            this.sOpType = sOpType;
            this.bRsync = bRsync;
            this.sPortNum = sPortNum;
            this.sBksetName = sBksetName;
            this.bMultiEngine = bMultiEngine;
            this.sEncType = sEncType;
            this.sSSLExeName = sSSLExeName;
            this.nThreads = nThreads;
            this.bIsLocalBackup = bIsLocalBackup;
            this.sProfileUser = sProfileUser;
            this.org_loc_restore = org_loc_restore;
            this.IsDedupServer = IsDedupServer;
            this.IsDedupUser = IsDedupUser;
            this.IsImpersonationRequired = IsImpersonationRequired;
            this.sRestoreVersion = sRestoreVersion;
            this.isTrashRestore = isTrashRestore;
            this.IsSnapshotRestore = IsSnapshotRestore;
            this.IsMappedDriveBackup = IsMappedDriveBackup;
            // Read once here: a later change to objGlobal.DeviceName does not reach this field,
            // and a null objGlobal gives an empty string instead of an exception.
            this.DeviceName = objGlobal != null ? objGlobal.DeviceName : string.Empty;
        }
    }
}
