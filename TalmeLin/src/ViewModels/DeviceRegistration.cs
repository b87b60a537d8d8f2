/*
 * Finds or creates this computer's server-side backup location through CreateNewBucket_API, and
 * keeps the local computer name in step with the server nickname. GetDeviceList fetches the
 * account's device list. When the list is null it hands off to LinkComputer. When no desktop
 * bucket exists, or the stored device ID is not in the list, it calls RequestForNewBucket, which
 * creates a bucket, appends it to the caller's list and announces the default backup set over TCP.
 * Outcomes reach views only through the static events: BucketCreationComleted after every creation
 * attempt and ShowPvtKeyView on a private-key failure. GetDeviceList's finally block then copies a
 * differing server nickname into local settings.
 */
using Client.Utility;
using IDComponent;
using IDComponent.BackupRestore;
using IDComponent.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using TalmeLin.Utility;
using TalmeLin.EVSOperations;
using IDComponent.Deduplication.Indexing;
using IDComponent.MFTEnumeration;
using IDComponent.TCP;

namespace TalmeLin.ViewModels
{
    public class DeviceRegistration
    {
        /// <summary>
        /// Paths and the profile name are copied from CurrentUserData once, in the constructor, so
        /// later changes there are not seen by this instance.
        /// </summary>
        string AppPath = string.Empty, ExePath = string.Empty, ProfileName = string.Empty;
        GlobalOperation GlobalOp;
        Util objUtil;

        /// <summary>
        /// INI file, section and folder names that are combined into the profile paths passed to
        /// ReadUserProfile.
        /// </summary>
        private string IBWINSERVERINI = string.Empty, IBWINIDRIVEINI = string.Empty, IBACKUPIDRIVE = string.Empty, IBCOMMON = string.Empty;

        private string DEFAULT_BKPSET = "Default BackupSet";

        public DeviceRegistration()
        {
            AppPath = CurrentUserData.AppPath;
            ExePath = CurrentUserData.ExePath;
            ProfileName = CurrentUserData.ProfileName;
            IBWINSERVERINI = ClientConstants.IBWINSERVERINI;
            IBWINIDRIVEINI = ClientConstants.IBWINIDRIVEINI;
            IBACKUPIDRIVE = ClientConstants.IBACKUPIDRIVE;            
            IBCOMMON = "IBCOMMON";
            GlobalOp = new GlobalOperation();
            objUtil = new Util(AppPath, ExePath);
        }

        /// <summary>
        /// Static, so handlers attached here serve every instance; RaiseAdoptPCEvent reads the
        /// handler's return value as whether adoption succeeded.
        /// </summary>
        public static event LaunchAdoptPCHandler LaunchAdoptPCWindow;
        public delegate bool LaunchAdoptPCHandler(List<ComboBoxItemDeviceID> deviceIDs);

        public static event ShowPvtEncViewHandler ShowPvtKeyView;

        public static event ShowPvtEncViewHandler BucketCreationComleted;
        
        /// <summary>
        /// Handler exceptions are logged, not rethrown. This runs from RequestForNewBucket's
        /// finally block, where a throw would replace that method's return value or its original
        /// exception.
        /// </summary>
        private void RaiseOnBuckeCreation()
        {
            try
            {
                if (BucketCreationComleted != null)
                {
                    BucketCreationComleted();
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace(objUtil.FormatExceptionData(ex));
            }
        }        

        /// <summary>
        /// async void: callers cannot await completion. IsUserChanged forces the dedup index
        /// refresh below even when a FileIndexNumber is already stored.
        /// </summary>
        public async void GetDeviceList(LoginProcess.ReadWriteLoginDetails readWriteLogin, bool IsUserChanged)
        {
            List<ComboBoxItemDeviceID> deviceIDNodes = new List<ComboBoxItemDeviceID>();

            try
            {
                bool isDeviceAdoptionRequired = false;                

                RestorePCDetails deviceDetails = new RestorePCDetails(AuthListType.OnlineTreeview);

                Thread.Sleep(100);
                var info = await deviceDetails.GetDeviceList();
                string deviceId = string.Empty;
                string serverRoot = string.Empty;

                // LinkComputer is not awaited, so the return runs once LinkComputer reaches its
                // first await. The finally block still runs, but deviceIDNodes is still empty, so
                // its nickname loop does nothing.
                if (info == null)
                {
                    LinkComputer(deviceDetails);
                    return;
                }
                deviceIDNodes = info.ToList();

                // With no desktop bucket in the list, one is created immediately and its ID is
                // appended to deviceIDNodes by RequestForNewBucket.
                if (deviceIDNodes.Where(item => item.IsDesktopBucket).Count() == 0)
                {                                        
                    deviceId = RequestForNewBucket(deviceIDNodes, GlobalOp);
                }
                else
                {
                    // Adoption is needed when no device ID is stored or the stored ID matches none
                    // of the listed devices, e.g. stored ID X while the list holds only Y and Z.
                    readWriteLogin.ReWriteDeviceId(ref deviceId, ref serverRoot);
                    if (string.IsNullOrEmpty(deviceId) || deviceIDNodes.All(item => item.DeviceID != deviceId))
                    {
                        isDeviceAdoptionRequired = true;
                    }
                }

                var fileIndexNumber = string.Empty;
                objUtil.ReadUserProfile(objUtil.APPDATA_PATH + objUtil.IBCOMMON + "\\" + CurrentUserData.Username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "FileIndexNumber", ref fileIndexNumber);

                // On a dedup server, a user switch or a missing FileIndexNumber triggers a
                // users-info update both over TCP and locally, then finds and saves the last index
                // for the current user.
                if (UtilDedup.Instance.IsDedupServer)
                {
                    if (IsUserChanged || string.IsNullOrEmpty(fileIndexNumber))
                    {
                        TCPClientWrapper.Instance.SendMessage(new UpdateUsersInfoCommand());
                        UtilDedup.Instance.UpdateUsersInfo();
                        var lastIndexFinder = new LastIndexFinder();
                        lastIndexFinder.FindLastIndexAndSave(CurrentUserData.Username);
                    }
                }

                if (isDeviceAdoptionRequired)
                {
                    // After creation, deviceId and serverRoot are reread from the profile's
                    // DeviceId and ServerRoot keys.
                    deviceId = RequestForNewBucket(deviceIDNodes, GlobalOp);
                    objUtil.ReadUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "DeviceId", ref deviceId);
                    
                    objUtil.ReadUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ServerRoot", ref serverRoot);
                    isDeviceAdoptionRequired = false;
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("exception in deviceid " + ex.Message);
            }
            finally
            {
                // Runs whatever happened above. It looks for the listed device whose ID equals the
                // locally stored one. If that device's nickname differs from the stored computer
                // name ignoring case ('Office-PC' and 'office-pc' count as equal), the nickname is
                // pushed to local settings, the TCP service, the local DB XML and the
                // remote-manage settings. The loop stops at the first match.
                var tempDeviceId = objUtil.GetDeviceInfo(GlobalOp.sUsername).DeviceID;// using deviceid
                string serverComputerName = objUtil.GetCompName(GlobalOp.sUsername);
                foreach (var item in deviceIDNodes)
                {
                    if (tempDeviceId == item.DeviceID && serverComputerName.ToLowerInvariant() != item.NickName.ToLowerInvariant())
                    {
                        objUtil.SetCompName(GlobalOp.sUsername, item.NickName, false);
                        TCPClientWrapper.Instance.SendMessage(new UpdateNickName(GlobalOp.sUsername, item.NickName, string.Empty));
                        var commonPath = objUtil.GetPortablePath(objUtil.APPDATA_PATH) + GlobalOp.sUsername + "\\";
                        objUtil.UpdateMPCNameInLocalDBXML(objUtil.GetDeviceInfo(GlobalOp.sUsername).ServerRoot, commonPath,  GlobalOp.sUsername, item.NickName);
                        TCPClientWrapper.Instance.SendMessage(new RemoteManageSettingsCommand(GlobalOp.sUsername, Util.GetCurrentProfilename(),
                            string.Empty, string.Empty, string.Empty, true));
                        objUtil.Write_Trace("Changed MPCName from " + serverComputerName + " to " + item.NickName + " in settings");
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Used when the first device-list fetch returned null. It fetches again and creates a
        /// bucket when the list is empty; otherwise it sends REMOTE_MANAGE_ENABLE_BACKUP for the
        /// default backup set before creating one. It builds its own GlobalOperation, and a Util
        /// rooted at the log path, instead of using the fields, while errors are still traced
        /// through the field objUtil.
        /// </summary>
        public async void LinkComputer(RestorePCDetails deviceDetails)
        {
            List<ComboBoxItemDeviceID> deviceIDNodes = new List<ComboBoxItemDeviceID>();
            GlobalOperation GlobalOp = new GlobalOperation();
            Util utility = new Util(GlobalOp.sLogPath, GlobalOp.sEXEPath);
            string deviceId = string.Empty;

            try
            {
                var info = await deviceDetails.GetDeviceList();
                if (info != null)
                {
                    deviceIDNodes = info.ToList();
                    if (deviceIDNodes.Count == 0)
                    {
                        deviceId = RequestForNewBucket(deviceIDNodes, GlobalOp);
                        return;
                    }
                    else
                    {
                        TCPClientWrapper.Instance.SendMessage(new TCPCommand(IDComponent.TCP.Commands.REMOTE_MANAGE_ENABLE_BACKUP, DEFAULT_BKPSET));
                        deviceId = RequestForNewBucket(deviceIDNodes, GlobalOp);                        
                    }
                    // After creation the list is fetched again and deviceId is reread from the
                    // profile's DeviceId key.
                    info = await deviceDetails.GetDeviceList();
                    utility.ReadUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "DeviceId", ref deviceId);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in LoginBase.LinkComputer: " + ex.Message.ToString());
            }
        }
        
        /// <summary>
        /// Creates a bucket named with the stored computer name and the OS type. On success the
        /// wrapped device ID is appended to the caller's list, so the caller's deviceIDNodes
        /// changes, and that ID is returned; otherwise the result is an empty string. Exceptions
        /// are traced and rethrown, and the finally block raises BucketCreationComleted in every
        /// case.
        /// </summary>
        private string RequestForNewBucket(List<ComboBoxItemDeviceID> deviceIDNodes, GlobalOperation GlobalOp)
        {
            try
            {                
                string OSType = Util.GetOperatingSystem();
                var computerName = objUtil.GetCompName(GlobalOp.sUsername);
                BucketManagement bm = new BucketManagement(Environment.UserName);
                BucketInfo bucketInfo;
                string sDeviceId = string.Empty;
                BucketCreationError error;
                if (bm.CreateNewBucket_API(GlobalOp.sUsername, computerName, OSType, GlobalOp.sprofilename, out bucketInfo, out error))
                {
                    //Device id = 5c0b+bucketInfo.Device_ID+4b5z
                    sDeviceId = "5c0b" + bucketInfo.DeviceId + "4b5z";
                    deviceIDNodes.Add(new ComboBoxItemDeviceID() { NickName = bucketInfo.NickName, DeviceID = sDeviceId });
                    TCPClient client = TCPClientWrapper.Instance;
                    // Tells the TCP service that the default backup set was added, tagged with the
                    // current profile name stripped of special characters.
                    BackupSetContentChanged bckSetContentChangedMsg = new
                        BackupSetContentChanged(GlobalOp.sUsername, ViewModelUtility.DefaultBackupSetName, false,
                        BackupSetChangeType.DEFAULT_BACKUPSET_ADDED, new List<string>(),
                        string.Empty, EnumRequestSource.BACKUP_TRIGGER);
                    bckSetContentChangedMsg.ProfileName = Util.StripSpecialChars(Util.GetCurrentProfilename());
                    client.SendMessage(bckSetContentChangedMsg);
                }
                // error is checked separately from the return value. PVT_KEY_FAILED raises
                // ShowPvtKeyView; any other failure only leaves the empty ID.
                if (error == BucketCreationError.PVT_KEY_FAILED)
                {
                    // These locals hide the fields of the same names. IBWINSERVERINI here holds a
                    // folder under the log path, not an INI name.
                    string IBACKUPIDRIVE = ClientConstants.IBACKUPIDRIVE;
                    string IBWINSERVERINI = GlobalOp.sLogPath + IBCOMMON + "\\";
                    string retrieveKey = string.Empty;
                    objUtil.ReadUserProfile(IBWINSERVERINI, IBWINIDRIVEINI, IBACKUPIDRIVE, "StatusKey", ref retrieveKey);
                    objUtil.Write_Trace("CreateNewLocation:Pvt Key Verification Failed");
                    RaiseShowPvtKeyView();
                }
                return sDeviceId;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in RequestForNewBucket: " + ex.Message);
                throw;
            }
            finally
            {
                RaiseOnBuckeCreation();
            }
        }

        /// <summary>
        /// Does nothing when no view has subscribed.
        /// </summary>
        private void RaiseShowPvtKeyView()
        {
            if (ShowPvtKeyView != null)
            {
                ShowPvtKeyView();
            }
        }

        /// <summary>
        /// Returns false when no window handler is attached, so that case counts as a failed
        /// adoption.
        /// </summary>
        private bool RaiseAdoptPCEvent(List<ComboBoxItemDeviceID> deviceIDs)
        {
            bool adoptionSuccess = false;
            if (LaunchAdoptPCWindow != null)
            {
                adoptionSuccess = LaunchAdoptPCWindow(deviceIDs);
            }
            return adoptionSuccess;
        }
    }
}
