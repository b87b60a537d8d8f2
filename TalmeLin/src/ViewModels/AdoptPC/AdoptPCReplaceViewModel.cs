/*
 * Lets the user adopt an existing backup location for this computer, either dropping or keeping
 * its old data. SetAdoptionDescription must be called first to supply the display name and the
 * BucketInfo of the location. Skip and Continue set the old-data flag and start AdoptLocation,
 * which calls BucketManagement.AdoptPC on a background task. LocationCreated then handles the
 * result. On success it fills and opens the result view and sends a remote adoption request. Each
 * listed failure code instead puts a message on the shared rename view model and switches to it.
 */
using IDComponent.BackupRestore;
using IDComponent.TCP;
using IxteZo.AdoptPC;
using TalmeLin.BaseViewModels;
using TalmeLin.Commands;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace TalmeLin.ViewModels.AdoptPC
{
    public class AdoptPCReplaceViewModel : BaseViewModel, IAdoptViewModel
    {
        /// <summary>
        /// Set only by SetAdoptionDescription; read by the adoption task and by LocationCreated for
        /// the nickname, device ID, location and UID.
        /// </summary>
        BucketInfo bucketInfo;
        private AdoptPCReplaceModel _modelObj;
        private AdoptHeaderViewModel _headerVM;
        private RelayCommand _skipCommand;
        private RelayCommand _continueCommand;
        /// <summary>
        /// Set by Skip (false) or Continue (true) just before adoption starts, and sent later in
        /// the RemoteManageAdoptionRequestCommand.
        /// </summary>
        private bool isOldDataRequired;

        public event ChangeViewEventHandler ChangeView;
        public event CloseWindowEventHandler CloseWindow;
        public event ShowPvtKeyViewHandler ShowPvtKeyViewFromAdopt;
        public AdoptPCReplaceModel ModelObj
        {
            get { return _modelObj; }
            set
            {
                _modelObj = value;
                RaisePropertyChanged("ModelObj");
            }
        }
        public AdoptHeaderViewModel HeaderVM
        {
            get
            {
                // Rebinds the shared header view model to this page's Header on every read, as the
                // rename page does.
                _headerVM.ModelObj = _modelObj.Header;
                return _headerVM;
            }
            set
            {
                _headerVM = value;
                RaisePropertyChanged("HeaderVM");
            }
        }
        public RelayCommand SkipCommand
        {
            get
            {
                if (_skipCommand == null)
                {
                    // Both commands are created once on first access; the command parameter is
                    // ignored by Skip and Continue.
                    _skipCommand = new RelayCommand(param => Skip(param));
                }
                return _skipCommand;
            }
            set
            {
                _skipCommand = value;
            }
        }
        public RelayCommand ContinueCommand
        {
            get
            {
                if (_continueCommand == null)
                {
                    _continueCommand = new RelayCommand(param => Continue(param));
                }
                return _continueCommand;
            }
            set
            {
                _continueCommand = value;
            }
        }
	
        public AdoptPCReplaceViewModel()
        {
            ModelObj = new AdoptPCReplaceModel();
            HeaderVM = AdoptVMRepository.Get(typeof(AdoptHeaderViewModel)) as AdoptHeaderViewModel;
            // Registers AdoptPCViewModel as the header's previous view; unlike the rename page,
            // this page does not subscribe to the header's ChangeView.
            HeaderVM.SetPreviousView(typeof(AdoptPCViewModel));
        }
        private void Skip(object obj)
        {
            try
            {
                ObjUtil.Write_Trace("[ADOPTION] user selection : skip.");
                isOldDataRequired = false;
                AdoptLocation();
            }
            catch (Exception ex) { Log(ex.StackTrace, "Skip"); }        
        }

        private void Continue(object obj)
        {
            try
            {
                ObjUtil.Write_Trace("[ADOPTION] user selection : continue.");
                isOldDataRequired = true;
                AdoptLocation();
            }
            catch (Exception ex) { Log(ex.StackTrace, "Continue"); }
            
        }
        private void AdoptLocation()
        {
            try
            {
                ModelObj.LoadingAnimVisibility = Visibility.Visible;
                BucketInfo bucketInfoResponse = null;
                // bucketInfoResponse is a captured local that the task writes through the out
                // argument; the continuation runs only after that task has finished.
                var res = Task.Run(() =>
                {
                return AdoptPCLocation(bucketInfo, out bucketInfoResponse);
                   
                }).ContinueWith((Task<BucketCreationError> err) =>
                {
                    LocationCreated(bucketInfo,bucketInfoResponse,err.IsFaulted ? BucketCreationError.OTHERS : err.Result);
                });
            }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// The field is passed in as a parameter; a null bucketInfo throws here, and that surfaces
        /// as a faulted task, which the continuation reports as OTHERS.
        /// </summary>
        private BucketCreationError AdoptPCLocation(BucketInfo bucketInfo, out BucketInfo bucketInfoResponse)
        {
            try
            {
                BucketCreationError beError = BucketCreationError.SUCCESS;
                // The location is adopted under the account's current computer name and the
                // profile name from UserDetails; beError is filled through AdoptPC's out
                // parameter.
                var compName = ObjUtil.GetCompName(GlobalOp.sUsername);
                BucketManagement objBucketManagement = new BucketManagement(Environment.UserName);
                bucketInfoResponse = new BucketInfo();
                objBucketManagement.AdoptPC(GlobalOp.sUsername, bucketInfo.DeviceId, bucketInfo.ServerRoot, compName,bucketInfo.OS, Client.Utility.UserDetails.GetUserDetailsObj().sProfilename,out bucketInfoResponse, out beError);
                return beError;
            }
            catch (Exception) { throw; }
        }
        private void LocationCreated(BucketInfo bucketInfo,BucketInfo bucketInfoResponse, BucketCreationError error)
        {
            try
            {
                ModelObj.LoadingAnimVisibility = Visibility.Collapsed;
                // On success, the result view gets the location's processed nickname with "adopt"
                // before navigation. The remote request then carries location, UID, old-data flag
                // and device ID, and the AdoptLogout and IS_DELETE_NOTIF_PENDING INI entries are
                // cleared.
                if (error == BucketCreationError.SUCCESS)
                {
                    (AdoptVMRepository.Get(typeof(AdoptPCResultViewModel)) as AdoptPCResultViewModel)?.SetAdoptionDescription(ObjUtil.ProcessCompName(bucketInfo.NickName), "adopt");
                    RaiseChangeView(typeof(AdoptPCResultViewModel));
                    ObjUtil.Write_Trace("Calling RemoteManageAdoptionRequestCommand , uname : " + GlobalOp.sUsername + ", pname : " + Client.Utility.UserDetails.GetUserDetailsObj().sProfilename + ", mid : <machine-id>, did : " + bucketInfo.DeviceId + ", olddataNeeded : " + isOldDataRequired.ToString());
                    TCPClientWrapper.Instance.SendMessage(new RemoteManageAdoptionRequestCommand(GlobalOp.sUsername, GlobalOp.sprofilename, bucketInfo.Location, bucketInfo.UID, isOldDataRequired, bucketInfo.DeviceId, false));
                    ObjUtil.WriteUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE, "AdoptLogout", string.Empty);
                    ObjUtil.WriteUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE, "IS_DELETE_NOTIF_PENDING", string.Empty);
                }
                else if (error == BucketCreationError.ALREADY_EXISTS)
                {
                    (AdoptVMRepository.Get(typeof(AdoptPCRenameViewModel)) as AdoptPCRenameViewModel)?.SetErrorDescription("A computer with the name '" + ObjUtil.ProcessCompName(bucketInfo.NickName.ToUpperInvariant()) + "' already exists.");
                    // Failures are shown on the rename page: SetErrorDescription switches it to OK
                    // mode before the view changes to it.
                    RaiseChangeView(typeof(AdoptPCRenameViewModel));
                }
                else if (error == BucketCreationError.ENCRYPTION_VERIFICATION_FAILED)
                {
                    string errorMsg = "Your computer '" + ObjUtil.ProcessCompName(bucketInfo.NickName.Trim().ToUpperInvariant()) + "' could not be replaced due to encryption verification failure. Please try again.";
                    (AdoptVMRepository.Get(typeof(AdoptPCRenameViewModel)) as AdoptPCRenameViewModel)?.SetErrorDescription(errorMsg);
                    RaiseChangeView(typeof(AdoptPCRenameViewModel));
                    // Only the encryption failure also asks the host to show the private-key view,
                    // after switching pages.
                    RaiseShowPvtView();
                }
                else if (error == BucketCreationError.NETWORK_ISSUES)
                {
                    (AdoptVMRepository.Get(typeof(AdoptPCRenameViewModel)) as AdoptPCRenameViewModel)?.SetErrorDescription("Your computer '" + ObjUtil.ProcessCompName(bucketInfo.NickName.Trim().ToUpperInvariant()) + "' could not be replaced due to unreachable network. Please try again.");
                    RaiseChangeView(typeof(AdoptPCRenameViewModel));
                }
                else if (error == BucketCreationError.OTHERS)
                {
                    (AdoptVMRepository.Get(typeof(AdoptPCRenameViewModel)) as AdoptPCRenameViewModel)?.SetErrorDescription("Your computer '" + ObjUtil.ProcessCompName(bucketInfo.NickName.Trim().ToUpperInvariant()) + "' could not be replaced. Please try again.");
                    RaiseChangeView(typeof(AdoptPCRenameViewModel));
                }
            }
            catch (Exception) { throw; }
        }
        private void RaiseChangeView(Type viewModelType)
        {
            // Unlike the rename page, no state is reset here; LocationCreated hides the spinner
            // itself.
            ChangeView?.Invoke(viewModelType);
        }
        private void RaiseShowPvtView()
        {
            ShowPvtKeyViewFromAdopt?.Invoke();
        }
        public void SetAdoptionDescription(string pcName,BucketInfo bktInfo)
        {
            try
            {
                // Wraps the name in single quotes for display, e.g. HOME-PC becomes 'HOME-PC';
                // bktInfo replaces any previously stored location.
                ModelObj.PCName = "'" + pcName + "'";
                bucketInfo = bktInfo;
            }
            catch (Exception ex) { Log(ex.Message, "SetAdoptionDescription"); }
        }
    }
}
