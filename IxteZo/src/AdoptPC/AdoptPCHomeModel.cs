/*
 * View model for the home panel: two button-enabled flags, a loading-animation visibility and an
 * embedded header, each setter raising PropertyChanged with its own name so bindings refresh. A
 * new instance has both buttons enabled, the animation collapsed and a header whose close button
 * is enabled.
 */
using System.Windows;

namespace IxteZo.AdoptPC
{
    public class AdoptPCHomeModel : NotifyProperty
    {
        private bool _addBtnEnabled;

        private bool _replaceBtnEnabled;

        private Visibility _loadingAnimVisibility;

        private AdoptHeaderModel _header;

        public bool AddBtnEnabled
        {
            get { return _addBtnEnabled; }
            set
            {
                _addBtnEnabled = value;
                RaisePropertyChanged("AddBtnEnabled");
            }
        }

        public bool ReplaceBtnEnabled
        {
            get { return _replaceBtnEnabled; }
            set
            {
                _replaceBtnEnabled = value;
                RaisePropertyChanged("ReplaceBtnEnabled");
            }
        }

        public Visibility LoadingAnimVisibility
        {
            get { return _loadingAnimVisibility; }
            set
            {
                _loadingAnimVisibility = value;
                RaisePropertyChanged("LoadingAnimVisibility");
            }
        }

        public AdoptHeaderModel Header
        {
            get { return _header; }
            set
            {
                _header = value;
                RaisePropertyChanged("Header");
            }
        }

        public AdoptPCHomeModel()
        {
            // Writing the field skips the Header notification; during construction nothing can be
            // subscribed yet, so the other setters' events below also reach no one.
            _header=new AdoptHeaderModel();
            AddBtnEnabled = true;
            ReplaceBtnEnabled = true;
            LoadingAnimVisibility = Visibility.Collapsed;
        }
    }
}
