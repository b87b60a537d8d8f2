/*
 * Drives the rename page of the computer-adoption flow. The user submits a new computer name, and
 * a bucket is created for it on a background task. The result code then decides what happens next:
 * switch to the result view, ask for another name, or show an error with an OK button. One submit
 * command serves as both Proceed and OK, toggled by ModelObj.IsProceedBtn. The header view model
 * is shared through AdoptVMRepository, so its close button and view changes are coordinated across
 * pages. AdoptPCReplaceViewModel also reports its failures here through SetErrorDescription.
 */
using IDComponent.BackupRestore;
using IDComponent.TCP;
using IDComponent.Utility;
using IxteZo.AdoptPC;
using TalmeLin.BaseViewModels;
using TalmeLin.Commands;
using System;
using System.Threading.Tasks;
using System.Windows;
namespace TalmeLin.ViewModels.AdoptPC
{
    public class AdoptPCRenameViewModel : BaseViewModel, IAdoptViewModel
    {
        private AdoptPCRenameModel _modelObj;
        /// <summary>
        /// Taken from AdoptVMRepository and shared with other adoption pages rather than owned by
        /// this page; see the HeaderVM getter.
        /// </summary>
        private AdoptHeaderViewModel _headerVM;
        private RelayCommand<Window> _submit;
        /// <summary>
        /// Set only when bucket creation ends in ENCRYPTION_VERIFICATION_FAILED; OkBtnClicked reads
        /// it to choose between closing the window and going home, then clears it.
        /// </summary>
        bool isEncFailed = false;
        public event ChangeViewEventHandler ChangeView;
        public event CloseWindowEventHandler CloseWindow;
        public event ShowPvtKeyViewHandler ShowPvtKeyViewFromAdopt;

        public AdoptPCRenameModel ModelObj
        {
            get { return _modelObj; }
            set
            {
                _modelObj = value;
                RaisePropertyChanged("_modelObj");
            }
        }
        public AdoptHeaderViewModel HeaderVM
        {
            get
            {
                // Each read rebinds the shared header view model to this page's Header model, so
                // the page that read HeaderVM last is the one whose header state is shown and
                // changed by DisableButtons and EnableButtons.
                _headerVM.ModelObj = _modelObj.Header;
                return _headerVM;
            }
            set
            {
                _headerVM = value;
                RaisePropertyChanged("HeaderVM");
            }
        }
        public RelayCommand<Window> SubmitCommand
        {
            get
            {
                if (_submit == null)
                {
                    // Created once on first access; the bound Window is passed through to
                    // SubmitBtnClicked, where only the OK path uses it.
                    _submit = new RelayCommand<Window>(param => SubmitBtnClicked(param));
                }
                return _submit;
            }
            set
            {
                _submit = value;
            }
        }
        public AdoptPCRenameViewModel()
        {
            ModelObj = new AdoptPCRenameModel();
            HeaderVM = AdoptVMRepository.Get(typeof(AdoptHeaderViewModel)) as AdoptHeaderViewModel;
            // Removing the handler first keeps a single subscription on the shared header even if
            // this runs twice against the same instance.
            HeaderVM.ChangeView -= ViewChanged;
            HeaderVM.ChangeView += ViewChanged;
        }
        /// <summary>
        /// Any view change announced by the header puts this page back in its editable state,
        /// whatever type it names.
        /// </summary>
        private void ViewChanged(Type viewModelType)
        {
            ResetModel();
        }
        public void SetAdoptionDescription()
        {
            try
            {
                string accCompName = ObjUtil.GetCompName(GlobalOp.sUsername).ToUpperInvariant();
                // An empty name is prefilled with the account's name, e.g. "office-pc" becomes
                // "OFFICE-PC"; a typed name is kept but upper-cased, while the upper message
                // always names the account's computer.
                ModelObj.PCName = string.IsNullOrEmpty(ModelObj.PCName) ? accCompName : ModelObj.PCName.ToUpperInvariant();
                ModelObj.UpperMessage = "A computer with the name '" + accCompName + "' already exists.";
            }
            catch (Exception ex) { Log(ex.Message, "SetAdoptionDescription"); }
        }
        /// <summary>
        /// Restores the editable Proceed-mode layout that ProceedBtnClicked and SetErrorDescription
        /// change; RaiseChangeView calls it before every navigation so the page is fresh when shown
        /// again.
        /// </summary>
        private void ResetModel()
        {
            try
            {
                ModelObj.BtnEnabled = true;
                ModelObj.TxtboxEnabled = true;
                ModelObj.IsProceedBtn = true;
                ModelObj.LoadingAnimVisibility = Visibility.Collapsed;
                ModelObj.UpperMsgVisibility = Visibility.Visible;
                ModelObj.LowerMsgVisibility = Visibility.Visible;
                ModelObj.PCLblVisibility = Visibility.Visible;
                ModelObj.PCNameVisibility = Visibility.Visible;
                ModelObj.LowerMessage = "Provide a different name to continue.";
                ResetHeader(ModelObj.Header);
            }
            catch (Exception ex) { Log(ex.Message, "ResetModel"); }
        }
        private void ResetHeader(AdoptHeaderModel obj)
        {
            obj.CloseBtnEnabled = true;
            obj.CloseBtnVisibility = Visibility.Visible;
            obj.CanGotoView = true;
        }
        private void SubmitBtnClicked(Window window)
        {
            try
            {
                // IsProceedBtn is true after ResetModel or an ALREADY_EXISTS result and false
                // after SetErrorDescription, which turns the same button into OK.
                if (ModelObj.IsProceedBtn)
                {
                    ProceedBtnClicked();
                }
                else
                {
                    OkBtnClicked(window);
                }
            }
            catch (Exception ex) { Log(ex.StackTrace, "SubmitBtnClicked"); }
        }
        private void ProceedBtnClicked()
        {
            try
            {
                ModelObj.LoadingAnimVisibility = Visibility.Visible;
                // Locks the button, text box and header close button while the request runs;
                // EnableButtons in the ALREADY_EXISTS branch unlocks all three, and
                // SetErrorDescription re-enables the button and close button.
                DisableButtons();
                ModelObj.LowerMessage = "Your computer '" + ObjUtil.ProcessCompName(ModelObj.PCName.ToUpperInvariant()) + "' is being prepared for backup";
                ModelObj.WarningPicVisibility = Visibility.Collapsed;
                ModelObj.UpperMsgVisibility = Visibility.Collapsed;
                // Runs the request off the calling thread; CreateNewLocation maps exceptions it
                // catches to OTHERS, so the continuation normally receives an error code from
                // err.Result.
                var res = Task.Run(() =>
                {
                    return CreateNewLocation(ModelObj.PCName.ToUpperInvariant());
                }).ContinueWith((Task<BucketCreationError> err) =>
                {
                    NewLocationCreated(err.Result);
                });
            }
            catch (Exception ex) { Log(ex.StackTrace, "ProceedBtnClicked"); }
        }
        private BucketCreationError CreateNewLocation(string nickName)
        {
            BucketCreationError beError = BucketCreationError.SUCCESS;
            try
            {
                BucketManagement objBucketManagement = new BucketManagement(Environment.UserName);
                BucketInfo objBucketInfo = null;

                string osName = Util.GetOperatingSystem();
                
                // beError is filled through the out parameter; only when the API reports success
                // is the name stored locally and sent as UpdateNickName over TCP, both trimmed and
                // upper-cased, e.g. " office " becomes "OFFICE".
                if(objBucketManagement.CreateNewBucket_API(GlobalOp.sUsername, nickName, osName, GlobalOp.sprofilename, out objBucketInfo, out beError))
                {
                    ObjUtil.SetCompName(GlobalOp.sUsername, nickName.Trim().ToUpper(), false);
                    TCPClientWrapper.Instance.SendMessage(new UpdateNickName(GlobalOp.sUsername, nickName.Trim().ToUpper(), string.Empty));
                }
                // Only traces here; the message and the private-key view for this code are handled
                // in NewLocationCreated.
                if (beError == BucketCreationError.ENCRYPTION_VERIFICATION_FAILED)
                {
                    string sStatusKeyResponse = string.Empty;
                    ObjUtil.ReadUserProfile(GlobalOp.sLogPath + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "StatusKey", ref sStatusKeyResponse);
                    ObjUtil.Write_Trace("CreateNewLocation:Pvt Key Verification Failed");
                }
            }
            catch (Exception ex)
            {
                beError = BucketCreationError.OTHERS;
                Log(ex.StackTrace, "CreateNewLocation");
            }
            return beError;
        }
        private void NewLocationCreated(BucketCreationError error)
        {
            try
            {
                // The spinner is hidden for every result code before the branches below.
                ModelObj.LoadingAnimVisibility = Visibility.Collapsed;
                if (error == BucketCreationError.SUCCESS)
                {
                    // On success: record the new name in the local DB XML, clear AdoptLogout and
                    // IS_DELETE_NOTIF_PENDING in the server INI, switch to the result view (which
                    // also resets this page), then hand that view the processed name with
                    // "create".
                    string appDataPath = ObjUtil.GetPortablePath(ObjUtil.APPDATA_PATH) + GlobalOp.sUsername + "\\";
                    ObjUtil.UpdateMPCNameInLocalDBXML(ObjUtil.GetDeviceInfo(GlobalOp.sUsername).ServerRoot, appDataPath, GlobalOp.sUsername,
                                                        ModelObj.PCName.ToUpperInvariant());
                    ObjUtil.WriteUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE, "AdoptLogout", string.Empty);
                    ObjUtil.WriteUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\" + GlobalOp.sUsername + "\\", IBWINSERVERINI, ELMERAIDRIVE, "IS_DELETE_NOTIF_PENDING", string.Empty);
                    var resultVm = AdoptVMRepository.Get(typeof(AdoptPCResultViewModel)) as AdoptPCResultViewModel;
                    RaiseChangeView(typeof(AdoptPCResultViewModel));
                    resultVm.SetAdoptionDescription(ObjUtil.ProcessCompName(ModelObj.PCName).Trim().ToUpperInvariant(), "create");
                }

                else if (error == BucketCreationError.ALREADY_EXISTS)
                {
                    // Keeps the page in Proceed mode with input re-enabled so the user can type
                    // another name and retry.
                    ModelObj.UpperMessage = "A computer with the name '" + ObjUtil.ProcessCompName(ModelObj.PCName.ToUpperInvariant()) + "' already exists.";
                    ModelObj.UpperMsgVisibility = Visibility.Visible;
                    ModelObj.WarningPicVisibility = Visibility.Visible;
                    ModelObj.LowerMessage = "Provide a different name to continue.";
                    ModelObj.LowerMsgVisibility = Visibility.Visible;
                    ModelObj.IsProceedBtn = true;
                    EnableButtons();
                }
                else if (error == BucketCreationError.ENCRYPTION_VERIFICATION_FAILED)
                {
                    string errorMsg = "Your computer '" + ObjUtil.ProcessCompName(ModelObj.PCName.ToUpperInvariant()) + "' could not be replaced due to encryption verification failure. Please try again.";
                    SetErrorDescription(errorMsg);
                    // The flag makes the following OK close the window instead of going home; the
                    // host is then asked to show the private-key view.
                    isEncFailed = true;
                    RaiseShowPvtView();
                }
                else if (error == BucketCreationError.NETWORK_ISSUES)
                {
                    SetErrorDescription("Your computer '" + ObjUtil.ProcessCompName(ModelObj.PCName.ToUpperInvariant()) + "' could not be replaced due to unreachable network. Please try again.");
                }
                else if (error == BucketCreationError.OTHERS)
                {
                    SetErrorDescription("Your computer '" + ObjUtil.ProcessCompName(ModelObj.PCName.ToUpperInvariant()) + "' could not be replaced. Please try again.");
                }
            }
            catch (Exception) { throw; }
        }
        private void OkBtnClicked(Window window)
        {
            try
            {
                // After an encryption failure, OK closes the whole window; otherwise it returns to
                // the adoption home view. The finally block clears the flag even if either call
                // throws.
                if(isEncFailed)
                {
                    RaiseCloseWindow(window);
                }else
                {
                    RaiseChangeView(typeof(AdoptPCHomeViewModel));
                }
            }
            catch (Exception) { throw; }
            finally
            {
                isEncFailed = false;
            }
        }
        /// <summary>
        /// Public so AdoptPCReplaceViewModel can report its failures on this page: it switches the
        /// button to OK, hides the name label and box, and shows the message with the warning
        /// image.
        /// </summary>
        public void SetErrorDescription(string msg)
        {
            ModelObj.LowerMessage = msg;
            ModelObj.LowerMsgVisibility = Visibility.Visible;
            ModelObj.UpperMsgVisibility = Visibility.Collapsed;
            ModelObj.WarningPicVisibility = Visibility.Visible;
            ModelObj.IsProceedBtn = false;
            ModelObj.PCLblVisibility = Visibility.Collapsed;
            ModelObj.PCNameVisibility = Visibility.Collapsed;
            ModelObj.BtnEnabled = true;
            ModelObj.Header.CloseBtnEnabled = true;
        }
        /// <summary>
        /// The header close button is reached through the repository's header instance, i.e. the
        /// header model most recently bound through HeaderVM.
        /// </summary>
        private void DisableButtons()
        {
            ModelObj.BtnEnabled = false;
            ModelObj.TxtboxEnabled = false;
            (AdoptVMRepository.Get(typeof(AdoptHeaderViewModel)) as AdoptHeaderViewModel).ModelObj.CloseBtnEnabled = false;
        }
        private void EnableButtons()
        {
            ModelObj.BtnEnabled = true;
            ModelObj.TxtboxEnabled = true;
            (AdoptVMRepository.Get(typeof(AdoptHeaderViewModel)) as AdoptHeaderViewModel).ModelObj.CloseBtnEnabled = true;
        }
        private void RaiseCloseWindow(Window window)
        {
            // Subscribers are notified before the window closes; a null window still raises the
            // event.
            CloseWindow?.Invoke(window);
            window?.Close();
        }
        private void RaiseChangeView(Type viewModelType)
        {
            // Resetting before notifying means the page shows its default layout the next time it
            // is displayed.
            ResetModel();
            ChangeView?.Invoke(viewModelType);
        }
        private void RaiseShowPvtView()
        {
            ShowPvtKeyViewFromAdopt?.Invoke();
        }
    }
}
