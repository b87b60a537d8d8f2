/*
 * Represents one selectable entry with a name, a folder-or-not flag and a selection flag, each a
 * property whose setter stores the value and then calls the inherited RaisePropertyChanged with
 * that property's name.
 */
using TalmeLin.BaseViewModels;

namespace TalmeLin.ViewModels
{
    public class SettingsModel : BaseViewModel
    {
        private bool SsSelected;

        public bool IsSelected
        {
            get
            {
                return SsSelected;
            }
            set
            {
                SsSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        private bool isFolder;

        public bool IsFolder
        {
            get
            {
                return isFolder;
            }
            set
            {
                isFolder = value;
                RaisePropertyChanged(nameof(IsFolder));
            }
        }

        private string fileName;

        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
                RaisePropertyChanged(nameof(FileName));
            }
        }

        /// <summary>
        /// The constructor assigns through the properties rather than the fields, so each of the
        /// three assignments also makes a RaisePropertyChanged call during construction, and a null
        /// _fileName is stored as is.
        /// </summary>
        public SettingsModel(string _fileName, bool isFolder, bool isSelected)
        {
            FileName = _fileName;
            IsFolder = isFolder;
            IsSelected = isSelected;
        }
    }
}
