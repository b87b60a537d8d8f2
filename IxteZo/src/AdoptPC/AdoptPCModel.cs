/*
 * View model for a device-selection panel: a list of ComboBoxItemDeviceID entries, a
 * loading-animation visibility and an embedded header, each raising PropertyChanged when assigned.
 * It starts with a null list and the animation collapsed.
 */
using System.Collections.Generic;
using System.Windows;
using IDComponent.Utility;

namespace IxteZo.AdoptPC
{
    public class AdoptPCModel : NotifyProperty
    {
        private List<ComboBoxItemDeviceID> _deviceIDs;

        private Visibility _loadingAnimVisibility;

        private AdoptHeaderModel _header;

        /// <summary>
        /// Only assigning a new list notifies; adding to or removing from the current List raises
        /// no event, since List&lt;T&gt; is not observable.
        /// </summary>
        public List<ComboBoxItemDeviceID> DeviceIDs
        {
            get { return _deviceIDs; }
            set
            {
                _deviceIDs = value;
                RaisePropertyChanged("DeviceIDs");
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

        public AdoptPCModel()
        {
            _header=new AdoptHeaderModel();
            LoadingAnimVisibility = Visibility.Collapsed;
        }
    }
}
