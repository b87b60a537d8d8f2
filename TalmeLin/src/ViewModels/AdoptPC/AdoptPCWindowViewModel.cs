/*
 * Hosts the adoption window and keeps the current step view model. It takes each step's
 * ChangeView, CloseWindow and ShowPvtKeyViewFromAdopt events and swaps steps through the shared
 * AdoptVMRepository cache. Once the private-key view has been shown, further step changes close
 * the window, and closing empties the cache.
 */
namespace TalmeLin.ViewModels.AdoptPC
{
    using IDComponent.Utility;
    using IxteZo.AdoptPC;
    using TalmeLin.BaseViewModels;
    using System.Collections.Generic;
    using System.Windows;

    public class AdoptPCWindowViewModel : BaseViewModel
    {
        #region Private Member  
        private IAdoptViewModel _currentVM;
        #endregion

        #region Events  
        public event CloseWindowEventHandler WindowClosed;
        public event ShowPvtKeyViewHandler ShowPvtKeyView;
        #endregion

        #region Properties  
        public List<ComboBoxItemDeviceID> DeviceIDs { get; set; }
        public IAdoptViewModel CurrentVM
        {
            get { return _currentVM; }
            set
            {
                _currentVM = value;
                // DeviceIDs must be set before the device step is shown, because its list is
                // copied in only when that step becomes current.
                if(_currentVM is AdoptPCViewModel)
                {
                    (_currentVM as AdoptPCViewModel).ModelObj.DeviceIDs = DeviceIDs;
                }
                // Cached step view models are reused, so subscribing happens on every switch.
                // SubcribeToEvents removes each handler before adding it, which keeps one handler
                // per event.
                SubcribeToEvents(_currentVM);
                this.RaisePropertyChanged(nameof(CurrentVM));
            }
        }
        public System.Action Close { get; set; }
        public bool IsPvtKeyViewVisible { get; set; }
        #endregion
        #region Constructor  
        public AdoptPCWindowViewModel()
        {
            try
            {
                ///Add header VM so that it would be available on all the devices adoption steps.
                AdoptHeaderViewModel adoptVM = new AdoptHeaderViewModel();
                SubcribeToEvents(adoptVM);
                AdoptVMRepository.Add(typeof(AdoptHeaderViewModel), adoptVM);

                // The header is registered first because the step constructors shown fetch it from
                // the repository.
                AdoptVMRepository.Add(typeof(AdoptPCHomeViewModel), new AdoptPCHomeViewModel());
                CurrentVM = AdoptVMRepository.Get(typeof(AdoptPCHomeViewModel));
            }
            catch(System.Exception ex)
            {
                Log(ex.Message, nameof(AdoptPCWindowViewModel));
            }
        }
        #endregion
        #region Private Method  
        private void SubcribeToEvents(IAdoptViewModel viewModel)
        {
            viewModel.ChangeView -= ChangeView;
            viewModel.ChangeView += ChangeView;
            viewModel.CloseWindow -= CloseWindow;
            viewModel.CloseWindow += CloseWindow;
            viewModel.ShowPvtKeyViewFromAdopt -= ShowPvtEncView;
            viewModel.ShowPvtKeyViewFromAdopt += ShowPvtEncView;
        }

        private void ChangeView(System.Type viewModelType)
        {
            try
            {
                if(IsPvtKeyViewVisible)
                {
                    CloseWindow(null);
                    return;
                }
                CurrentVM = AdoptVMRepository.Get(viewModelType);
            }
            catch(System.Exception ex)
            {
                Log(ex.Message, nameof(ChangeView));
            }
        }

        private void CloseWindow(Window window)
        {
            try
            {
                // Emptying the repository makes the next window build fresh step view models.
                // Close must be set: if it is null the call throws, the catch logs it, and
                // WindowClosed is not raised.
                AdoptVMRepository.Dispose();
                Close();
                WindowClosed?.Invoke(window);
            }
            catch(System.Exception ex)
            {
                Log(ex.Message, nameof(CloseWindow));
            }
        }

        private void ShowPvtEncView()
        {
            IsPvtKeyViewVisible = true;
            ShowPvtKeyView?.Invoke();
        }

        #endregion
    }
}
