/*
 * Drives the step where the user either registers this computer as a new backup device or takes
 * over an existing device's backups. Both commands set isAdoptionSelected. CreateLocation then
 * runs the server call on a background task, and LocationCreated runs as its continuation.
 * LocationCreated reads the same flag and the returned BucketCreationError to pick the next view
 * from AdoptVMRepository. View switches and the private-key prompt are raised as events that
 * AdoptPCWindowViewModel handles, and replacing a device can instead stop early at
 * AdoptPCReplaceViewModel.
 */
namespace TalmeLin.ViewModels.AdoptPC
{
    using IDComponent;
    using IDComponent.BackupRestore;
    using IDComponent.TCP;
    using IDComponent.Utility;
    using IxteZo.AdoptPC;
    using TalmeLin.BaseViewModels;
    using TalmeLin.Commands;
    using System;
    using System.Threading.Tasks;
    using System.Windows;

    public class AdoptPCViewModel : BaseViewModel, IAdoptViewModel
    {
        #region Private Member  
        /// <summary>
        /// Records which path the last command took. It is read again after the background work
        /// finishes, so it must be set before CreateLocation is called.
        /// </summary>
        bool isAdoptionSelected = false;
        private AdoptPCModel _modelObj;
        private AdoptHeaderViewModel _headerVM;
        private RelayCommand _addNewDevice;
        private RelayCommand<ComboBoxItemDeviceID> _continueCommand;
        #endregion

        #region Events  

        public event ChangeViewEventHandler ChangeView;
        public event CloseWindowEventHandler CloseWindow;
        public event ShowPvtKeyViewHandler ShowPvtKeyViewFromAdopt;

        #endregion

        #region Properties  

        public AdoptPCModel ModelObj
        {
            get { return _modelObj; }
            set
            {
                _modelObj = value;
                RaisePropertyChanged(nameof(ModelObj));
            }
        }
        public AdoptHeaderViewModel HeaderVM
        {
            get
            {
                _headerVM.ModelObj = _modelObj.Header;
                return _headerVM;
            }
            set
            {
                _headerVM = value;
                this.RaisePropertyChanged(nameof(HeaderVM));
            }
        }

        public RelayCommand AddNewDeviceCommand
        {
            get
            {
                if(_addNewDevice == null)
                {
                    _addNewDevice = new RelayCommand((obj) =>
                    {
                        AddNewDevice(obj);
                    });
                }
                return _addNewDevice;
            }
            set
            {
                _addNewDevice = value;
            }
        }

        public RelayCommand<ComboBoxItemDeviceID> ContinueCommand
        {
            get
            {
                if(_continueCommand == null)
                {
                    _continueCommand = new RelayCommand<ComboBoxItemDeviceID>((device) =>
                    {
                        ReplaceDevice(device);
                    });
                }
                return _continueCommand;
            }
            set
            {
                _continueCommand = value;
            }
        }
        #endregion
        #region Constructor  

        public AdoptPCViewModel()
        {
            ModelObj = new AdoptPCModel();
            HeaderVM = AdoptVMRepository.Get(typeof(AdoptHeaderViewModel)) as AdoptHeaderViewModel;
            HeaderVM.SetPreviousView(null);
        }
        #endregion
        #region Private method  
        private void AddNewDevice(object obj)
        {
            try
            {
                // False selects the create path in both CreateLocation and LocationCreated.
                isAdoptionSelected = false;
                ModelObj.LoadingAnimVisibility = Visibility.Visible;
                string nickName = string.Empty;
                // The nickname is read from IBMPC.txt in the user's folder under the application
                // path. If that leaves it empty, the machine's host name is used instead, so a
                // missing file still yields a name.
                ObjUtil.Read_File(GlobalOp.sAppPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\", "IBMPC.txt", ref nickName);
                nickName = (string.IsNullOrEmpty(nickName) == true) ? System.Net.Dns.GetHostName() : nickName;
                CreateLocation(null, nickName);
            }
            catch(Exception ex)
            {
                // A failure here never reaches LocationCreated, so the loading animation shown
                // above stays visible; the catch only logs.
                Log(ex.StackTrace, nameof(AddNewDevice));
            }
        }

        private void ReplaceDevice(ComboBoxItemDeviceID device)
        {
            try
            {
                isAdoptionSelected = true;
                // A null selection does nothing, not even showing the loading animation.
                if(device != null)
                {
                    string deviceID = device.DeviceID;
                    deviceID = ObjUtil.AppendDeviceId(deviceID);
                    // Location keeps only the text before the first ">>>" separator, so
                    // "Home>>>Extra" becomes "Home". If Location is empty or holds only
                    // separators, the split returns no entries, the indexing throws, and the catch
                    // below logs it. OS is this machine's operating system, not the selected
                    // device's.
                    var bucketInfo = new BucketInfo
                    {
                        NickName = device.NickName,
                        ServerRoot = device.ServerRoot,
                        DeviceId = deviceID,
                        OS = Util.GetOperatingSystem(),
                        CreationTime = device.BucketCreationTime,
                        IPAddress = device.IpAddress,
                        Location = device.Location.Split(new[] { ">>>" }, StringSplitOptions.RemoveEmptyEntries)[0],
                        UID = device.UID
                    };
                    // A location that is empty, "na" or the other listed value (compared
                    // case-insensitively) skips the prompt and goes straight to adoption.
                    if(!string.IsNullOrEmpty(bucketInfo.Location) && bucketInfo.Location.ToLowerInvariant() != "na"
                        && bucketInfo.Location.ToLowerInvariant() != "bangalore")
                    {
                        // When this machine's OS string is empty or mentions windows or microsoft,
                        // the replace view is shown and the method returns without creating the
                        // location. Any other OS falls through to direct adoption.
                        if(bucketInfo.OS == null || string.IsNullOrEmpty(bucketInfo.OS)
                            || bucketInfo.OS.ToLowerInvariant().Contains("windows") || bucketInfo.OS.ToLowerInvariant().Contains("microsoft"))
                        {
                            ObjUtil.Write_Trace("[ADOPTION] ask user to pull data, " + bucketInfo.Location.ToLowerInvariant());
                            var adoptPCReplaceVM = AdoptVMRepository.Get(typeof(AdoptPCReplaceViewModel)) as AdoptPCReplaceViewModel;
                            adoptPCReplaceVM?.SetAdoptionDescription(ObjUtil.ProcessCompName(bucketInfo.NickName.ToUpperInvariant()), bucketInfo);
                            RaiseChangeView(typeof(AdoptPCReplaceViewModel));
                            return;
                        }
                    }
                    ObjUtil.Write_Trace("[ADOPTION] Skipped pulling data, " + bucketInfo.Location.ToLowerInvariant());
                    ModelObj.LoadingAnimVisibility = Visibility.Visible;
                    CreateLocation(bucketInfo);
                }
            }
            catch(Exception ex)
            {
                Log(ex.StackTrace, nameof(ReplaceDevice));
            }
        }

        /// <summary>
        /// Which argument is used depends on isAdoptionSelected, not on which one was supplied:
        /// bucketInfo on the adopt path, nickName on the create path.
        /// </summary>
        private void CreateLocation(BucketInfo bucketInfo = null, string nickName = "")
        {
            try
            {
                if(isAdoptionSelected)
                {
                    BucketInfo bucketInfoResponse = null;
                    // The server call runs on a thread-pool task. bucketInfoResponse is a captured
                    // local that the out parameter fills, and the continuation reads it only after
                    // the task has ended.
                    Task.Run(() =>
                    {
                        return AdoptPCLocation(bucketInfo, out bucketInfoResponse);
                    }).ContinueWith((err) =>
                    {
                        // A faulted task is reported as a failed connection instead of reading
                        // err.Result, which would rethrow.
                        LocationCreated(bucketInfo, bucketInfoResponse, err.IsFaulted ? BucketCreationError.APIConnctionFailed : err.Result);
                    });
                }
                else
                {
                    Task.Run(() =>
                    {
                        return CreateNewLocation(nickName);
                    }).ContinueWith((err) =>
                    {
                        // The create path has no response object, so LocationCreated gets only the
                        // original bucketInfo, which is null here, and the mapped error.
                        LocationCreated(bucketInfo, error: err.IsFaulted ? BucketCreationError.APIConnctionFailed : err.Result);
                    });
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Any exception from the lookup or the server call propagates and faults the task, which
        /// the continuation reports as APIConnctionFailed.
        /// </summary>
        private BucketCreationError AdoptPCLocation(BucketInfo bucketInfo, out BucketInfo bucketInfoResponse)
        {
            try
            {
                var bucketCreationError = BucketCreationError.BucketCreationFailed;
                // The variable named clientOS holds the computer name stored for the user. It is
                // sent together with bucketInfo.OS, which ReplaceDevice filled with this machine's
                // OS.
                string clientOS = ObjUtil.GetCompName(GlobalOp.sUsername);
                string userName = System.Environment.UserName;
                var bucketMgmt = new BucketManagement(userName);
                bucketInfoResponse = new BucketInfo();
                bucketMgmt.AdoptPC(GlobalOp.sUsername, bucketInfo.DeviceId, bucketInfo.ServerRoot,
                     clientOS, bucketInfo.OS, Client.Utility.UserDetails.GetUserDetailsObj().sProfilename, out bucketInfoResponse, out bucketCreationError);
                return bucketCreationError;
            }
            catch(Exception)
            {
                throw;
            }
        }

        private BucketCreationError CreateNewLocation(string nickName)
        {
            try
            {
                var bucketCreationError = BucketCreationError.BucketCreationFailed;
                string userName = System.Environment.UserName;
                var bucketMgmt = new BucketManagement(userName);
                var globalOp = new Client.Utility.GlobalOperation();
                string clientOS;
                BucketInfo bucketInfo;
                clientOS = Util.GetOperatingSystem();
                // The nickname is stored and announced only when CreateNewBucket_API returns true;
                // for example, " office-pc " is saved and sent as "OFFICE-PC". The error value is
                // returned whether or not the call succeeded.
                if(bucketMgmt.CreateNewBucket_API(globalOp.sUsername, nickName, clientOS, globalOp.sprofilename, out bucketInfo, out bucketCreationError))
                {
                    ObjUtil.SetCompName(globalOp.sUsername, nickName.Trim().ToUpper(), false);
                    TCPClientWrapper.Instance.SendMessage(new UpdateNickName(globalOp.sUsername, nickName.Trim().ToUpper(), string.Empty));
                }
                return bucketCreationError;
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs as the continuation of CreateLocation's task and maps the error to the next view.
        /// An error value with no branch below leaves the current view in place.
        /// </summary>
        private void LocationCreated(BucketInfo bucketInfo = null, BucketInfo bucketInfoResponse = null, BucketCreationError error = BucketCreationError.BucketCreationFailed)
        {
            try
            {
                // Hidden before any branch, so error values without a branch also stop the
                // animation.
                ModelObj.LoadingAnimVisibility = Visibility.Collapsed;
                string nickName = string.Empty;
                string opType = string.Empty;
                if (!isAdoptionSelected)
                {
                    opType = "create";
                    // On the create path the name is the stored computer name, which
                    // CreateNewLocation updates on success, falling back to the upper-cased host
                    // name. The adopt path uses the selected device's nickname.
                    nickName = ObjUtil.GetCompName(GlobalOp.sUsername);
                    nickName = string.IsNullOrEmpty(nickName) == true ? System.Net.Dns.GetHostName().ToUpperInvariant() : nickName.ToUpperInvariant();
                }
                else
                {
                    opType = "adopt";
                    nickName = bucketInfo.NickName.ToUpperInvariant();
                }
                // BucketCreationFailed is the value that leads to the result screen. It clears two
                // profile entries, updates the computer name in the local XML database, and shows
                // AdoptPCResultViewModel with the "create" or "adopt" message.
                if (error == BucketCreationError.BucketCreationFailed)
                {
                    ObjUtil.WriteUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE,
                                                        "AdoptLogout", string.Empty);
                    ObjUtil.WriteUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE,
                                                        "IS_DELETE_NOTIF_PENDING", string.Empty);
                    string appDataPath = ObjUtil.GetPortablePath(ObjUtil.APPDATA_PATH) + GlobalOp.sUsername + "\\";

                    ObjUtil.UpdateMPCNameInLocalDBXML(ObjUtil.GetDeviceInfo(GlobalOp.sUsername).ServerRoot, appDataPath, GlobalOp.sUsername, nickName);
                    var adoptPCResultVM = AdoptVMRepository.Get(typeof(AdoptPCResultViewModel)) as AdoptPCResultViewModel;
                    adoptPCResultVM.SetAdoptionDescription(ObjUtil.ProcessCompName(nickName), opType);
                    RaiseChangeView(typeof(AdoptPCResultViewModel));

                    // On the adopt path the server is then asked over TCP to manage the adoption
                    // for the device's location, UID and device id, with both flags false.
                    if (isAdoptionSelected)
                    {
                        ObjUtil.Write_Trace("Calling RemoteManageAdoptionRequestCommand from AdoptPC , uname : " + GlobalOp.sUsername +
                                            ", pname : " + Client.Utility.UserDetails.GetUserDetailsObj().sProfilename + ", mid : YOUR_MID_HERE, did : " + bucketInfo.DeviceId +
                                            ", olddataNeeded : " + false.ToString());
                        TCPClientWrapper.Instance.SendMessage(new RemoteManageAdoptionRequestCommand(GlobalOp.sUsername, GlobalOp.sprofilename,
                                        bucketInfo.Location, bucketInfo.UID, false, bucketInfo.DeviceId, false));
                    }
                }
                else if (error == BucketCreationError.Success)
                {
                    var adoptPCRenameVM = AdoptVMRepository.Get(typeof(AdoptPCRenameViewModel)) as AdoptPCRenameViewModel;
                    adoptPCRenameVM?.SetAdoptionDescription();
                    RaiseChangeView(typeof(AdoptPCRenameViewModel));
                }
                else if (error == BucketCreationError.EncryptionKeyVerificationFailed)
                {
                    var msg = (!isAdoptionSelected) ? "created" : "replaced";
                    var adoptPCRenameVM = AdoptVMRepository.Get(typeof(AdoptPCRenameViewModel)) as AdoptPCRenameViewModel;
                    adoptPCRenameVM?.SetErrorDescription("Your computer '" + ObjUtil.ProcessCompName(nickName.Trim().ToUpperInvariant())
                        + "' could not be " + msg + " due to encryption verification failure. Please try again.");
                    RaiseChangeView(typeof(AdoptPCRenameViewModel));
                    // Raised after the view change because AdoptPCWindowViewModel sets
                    // IsPvtKeyViewVisible here. From then on, any ChangeView closes the window
                    // instead of switching views.
                    RaiseShowPvtView();
                }
                else if (error == BucketCreationError.APIConnctionFailed)
                {
                    // For example, an unreachable network on the adopt path produces "could not be
                    // replaced due to unreachable network. Please try again." around the processed
                    // nickname.
                    var msg = (!isAdoptionSelected) ? "created" : "replaced";
                    var adoptPCRenameVM = AdoptVMRepository.Get(typeof(AdoptPCRenameViewModel)) as AdoptPCRenameViewModel;
                    adoptPCRenameVM?.SetErrorDescription("Your computer '" + ObjUtil.ProcessCompName(nickName.Trim().ToUpperInvariant())
                        + "' could not be " + msg + " due to unreachable network. Please try again.");
                    RaiseChangeView(typeof(AdoptPCRenameViewModel));
                }
                else if (error == BucketCreationError.UnconfirmedPayment)
                {
                    var msg = (!isAdoptionSelected) ? "created" : "replaced";
                    var adoptPCRenameVM = AdoptVMRepository.Get(typeof(AdoptPCRenameViewModel)) as AdoptPCRenameViewModel;
                    adoptPCRenameVM?.SetErrorDescription("Your computer '" + ObjUtil.ProcessCompName(nickName.Trim().ToUpperInvariant())
                        + "' could not be " + msg + ". Please try again.");
                    RaiseChangeView(typeof(AdoptPCRenameViewModel));
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        private void RaiseChangeView(Type viewModelType)
        {
            ChangeView?.Invoke(viewModelType);
        }

        private void RaiseShowPvtView()
        {
            ShowPvtKeyViewFromAdopt?.Invoke();
        }
        #endregion
    }
}
