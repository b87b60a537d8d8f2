/*
 * View model for the first adopt screen. It sets up its model with both choices enabled and the
 * loading animation hidden, and clears the header's previous view. Its two commands do no work
 * themselves: each raises ChangeView with the next step's view-model type, leaving the switch to
 * the listener.
 */
namespace TalmeLin.ViewModels.AdoptPC
{
    using System.Windows;
    using IxteZo.AdoptPC;
    using TalmeLin.BaseViewModels;
    using TalmeLin.Commands;

    /// <summary>
    /// First adopt step: add this computer under a new name (rename step) or replace one of the
    /// account's computers (device list step).
    /// </summary>
    public class AdoptPCHomeViewModel : BaseViewModel, IAdoptViewModel
    {
        private AdoptPCHomeModel _modelObj;
        private RelayCommand _addCommand;
        private RelayCommand _replaceCommand;

        public event ChangeViewEventHandler ChangeView;
        public event CloseWindowEventHandler CloseWindow;
        public event ShowPvtKeyViewHandler ShowPvtKeyViewFromAdopt;

        public AdoptPCHomeViewModel()
        {
            ModelObj = new AdoptPCHomeModel();
            ModelObj.Header = new AdoptHeaderModel();
            ModelObj.AddBtnEnabled = true;
            ModelObj.ReplaceBtnEnabled = true;
            ModelObj.LoadingAnimVisibility = Visibility.Collapsed;
            (AdoptVMRepository.Get(typeof(AdoptHeaderViewModel)) as AdoptHeaderViewModel)?.SetPreviousView(null);
        }

        public AdoptPCHomeModel ModelObj
        {
            get { return _modelObj; }
            // Replacing the model notifies bindings; changes to properties inside the model are
            // not announced here.
            set
            {
                _modelObj = value;
                RaisePropertyChanged(nameof(ModelObj));
            }
        }

        public RelayCommand AddCommand
        {
            get
            {
                // Created on first access and reused; with no predicate the command never disables
                // itself, leaving AddBtnEnabled as the only enable flag set here.
                if (_addCommand == null)
                    _addCommand = new RelayCommand((obj) => ChangeView?.Invoke(typeof(AdoptPCRenameViewModel)));
                return _addCommand;
            }
        }

        public RelayCommand ReplaceCommand
        {
            get
            {
                if (_replaceCommand == null)
                    _replaceCommand = new RelayCommand((obj) => ChangeView?.Invoke(typeof(AdoptPCViewModel)));
                return _replaceCommand;
            }
        }
    }
}
