/*
 * Provides the header shared by the adopt wizard's steps. SetPreviousView stores a target view
 * type and a flag on the model. The back command raises ChangeView with that type only while the
 * flag is set. The close command hands the window it receives to CloseWindow subscribers instead
 * of closing it itself. Both commands are created on first read and reused afterwards.
 */
namespace TalmeLin.ViewModels.AdoptPC
{
    using System;
    using System.Windows;
    using IxteZo.AdoptPC;
    using TalmeLin.BaseViewModels;
    using TalmeLin.Commands;

    /// <summary>
    /// The header shared by every adopt step: its back button returns to the step set by
    /// SetPreviousView, its close button closes the wizard.
    /// </summary>
    public class AdoptHeaderViewModel : BaseViewModel, IAdoptViewModel
    {
        private AdoptHeaderModel _modelObj;
        private RelayCommand _backCommand;
        private RelayCommand<Window> _closeCommand;

        public event ChangeViewEventHandler ChangeView;
        public event CloseWindowEventHandler CloseWindow;
        public event ShowPvtKeyViewHandler ShowPvtKeyViewFromAdopt;

        public AdoptHeaderViewModel()
        {
            ModelObj = new AdoptHeaderModel();
        }

        public AdoptHeaderModel ModelObj
        {
            get { return _modelObj; }
            set
            {
                // Replacing ModelObj drops the back target set earlier, because both values live
                // on the model.
                _modelObj = value;
                RaisePropertyChanged(nameof(ModelObj));
            }
        }

        public RelayCommand BackCommand
        {
            get
            {
                if (_backCommand == null)
                    _backCommand = new RelayCommand((obj) => GoBack());
                return _backCommand;
            }
        }

        public RelayCommand<Window> CloseCommand
        {
            get
            {
                // If nothing subscribes to CloseWindow, running this command does nothing.
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand<Window>((window) => CloseWindow?.Invoke(window));
                return _closeCommand;
            }
        }

        /// <summary>The step the back button returns to; null hides the way back.</summary>
        public void SetPreviousView(Type viewModelType)
        {
            ModelObj.ViewType = viewModelType;
            // Deriving the flag from the type keeps the two in step, so GoBack never raises
            // ChangeView with a null type.
            ModelObj.CanGotoView = viewModelType != null;
        }

        private void GoBack()
        {
            if (ModelObj.CanGotoView)
                ChangeView?.Invoke(ModelObj.ViewType);
        }
    }
}
