/*
 * Runs one account operation to completion for a caller that either blocks or awaits.
 * ThreadInterface or ThreadInterfaceAsync picks a port, builds an EVSOperations object, calls
 * LaunchThread and then polls the volatile THREAD_ENGINE_COMPLETE flag. LaunchThread sends Backup
 * and Restore jobs to the engine service as a TCP command built by BackupThread, and their
 * completion arrives later through Instance_MessageReceived or Instance_ServerStopped. Every other
 * operation type runs synchronously in ThreadMethod through EVS_API_EXECUTE. The three flags and
 * sEVSErrors are shared by the launching side, the TCP event handlers and the status getters, and
 * LaunchThread resets the flags before any work starts so each wait begins from an incomplete
 * state.
 */
#region"NameSpaces"

using Client.Utility;
using System;
using System.IO;
using Client.ClientEVSOperations;
using System.Web;
using IDComponent.BackupRestore;
using IDComponent.Connect;
using IDComponent.Utility;
using TalmeLin.Utility;
using Client;

using IDComponent;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows;
using TalmeLin.TCP;
using IDComponent.TCP;
using System.Threading;
#endregion "NameSpaces"

namespace Client.ClientEVSOperations
{
    public class ExecuteThread
    {        
        
        /// <summary>
        /// Set by ThreadMethod, by the TCP result or server-stopped handlers, or by LaunchThread's
        /// catch, and read by the polling loops on another thread. Marking it volatile makes each
        /// loop pass see a write made elsewhere.
        /// </summary>
        public volatile bool THREAD_ENGINE_COMPLETE;
        /// <summary>
        /// True when the last run failed. It is read only after the completion flag is true, and
        /// Instance_ServerStopped leaves it as LaunchThread reset it.
        /// </summary>
        private volatile bool THREAD_ENGINE_ERROR;
        /// <summary>
        /// Goes true in LaunchThread once the job has been started or run, and ThreadMethod clears
        /// it at its end. GetBackupThreadStatus reports it only while thrBackupEnum is non-null.
        /// </summary>
        private volatile bool THREAD_ENGINE_STATUS;
        /// <summary>
        /// JoinBackupThread waits on this task when it is non-null, and GetBackupThreadStatus
        /// returns false while it is null.
        /// </summary>
        public System.Threading.Tasks.Task thrBackupEnum;
        /// <summary>
        /// Taken from _cancelSource in the constructor, so it belongs to the same source that
        /// CancelSource exposes.
        /// </summary>
        private System.Threading.CancellationToken _cancelToken;        
        public System.Threading.CancellationTokenSource CancelSource
        {
            get { return _cancelSource; }
        }

        /// <summary>
        /// Error text passed back through GetError and the interface methods. ThreadMethod copies
        /// it from the EVS parameters and LaunchThread's catch sets it to the exception message.
        /// </summary>
        private String sEVSErrors = string.Empty;
        /// <summary>
        /// Holds the output log name copied from the GlobalOperation in ThreadMethod or
        /// QuotaThreadMethod, so a caller can find the file the operation wrote to.
        /// </summary>
        public string sOutData = "";
        public string sErrorData = "";
        /// <summary>
        /// Profile file names looked up from the application resources in the constructor and
        /// passed to every ReadUserProfile and ReadServerProfile call.
        /// </summary>
        private String IBWINSERVERINI = string.Empty, IBWINIDRIVEINI = string.Empty;
        private String ELMERAIDRIVE = string.Empty;
        private String IBCOMMON = string.Empty;
        /// <summary>
        /// Created once per instance, so every callback added through RegisterCancellationEvents
        /// stays registered on this single source for the life of the object.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancelSource = new System.Threading.CancellationTokenSource(); 
        public delegate void AuthListOutputHandler(string authlist);
        /// <summary>
        /// Raised by objExecute_AuthListOutputReceived with each auth list that the EVSOperations
        /// object reports.
        /// </summary>
        public event AuthListOutputHandler AuthListOutputReceived;

        public ExecuteThread()
        {
            // Resource lookups happen once here, and each later profile read reuses these strings
            // as file and section names.
            IBWINSERVERINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            ELMERAIDRIVE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            IBCOMMON = "IBCOMMON";
            _cancelToken = _cancelSource.Token;
        }

        #region "Public Members"
               
        #region "GetBackupThreadStatus"
        /// <summary>
        /// Gets the Backup Thread Status
        /// </summary>
        /// <returns>True if the thread was complete, False if not and also if exception occurs.</returns>
        public bool GetBackupThreadStatus()
        {
            try
            {
                if (thrBackupEnum != null)
                {
                    if (THREAD_ENGINE_STATUS)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region "GetError"
        /// <summary>
        /// Gets the Error  
        /// </summary>
        /// <param name="sErrors">Errors that will be retrieved on COMPLETION of EVS-API operation</param>
        /// <returns>True if the thread was terminated, False and errors will be retrieved if EVS-API operation returns.</returns>
        public bool GetError(ref String sErrors)
        {
            try
            {
                if (THREAD_ENGINE_COMPLETE)
                {
                    // When the flag is set the task is waited on before errors are read.
                    // JoinBackupThread returns false without blocking if thrBackupEnum is null.
                    JoinBackupThread();
                    if (!THREAD_ENGINE_ERROR)
                    {
                        sErrors = "";
                        return true;
                    }
                    else
                    {
                        sErrors = sEVSErrors;
                        return false;
                    }
                }
                else
                {
                    // A job still running counts as no error yet: the method returns true and
                    // leaves sErrors unchanged.
                    return true;
                }
            }
            catch
            {
                return false;
            }

        }
        #endregion

        #endregion

        #region "Private Members"

        #region "thread method"
        /// <summary>
        /// ThreadMethod
        /// </summary>
        /// <param name="strucSearch">Search parameters for BrowseFiles interface</param>
        private void ThreadMethod(EVSOperations objExecute, GlobalOperation objEngine, GlobalType.OperationTypes strucOptType, GlobalType.SearchMethods strucSearch, GlobalType.RenameDetail strucRename, object param = null)
        {
            String sTimeStampFile = "";
            String sSourcePath = string.Empty;
            // The timestamp file path is filled in here and passed on to the EVS parameters below.
            Util.CreateTimeStampFile(ref sTimeStampFile);
            sOutData = objEngine.sOutputLog;
            sErrorData = objEngine.sErrorLog;
            string sMirror = "";                      
            EVSGlobals objGlobal = new EVSGlobals();
            Util objUtil = new Util(objEngine.sLogPath, objEngine.sEXEPath);
            // The MIRROR value comes from the user's folder under IBCOMMON. Only the exact string
            // "0" marks the job as having no mirror path, and any other value, including an empty
            // one, leaves mirroring on.
            objUtil.ReadUserProfile(objEngine.sAppPath + IBCOMMON + "\\" + objEngine.sUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE, "MIRROR", ref sMirror);
            if (sMirror == "0")
            {
                objEngine.bNoMirrorPath = true;
            }
            else
            {
               objEngine.bNoMirrorPath = false;
            }
            
            // For accounts that are not rsync, a null or empty private key is replaced by
            // "DEFAULTACCOUNT" before the parameters are built. The same rule is applied again in
            // BackupThread.
            if (!UserDetails.GetUserDetailsObj().bIsRsyncUser)
            {
                if ((objEngine.sPvtKey == null) || (objEngine.sPvtKey == ""))
                    objEngine.sPvtKey = "DEFAULTACCOUNT";
            }

            objGlobal.IDRIVEAPPLICATION = objEngine.nPortable;
            objGlobal.sPortablePath = objEngine.sPortablePath;
            string syncUsername;
            string syncPassword;
            // Sync credentials are used only when sync is enabled for the user, nPortable is 2 and
            // the job is not a quota-size request. Otherwise the current user's name and password
            // are used with the source path unchanged.
            if (objUtil.IsSyncEnabled(objEngine.sUsername) && objEngine.nPortable == 2 && !strucOptType.getquotasize)
            {
                syncUsername = UserDetails.GetUserDetailsObj().sSyncUsername;
                syncPassword = UserDetails.GetUserDetailsObj().sSyncPassword;
                objGlobal.sPortablePath = objGlobal.sPortablePath.Replace("\\" + UserDetails.GetUserDetailsObj().sUsername + "\\", "\\" + UserDetails.GetUserDetailsObj().sSyncUsername + "\\");
                sSourcePath = objEngine.sSourcePath.Replace("\\" + UserDetails.GetUserDetailsObj().sUsername + "\\", "\\" + UserDetails.GetUserDetailsObj().sSyncUsername + "\\");
            }
            else
            {
                syncUsername = CurrentUserData.Username;
                syncPassword = CurrentUserData.Password;
                sSourcePath = objEngine.sSourcePath;
            }

            EVSAPIParameters objEVSAPIParameters = new EVSAPIParameters();
            objGlobal.DeviceId = objEngine.deviceID;
            if (objEngine.bIsLocalBackup)
            {
                objGlobal.DeviceName = objEngine.deviceID;
            }
            // Collects everything EVS_API_EXECUTE needs into one parameter object. The port is the
            // objEngine.sPortNum value that ThreadInterface set before launching.
            objEVSAPIParameters.IntialiseEVSAPIParameters(
                                        objGlobal, strucOptType, strucSearch, strucRename, syncUsername, syncPassword,
                                            objEngine.sTerminateFile, objEngine.sFilesFrom, sSourcePath,
                                             objEngine.sOutputLog, objEngine.sErrorLog, objEngine.sCancelFile,
                                             objEngine.sArgsFile, objEngine.sDestPath, objEngine.sLocalTemp, "",
                                             sEVSErrors, objEngine.sPvtKey, objEngine.nTotRetryCount,
                                             objEngine.GetProxyStatus(), 0, false, sTimeStampFile, "", objEngine.OpType, UserDetails.GetUserDetailsObj().bIsRsyncUser, objEngine.sPortNum, "", false, "0", objEngine.sSSLExeName, 0, objEngine.bIsLocalBackup, Util.CurrentUser(objEngine.sAppPath), objEngine.org_loc_restore, UtilDedup.Instance.IsDedupServer, UtilDedup.Instance.IsDedupUser, objEngine.IsImpersonationRequired, "",false,false, false);

            // On a dedup server the device name is replaced by the device ID after initialisation,
            // so the assignment made inside IntialiseEVSAPIParameters does not apply.
            if (UtilDedup.Instance.IsDedupServer)
                objEVSAPIParameters.DeviceName = objEngine.deviceID;

            // An empty device ID selects the overload without device arguments, and a non-empty
            // one passes the ID and the parameters' DeviceName. Both branches copy the EVS error
            // text and set the error flag from the call's return value.
            if (objEngine.deviceID == string.Empty)
            {
                if (objExecute.EVS_API_EXECUTE(objEVSAPIParameters, param))
                {
                    sEVSErrors = objEVSAPIParameters.sErrors;
                    THREAD_ENGINE_ERROR = false;
                }
                else
                {
                    sEVSErrors = objEVSAPIParameters.sErrors;
                    THREAD_ENGINE_ERROR = true;
                }

                // The comparison ignores case. Only these two key messages cause the StatusKey
                // read from the shared IBCOMMON profile and the trace line.
                if (sEVSErrors.ToLower() == "encryption verification failed" || sEVSErrors.ToLower() == "private encryption key should have minimum 4 characters")
                {
                    string sStatus = string.Empty;
                    objUtil.ReadUserProfile(objEngine.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "StatusKey", ref sStatus);
                    objUtil.Write_Trace("CreateNewLocation:Pvt Key Verification Failed");
                }
            }
            else
            {
                if (objExecute.EVS_API_EXECUTE(objEVSAPIParameters, string.Empty, objEngine.deviceID, string.Empty, objEVSAPIParameters.DeviceName, param))
                {
                    sEVSErrors = objEVSAPIParameters.sErrors;
                    THREAD_ENGINE_ERROR = false;
                }
                else
                {
                    sEVSErrors = objEVSAPIParameters.sErrors;
                    THREAD_ENGINE_ERROR = true;
                }

                if (sEVSErrors.ToLower() == "encryption verification failed" || sEVSErrors.ToLower() == "private encryption key should have minimum 4 characters")
                {
                    string sStatus = string.Empty;
                    objUtil.ReadUserProfile(objEngine.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "StatusKey", ref sStatus);
                    objUtil.Write_Trace("CreateNewLocation:Pvt Key Verification Failed");
                }
            }
            // Completion is set only after the error flag and text are stored, so a poller that
            // sees the completion flag also reads the final result. If EVS_API_EXECUTE throws,
            // these lines are skipped and LaunchThread's catch marks the job done instead.
            THREAD_ENGINE_COMPLETE = true;
            THREAD_ENGINE_STATUS = false;
        }
        #endregion

        #region LaunchThread
        /// <summary>
        /// LaunchThread
        /// </summary>
        /// <param name="strucSearch">Search parameters for BrowseFiles interface</param>
        private void LaunchThread(EVSOperations objExecute, GlobalOperation objEngine, GlobalType.OperationTypes strucOptType, GlobalType.SearchMethods strucSearch, GlobalType.RenameDetail strucRename, bool otherRestore, object param = null)
        {
            try
            {
                // Both flags are cleared first so the wait loop in the calling interface method
                // does not end on the result of a previous run.
                THREAD_ENGINE_COMPLETE = false;
                THREAD_ENGINE_ERROR = false;
                string sOpType = objEngine.OpType;

                EVSGlobals objGlobal = new EVSGlobals();
                // Backup and Restore return as soon as the command is sent, and their completion
                // comes through the TCP handlers. Every other type runs to its end on this thread.
                if (sOpType == "Backup" || sOpType == "Restore")
                {
                    BackupThread(objEngine, otherRestore, param);
                }
                else
                {
                    // When CancelSource is cancelled, "3" is appended to the job's terminate file
                    // under the profile's local temp folder. Each call adds one more registration
                    // on the same token.
                    RegisterCancellationEvents(() =>
                    {
                        System.IO.File.AppendAllText(CurrentUserData.AppPath + CurrentUserData.ProfileName + objEngine.sLocalTemp + objEngine.sTerminateFile, "3");
                    });
                    ThreadMethod(objExecute, objEngine, strucOptType, strucSearch, strucRename, null);
                }
                // The status flag is set once the job has been dispatched or run, unless this
                // EVSGlobals instance reports an abort or cancel.
                if (!objGlobal.OPER_ABORT && !objGlobal.OPER_CANCEL)
                {
                    THREAD_ENGINE_STATUS = true;
                }


            }
            catch (Exception ex)
            {
                GlobalOperation objOperation;
                objOperation = new GlobalOperation();
                Util objUtil = new Util(objOperation.sLogPath, objOperation.sEXEPath);
                objUtil.Write_Trace("Error in backup thread creation - " + ex.ToString());
                // The job ends failed with the exception's text, so the caller's wait returns.
                sEVSErrors = ex.Message;
                THREAD_ENGINE_ERROR = true;
                THREAD_ENGINE_COMPLETE = true;
            }
        }
        #endregion

        #region BackupThread
        /// <summary>
        /// Builds the backup/restore parameters and hands the command over to the engine service.
        /// </summary>
        private void BackupThread(GlobalOperation objEngine, bool otherRestore, object param = null)
        {
            // Copies the engine settings into StructParams, which CommandBuilder turns into the
            // command string sent to the engine service.
            IDComponent.BackupRestore.Backup objBackup = new IDComponent.BackupRestore.Backup();
            GlobalType.StructParams stParam = new GlobalType.StructParams();
            stParam.deviceId = objEngine.deviceID;
            stParam.sUsername = objEngine.sUsername;
            stParam.sPassword = objEngine.sPassword;
            stParam.sPvtKey = objEngine.sPvtKey;
            stParam.sSourcePath = objEngine.sSourcePath;
            stParam.sDestination = objEngine.sDestPath;
            stParam.nRetryCnt = objEngine.nTotRetryCount;
            stParam.sCLUTempPath = objEngine.sLocalTemp;
            stParam.sOpType = objEngine.OpType;
            stParam.OpName = objEngine.OpName;
            stParam.bProxy = objEngine.GetProxyStatus();
            stParam.sCLUCloseFile = objEngine.sTerminateFile;
            stParam.sAppDataPath = objEngine.sLogPath;
            stParam.sExePath = objEngine.sEXEPath;
            stParam.sVSSTemp = objEngine.sVSSTempPath;
            stParam.sBWFile = objEngine.sBWfile;
            // The resource "Id" must convert to an Int16 string. Otherwise short.Parse throws, and
            // LaunchThread's catch ends the job as failed.
            stParam.nAppID = short.Parse(Util.ConvertToType("int16", IDComponent.AppResource.ResourceDictionary.Resources.GetResource("Id")));
            stParam.sPortablePath = objEngine.sPortablePath;
            stParam.sSessionFile = objEngine.sSessionFile;
            stParam.bRsync = UserDetails.GetUserDetailsObj().bIsRsyncUser;
            // A dedup server always uses port 443, and every other account uses the port that
            // ThreadInterface stored on objEngine.
            stParam.sPortNum = UtilDedup.Instance.IsDedupServer ? "443" : objEngine.sPortNum;
            stParam.sBksetFile = objEngine.sBkpsetFile;
            stParam.sCuttoffTime = "";
            stParam.sRestoreVersion = objEngine.sRestoreVersion;
            stParam.bIsLocalBackup = objEngine.bIsLocalBackup;
            stParam.IsMappedDriveBackup = objEngine.IsMappedDriveBackup;
            stParam.IsImpersonationRequired = objEngine.IsImpersonationRequired;
            stParam.sProfileUser = Util.CurrentUser(stParam.sAppDataPath);
            stParam.isTrashRestore = objEngine.isTrashRestore;
            stParam.IsSnapshotRestore = objEngine.IsSnapShotRestore;
            stParam.org_loc_restore = objEngine.org_loc_restore;
            stParam.IsDedupServer = UtilDedup.Instance.IsDedupServerUser(objEngine.sUsername);
            stParam.IsDedupUser = UtilDedup.Instance.IsDedupUser;
            stParam.DeviceName = objEngine.deviceID;
            stParam.bMultiEngine = objEngine.IsMultiEngineBackup;

            // For a snapshot restore, param must be a GlobalType.SnapshotDetail. Another type
            // throws on the cast, and LaunchThread's catch then ends the job as failed. Both dates
            // travel as the string form of Util.DatetimeToLong.
            if (param != null && stParam.IsSnapshotRestore)
            {
                GlobalType.SnapshotDetail objSnapshot = (GlobalType.SnapshotDetail)param;
                stParam.StartDate = Convert.ToString(Util.DatetimeToLong(objSnapshot.startDate));
                stParam.EndDate = Convert.ToString(Util.DatetimeToLong(objSnapshot.endDate));
            }

            GlobalOperation objOperation = new GlobalOperation();
            string sEncryption = string.Empty;
            Util objUtil = new Util(objOperation.sLogPath, objOperation.sEXEPath);
            string sMirror = string.Empty;
            objUtil.ReadUserProfile(objEngine.sAppPath + IBCOMMON + "\\" + objEngine.sUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE, "MIRROR", ref sMirror);
            if (sMirror == "0")
            {
                stParam.bNoMirrorTrf = true;
            }
            else
            {
                stParam.bNoMirrorTrf = false;
            }

            // Application IDs 2 and 3 and local backups always run multi-engine, whatever
            // IsMultiEngineBackup was.
            if (stParam.nAppID == 2 || stParam.nAppID == 3 || stParam.bIsLocalBackup)
            {
                stParam.bMultiEngine = true;
            }

            // The encrypted-storage flag is written on the shared UserDetails object and then
            // copied into the parameters. Only an ENCON value of "1" for an rsync user sets it,
            // and every other case clears it.
            if (UserDetails.GetUserDetailsObj().bIsRsyncUser)
            {
                objUtil.ReadUserProfile(objOperation.sLogPath + IBCOMMON + "\\" + objOperation.sUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE, "ENCON", ref sEncryption);
                if (sEncryption == "1")
                {
                    UserDetails.GetUserDetailsObj().bRsyncEncStorage = true;
                }
                else
                {
                    UserDetails.GetUserDetailsObj().bRsyncEncStorage = false;
                }
            }
            else
            {
                UserDetails.GetUserDetailsObj().bRsyncEncStorage = false;
            }
            stParam.bRsyncEncStorage = UserDetails.GetUserDetailsObj().bRsyncEncStorage;

            // Mirror transfer for a non-snapshot restore started with otherRestore uses the
            // engine's no-mirror setting only for trash restores on an optimized DB, and is false
            // otherwise. All other jobs take the engine's setting directly.
            if (otherRestore && !stParam.IsSnapshotRestore)
            {
                if (stParam.isTrashRestore && UserDetails.IsOptimizedDB)
                {
                    stParam.bNoMirrorTrf = objEngine.bNoMirrorPath;
                }
                else
                {
                    stParam.bNoMirrorTrf = false;
                }
            }
            else
            {
                stParam.bNoMirrorTrf = objEngine.bNoMirrorPath;
            }

            // Local backups never use no-mirror transfer, and this overrides the choices above.
            if (stParam.bIsLocalBackup)
            {
                stParam.bNoMirrorTrf = false;
            }
            stParam.sNoMirrorPath = objEngine.sNoMirrorPath;

            if (!stParam.bRsync)
            {
                if ((objEngine.sPvtKey == null) || (objEngine.sPvtKey == ""))
                    objEngine.sPvtKey = "DEFAULTACCOUNT";
            }
            stParam.sPvtKey = objEngine.sPvtKey;
            // The backup set name is sent with the command so the service can tell jobs apart.
            stParam.sBksetName = objUtil.GetBackupSetName(stParam.sUsername, stParam.sBksetFile);
            objBackup.TotBackedupSize = 0;

            // The command string is built from the completed StructParams, so any parameter change
            // must come before this line.
            string sCommand = new CommandBuilder(stParam).ToString();
            // Both handlers are subscribed before the command is sent, so a result that arrives at
            // once is not missed. Each handler removes only itself when it fires.
            TCPClientWrapper.Instance.MessageReceived += Instance_MessageReceived;
            TCPClientWrapper.Instance.ServerStopped += Instance_ServerStopped;
            // Backup sends its command and returns. Restore sends the same command with the
            // Restore code. In both cases the caller then waits for the completion flag.
            if (stParam.sOpType == "Backup")
            {
                TCPClientOperations.Instance.SendMessage(new ApplicationCommand("MAINUI", ApplicationCommands.Backup, sCommand, Process.GetCurrentProcess().Id, Environment.UserName, stParam.sBksetName));
                return;
            }
            if (stParam.sOpType == "Restore")
            {
                TCPClientOperations.Instance.SendMessage(new ApplicationCommand("MAINUI", ApplicationCommands.Restore, sCommand, Process.GetCurrentProcess().Id, Environment.UserName, stParam.sBksetName));
            }
        }

        private void Instance_ServerStopped(object sender, EventArgs e)
        {
            // A stopped server ends the wait without a result message, so the error flag stays
            // false from LaunchThread's reset.
            THREAD_ENGINE_COMPLETE = true;
            // Unsubscribing here stops this instance from reacting to a later stop on the shared
            // TCPClientWrapper.
            TCPClientWrapper.Instance.ServerStopped -= Instance_ServerStopped;
        }

        private void Instance_MessageReceived(object sender, TCPMessage message)
        {
            // Messages that are not a Result of type BackupRestoreResult are ignored and leave the
            // handler subscribed.
            if (message.Type == MessageType.Result && message is BackupRestoreResult)
            {
                BackupRestoreResult objResult = message as BackupRestoreResult;
                // A true Result is a finished job, so the error flag is its opposite.
                THREAD_ENGINE_ERROR = !objResult.Result;
                THREAD_ENGINE_COMPLETE = true;
                // Unsubscribed after the first matching result, so a later job's result does not
                // change this instance's flags.
                TCPClientWrapper.Instance.MessageReceived -= Instance_MessageReceived;
                TCPServer.WriteLog("Execute Thread recieved backuprestoreresult");
            }
        }
        #endregion

       #region "Thread-API Interface Members"
       #region "interface method"
       /// <summary>
       /// Interface method between Views and the Winexe
       /// </summary>
       /// <param name="strucSearch">Search parameters for BrowseFiles interface</param>
       /// <param name="sErrors">Errors that will be retrieved on COMPLETION of EVS-API operation</param>
        /// <returns>True will be returned on Successful completion of EVS-API operation, False on FAILURE and "sErrors" contains actual error from EVS-API.</returns>
        /// 
       public bool ThreadInterface(Client.Utility.GlobalOperation objEngine, GlobalType.SearchMethods strucSearch, GlobalType.RenameDetail strucRename,
           ref String sErrors, bool otherRestore = false, object param = null)
       {

           #region "Local Vars"
           String sSSLBool = string.Empty;
           Util objUtil = new Util(objEngine.sLogPath, objEngine.sEXEPath);
           GlobalType.OperationTypes opStruct = new GlobalType.OperationTypes();

           #endregion

           #region "NON-EVSINTERFACE"
           // The port starts at "443". Rsync users keep 443 unless sSSLExeName is null or empty,
           // which gives 65367, and private-cloud users take the port from GetServerPortNumber,
           // which overrides both.
           sSSLBool = "443";
           if (UserDetails.GetUserDetailsObj().bIsRsyncUser)
           {
               objUtil.ReadUserProfile(objEngine.sAppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "SSL_Enabled", ref sSSLBool);
               sSSLBool = "1";
               if (sSSLBool == "1" || sSSLBool == "")
               {
                   sSSLBool = "443";
               }
               else
               {
                   sSSLBool = "65367";
               }

               if (String.IsNullOrEmpty(objEngine.sSSLExeName))
                   sSSLBool = "65367";

           }

           if (UserDetails.GetUserDetailsObj().bPrivateCloud)
           {
               sSSLBool = objUtil.GetServerPortNumber(objEngine.sUsername);
           }
           // Stored on objEngine so ThreadMethod and BackupThread read the same port value.
           objEngine.sPortNum = sSSLBool;


           EVSOperations objExecute = new EVSOperations(objEngine.sLogPath, objEngine.sEXEPath, UserDetails.GetUserDetailsObj().bIsRsyncUser);
           // Auth lists from the EVS operation are forwarded to this class's
           // AuthListOutputReceived while the job runs. The handler is removed again after the
           // wait.
           objExecute.AuthListOutputReceived += objExecute_AuthListOutputReceived;

           try
           {
               objExecute.InitializeOpStruct(objEngine.OpType, ref opStruct);
               // Starts the job. For anything other than Backup and Restore this call only returns
               // after ThreadMethod has finished.
               LaunchThread(objExecute, objEngine, opStruct, strucSearch, strucRename, otherRestore, param);

               int j = 0;
               // The wait ends when the completion flag is set. ThreadMethod sets it for direct
               // jobs, the result or server-stopped handlers set it for engine jobs, and
               // LaunchThread's catch sets it when the launch throws. If nothing sets it, this
               // loop never returns.
               while (!THREAD_ENGINE_COMPLETE)
               {
                   j++;
                   // The flag is checked every 2 ms, and this thread stays blocked for the whole
                   // job.
                   System.Threading.Thread.Sleep(2);
                   if (j % 20 == 0)
                       j = 0;
               }

               objExecute.AuthListOutputReceived -= objExecute_AuthListOutputReceived;
               // Waits on thrBackupEnum when it is set, so the result is read only after that task
               // ends.
               JoinBackupThread();

               // Success needs both no error flag and an empty error text. For example, a run
               // whose flag is false but which left "encryption verification failed" in sEVSErrors
               // still returns false.
               if (!THREAD_ENGINE_ERROR && sEVSErrors == "")
               {
                   sErrors = "";
                   return true;
               }
               else
               {
                   sErrors = sEVSErrors;
                   return false;
               }
           }
           catch (Exception ex)
           {
               // An exception from InitializeOpStruct or the wait returns false with the full
               // exception text rather than the EVS message.
               sErrors = ex.ToString();
               return false;
           }

           #endregion
       } 
       #endregion


        #region "Async Thread-API interface  method"
        /// <summary>
        /// Interface method between Views and the Winexe
        /// </summary>
        /// <param name="strucSearch">Search parameters for BrowseFiles interface</param>
        /// <returns>Result holding whether the EVS-API operation succeeded and the actual error from EVS-API.</returns>

        public async Task<TaskResults> ThreadInterfaceAsync(Client.Utility.GlobalOperation objEngine, GlobalType.SearchMethods strucSearch, GlobalType.RenameDetail strucRename, bool otherRestore = false, object param = null)
        {
            // Declared without new and filled field by field before each return. This compiles
            // only because TaskResults is a struct.
            TaskResults results;
            String sSSLBool = string.Empty;

            Util objUtil = new Util(objEngine.sLogPath, objEngine.sEXEPath);
            GlobalType.OperationTypes opStruct = new GlobalType.OperationTypes();



            #region "NON-EVSINTERFACE"
            // Uses the same port rules as ThreadInterface.
            sSSLBool = "443";
            if (UserDetails.GetUserDetailsObj().bIsRsyncUser)
            {
                objUtil.ReadUserProfile(objEngine.sAppPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "SSL_Enabled", ref sSSLBool);
                sSSLBool = "1";
                if (sSSLBool == "1" || sSSLBool == "")
                {
                    sSSLBool = "443";
                }
                else
                {
                    sSSLBool = "65367";
                }

                if (String.IsNullOrEmpty(objEngine.sSSLExeName))
                    sSSLBool = "65367";

            }

            if (UserDetails.GetUserDetailsObj().bPrivateCloud)
            {
                sSSLBool = objUtil.GetServerPortNumber(objEngine.sUsername);
            }
            objEngine.sPortNum = sSSLBool;


            EVSOperations objExecute = new EVSOperations(objEngine.sLogPath, objEngine.sEXEPath, UserDetails.GetUserDetailsObj().bIsRsyncUser);
            objExecute.AuthListOutputReceived += objExecute_AuthListOutputReceived;

            try
            {
                objExecute.InitializeOpStruct(objEngine.OpType, ref opStruct);
                LaunchThread(objExecute, objEngine, opStruct, strucSearch, strucRename, otherRestore, param);
                
                // Polls every 25 ms without blocking the calling thread. Unlike ThreadInterface,
                // this method does not call JoinBackupThread afterwards.
                while(!THREAD_ENGINE_COMPLETE)
                {
                    await Task.Delay(25);
                }                               

                objExecute.AuthListOutputReceived -= objExecute_AuthListOutputReceived;
                   
           

                // Same success rule as ThreadInterface: no error flag and empty error text. The
                // error text is returned in both cases.
                if (!THREAD_ENGINE_ERROR && sEVSErrors == "")
                {
                    results.isExecuted = true;
                    results.errors = sEVSErrors;
                    return results;
                }
                else
                {
                    results.isExecuted = false;
                    results.errors = sEVSErrors;
                    return results;
                }
            }
            catch (Exception ex)
            {
                results.isExecuted = false;
                results.errors = ex.ToString();
                return results;
            }

            #endregion
        }
        #endregion

        #region "interface method"
        /// <summary>
        /// Sends the Quota Requests
        /// </summary>
        /// <param name="objEngine"></param>
        /// <param name="objUtil"></param>
        /// <param name="bProxy"></param>
        private void QuotaThreadMethod(Client.Utility.GlobalOperation objEngine, IDComponent.Utility.Util objUtil, bool bProxy)
        {
            String sServerAddress = string.Empty;
            string sPort = string.Empty;
            string sPostData = string.Empty;
            string sOutput = string.Empty;
            HttpConnect objConnect = new HttpConnect(objEngine.sLogPath, objEngine.sEXEPath);
            Parser objParser = new Parser();
            AttributeDetails objAttributes = new AttributeDetails();

            string sOpType = objEngine.OpType;

            string sDCType = string.Empty;
            try
            {
                // The DATACENTERTYPE value is compared without regard to case. LOCALPRIVATECLOUD
                // reads the QUOTASERVERIP entry, and any other or empty value reads QUOTASERVER.
                objUtil.ReadUserProfile(objEngine.sLogPath + IBCOMMON + "\\" + objEngine.sUsername.Trim() + "\\", IBWINSERVERINI, ELMERAIDRIVE, "DATACENTERTYPE", ref sDCType);
                if (!String.IsNullOrEmpty(sDCType) && sDCType.ToUpper() == "LOCALPRIVATECLOUD")
                {
                    objUtil.ReadServerProfile(objEngine.sLogPath + IBCOMMON + "\\", IBWINSERVERINI, ELMERAIDRIVE, "QUOTASERVERIP", objEngine.sUsername.Trim(), objEngine.sPassword.Trim(), ref sServerAddress);
                }
                else
                {
                    objUtil.ReadServerProfile(objEngine.sLogPath + IBCOMMON + "\\", IBWINSERVERINI, ELMERAIDRIVE, "QUOTASERVER", objEngine.sUsername.Trim(), objEngine.sPassword.Trim(), ref sServerAddress);
                }
                // A non-empty WEBPORT is appended as ":port". For example, a server value "host"
                // and port "8080" give "host:8080".
                objUtil.ReadServerProfile(objEngine.sLogPath + IBCOMMON + "\\", IBWINSERVERINI, ELMERAIDRIVE, "WEBPORT", objEngine.sUsername.Trim(), objEngine.sPassword.Trim(), ref sPort);
                if (!string.IsNullOrEmpty(sPort))
                {
                    sServerAddress = sServerAddress + ":" + sPort;
                }

                // The REST path depends on the operation type. An unrecognised type gives an empty
                // path.
                string sRESTAPIName = GetRESRAPIName(sOpType);
                HttpConnect objHTTPConnect = new HttpConnect(objEngine.sLogPath, objEngine.sEXEPath);
                objHTTPConnect.AuthListOutputReceived += new HttpConnect.AuthListOutputHandler(httpConnect_AuthListOutputReceived);
                // The user name and password are trimmed and URL-encoded into a form body that
                // matches the content type passed to ExecutePost.
                sPostData = "uid=" + HttpUtility.UrlEncode(objEngine.sUsername.Trim()) + "&pwd=" + HttpUtility.UrlEncode(objEngine.sPassword.Trim());
                objConnect.ExecutePost(sServerAddress, sRESTAPIName, sPostData, bProxy, "POST", out sOutput, "application/x-www-form-urlencoded");
                sOutData = objEngine.sOutputLog;

                // The server response is written as UTF-8 to the output log file in the local temp
                // folder before completion is signalled.
                objUtil.WriteintoUTF8file(objEngine.sAppPath + "\\" + objEngine.sLocalTemp + "\\", sOutData, sOutput, true);
                THREAD_ENGINE_COMPLETE = true;
            }
            catch (Exception ex)
            {

            }

        }
        private void httpConnect_AuthListOutputReceived(string authlist)
        {
        }

        /// <summary>
        /// Maps an operation type to its REST path. For example, "getquota" gives
        /// "/evs/getAccountQuota?", and "updatenicname" gives a path with no trailing "?". The
        /// match is case-sensitive, so "GetQuota" gives an empty string.
        /// </summary>
        private string GetRESRAPIName(string sOptType)
        {
            string sRESTAPIName = string.Empty;
            try
            {
                switch (sOptType)
                {
                    case "getquota":
                        sRESTAPIName = "/evs/getAccountQuota?";
                        break;
                    case "getdevicelist":
                        sRESTAPIName = "/evs/listDevices?";
                        break;
                    case "createbucket":
                        sRESTAPIName = "/evs/createBucket?";
                        break;
                    case "updatenicname":
                        sRESTAPIName = "/evs/updateNickname";
                        break;
                }
                return sRESTAPIName;
            }
            catch (Exception ex)
            {
                return sRESTAPIName;
            }
        }
        #endregion "interface method"
        #endregion

        #region HelperMethods
        /// <summary>
        /// Triggers the event when list output will is availble from evs authlist
        /// </summary>
        /// <param name="authlist"></param>
        public void objExecute_AuthListOutputReceived(string authlist)
                {
                    // Passes the auth list through only when at least one subscriber is attached.
                    if (AuthListOutputReceived != null)
                        AuthListOutputReceived(authlist);
                }

        /// <summary>
        /// Registers the cancelsource token.
        /// </summary>
        /// <param name="parameter"></param>
        public void RegisterCancellationEvents(Action parameter)
        {
            // If CancelSource is already cancelled, the token runs the callback at once on this
            // thread instead of storing it.
            _cancelSource.Token.Register(parameter);
        }

        /// <summary>
        /// Join the Backup to the Thread.
        /// </summary>
        private bool JoinBackupThread()
        {
            try
            {
                if(thrBackupEnum != null)
                {
                    // Blocks until the task ends. If the task faulted or was cancelled, Wait
                    // throws, the catch returns false, and the exception is not passed on.
                    thrBackupEnum.Wait();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch { return false; }
        }

        #endregion

        #endregion
    }
}
