/*
 * One row of a restore search result. The constructor keeps the raw inputs (original name, byte
 * count, parsed date, reference id) in read-only properties and fills display forms for binding:
 * Name becomes a Windows path, Size whole kilobytes, Version a ushort. Setting IsSelected notifies
 * bindings and then raises ItemSelected or ItemDeSelected with the row itself.
 */
using System;
using System.Globalization;
using IDComponent.Utility;
using Util = IDComponent.Utility.Util;

namespace IxteZo.RestoreModel
{
    /// <summary>
    /// Handlers receive the row whose selection changed.
    /// </summary>
    public delegate void ItemSelectedEventHandler(SearchResultModel obj);

    public class SearchResultModel : NotifyProperty
    {
        #region PRIVATE_MEMBER_VARIABLES
        /// <summary>
        /// Modified must match this pattern exactly, year first and 24-hour time; any other form
        /// sends ConvertedDate to the fallback in the constructor.
        /// </summary>
        private const string DateFormat = "yyyy/MM/dd HH:mm:ss";

        private string _name;
        private ushort _version;
        private string _size;
        private ulong _origSize;
        private string _modified;
        private bool _isSelected;
        #endregion

        #region EVENTS
        public event ItemSelectedEventHandler ItemSelected;
        public event ItemSelectedEventHandler ItemDeSelected;
        #endregion

        #region PRITOPERTIES
        public string OrigName { get; private set; }
        public DateTime ConvertedDate { get; private set; }
        public string RefId { get; private set; }        
        public ulong OrigSize
        {
            get { return _origSize; }
            private set { _origSize = value; }
        }
        #endregion

        #region PROPERTIES
        public string Name
        {
            get { return _name; }
            set
            {
                // Values written after construction are converted too, so Name never holds the raw
                // form; OrigName keeps that.
                _name = Util.ConvertToWinPath(value);
                RaisePropertyChanged("Name");
            }
        }
        public ushort Version
        {
            get { return _version; }
            set
            {
                _version = value;
                RaisePropertyChanged("Version");
            }
        }
        public string Size
        {
            get { return _size; }
            private set
            {
                _size = ConvertToKB(value);
                RaisePropertyChanged("Size");
            }
        }
        public string Modified
        {
            get { return _modified; }
            set
            {
                _modified = value;
                RaisePropertyChanged("Modified");
            }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
                // Fires on every assignment, even when the value is unchanged, and after the
                // PropertyChanged event.
                if (_isSelected)
                    RaiseItemSelected();
                else
                    RaiseItemDeSelected();
            }
        }
        #endregion

        public SearchResultModel(string name, string version, string size, string modified, string refId)
        {
            Name = name;
            // Size must be numeric text: a non-numeric value throws from ConvertToKB here, outside
            // the try below, so the constructor fails.
            Size = size;
            Modified = modified;
            OrigName = name;
            RefId = refId;
            try
            {
                // Writes the field directly, so no Version event is raised; unparsable text leaves
                // 0.
                ushort.TryParse(version, out _version);
                // Keeps the raw byte count, e.g. "5000" gives OrigSize 5000 while Size shows "4
                // KB"; unparsable text gives 0.
                ulong.TryParse(size,out _origSize);
                // '/' and ':' in DateFormat mean the invariant culture's separators; only this parse
                // can reach the catch.
                ConvertedDate =
                    DateTime.ParseExact(Modified, DateFormat, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Used when Modified is null or not in DateFormat.
                ConvertedDate=DateTime.UtcNow;
            }
        }
        
        #region PRIVATE_FUNCTIONS

        private string ConvertToKB(string size)
        {
            try
            {
                // Integer division truncates: "5000" gives "4 KB" and "1023" gives "0 KB"; a null
                // string converts to 0.
                var sizeKb = Convert.ToInt64(size) / 1024;
                return sizeKb + " KB";
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void RaiseItemSelected()
        {
            ItemSelected?.Invoke(this);
        }
        private void RaiseItemDeSelected()
        {
            ItemDeSelected?.Invoke(this);
        }
        #endregion
    }
}
