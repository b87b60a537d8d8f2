/*
 * Backs the final screen of the computer adoption flow by showing a message built from the
 * computer's nickname and the kind of operation. Its close command becomes a CloseWindow event,
 * which the hosting window view model handles. The header view model comes from AdoptVMRepository,
 * so the same instance is shared with the other steps of the flow.
 */
namespace TalmeLin.ViewModels.AdoptPC
{
    using IxteZo.AdoptPC;
    using TalmeLin.BaseViewModels;
    using TalmeLin.Commands;
    using System.Windows;

    public class AdoptPCResultViewModel : BaseViewModel, IAdoptViewModel
    {
        #region Private Member  

        private AdoptHeaderViewModel _headerVM;
        private AdoptResultModel _modelObj;
        private RelayCommand<Window> _closeCommand;
        #endregion

        #region Events  

        public event ChangeViewEventHandler ChangeView;
        public event CloseWindowEventHandler CloseWindow;
        public event ShowPvtKeyViewHandler ShowPvtKeyViewFromAdopt;

        #endregion

        #region Properties  
        public AdoptHeaderViewModel HeaderVM
        {
            get
            {
                // Each read copies this model's header into the shared header view model, so the
                // header shown matches this step.
                _headerVM.ModelObj = this.ModelObj.Header;
                return _headerVM;
            }
            set
            {
                _headerVM = value;
                this.RaisePropertyChanged(nameof(HeaderVM));
            }
        }

        public AdoptResultModel ModelObj
        {
            get { return _modelObj; }
            set
            {
                _modelObj = value;
                RaisePropertyChanged(nameof(ModelObj));
            }
        }

        public RelayCommand<Window> CloseCommand
        {
            get
            {
                if(_closeCommand == null)
                {
                    // Created on first read and reused; the window given as the command parameter
                    // goes straight to CloseWindow subscribers.
                    _closeCommand = new RelayCommand<Window>((window) =>
                    {
                        RaiseCloseWindow(window);
                    });
                }
                return _closeCommand;
            }
            set
            {
                _closeCommand = value;
            }
        }

        #endregion
        #region Constructor  

        public AdoptPCResultViewModel()
        {
            ModelObj = new AdoptResultModel();
            HeaderVM = AdoptVMRepository.Get(typeof(AdoptHeaderViewModel)) as AdoptHeaderViewModel;
        }
        #endregion

        #region Private method  

        private void RaiseCloseWindow(Window window)
        {
            CloseWindow?.Invoke(window);
        }
        #endregion

        public void SetAdoptionDescription(string nickName, string opType)
        {
            // Only "adopt" and "create" are handled; any other opType leaves Message unchanged.
            // For example, "create" with nickName PC1 gives: Your computer 'PC1' was successfully
            // added for backup.
            if(opType == "adopt")
            {
                ModelObj.Message = "Your computer '" + nickName +"' is ready for backup.";
                ModelObj.Message += "\nBackups for '" + nickName + "' will stop henceforth.";
            }
            else if (opType == "create")
            {
                ModelObj.Message = "Your computer '" + nickName + "' was successfully added for backup.";
            }
        }
    }
}
