/*
 * View model for the replace panel: a PC name, a button-enabled flag, a loading-animation
 * visibility and an embedded header. Showing the loading animation locks the panel by disabling
 * both the button and the header's close button; hiding it unlocks them.
 */
using System.Windows;

namespace IxteZo.AdoptPC
{
    public class AdoptPCReplaceModel : NotifyProperty
    {

        private Visibility _loadingAnimVisibility;

        private string _pcName;

        private bool _btnEnabled;

        private AdoptHeaderModel _header;

        public Visibility LoadingAnimVisibility
        {
            get { return _loadingAnimVisibility; }
            set
            {
                _loadingAnimVisibility = value;
                // Visible disables both controls; Hidden and Collapsed both re-enable them, and
                // the controls change before the LoadingAnimVisibility event is raised.
                if (_loadingAnimVisibility == Visibility.Visible)
                {
                    BtnEnabled = false;
                    // Dereferences Header, so Header must be non-null whenever this setter runs.
                    Header.CloseBtnEnabled = false;
                }
                else
                {
                    BtnEnabled = true;
                    Header.CloseBtnEnabled = true;
                }
                RaisePropertyChanged("LoadingAnimVisibility");
                
            }
        }

        public string PCName
        {
            get { return _pcName; }
            set
            {
                _pcName = value;
                RaisePropertyChanged("PCName");
            }
        }

        public bool BtnEnabled
        {
            get { return _btnEnabled; }
            set
            {
                _btnEnabled = value;
                RaisePropertyChanged("BtnEnabled");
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

        public AdoptPCReplaceModel()
        {
            // Must come before LoadingAnimVisibility is set below, since that setter writes
            // Header.CloseBtnEnabled; in the reverse order the constructor would throw
            // NullReferenceException.
            _header=new AdoptHeaderModel();
            LoadingAnimVisibility = Visibility.Collapsed;
        }
    }
}
