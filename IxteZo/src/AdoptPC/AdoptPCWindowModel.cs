/*
 * Visibility switches for the window's five panels (PC, home, rename, replace, result), each
 * raising PropertyChanged with its own name. Nothing here keeps just one panel visible: callers
 * hide the current panel and show the next themselves. With no constructor, all five start at
 * Visibility's default, Visible.
 */
using System.Windows;

namespace IxteZo.AdoptPC
{
    public class AdoptPCWindowModel : NotifyProperty
    {
        /// <summary>
        /// Backing fields map one to one onto the properties; writing a field directly skips the
        /// notification, so bound panels would not update.
        /// </summary>
        private Visibility _adoptPCVisible;

        private Visibility _adoptHomeVisible;

        private Visibility _adoptRenameVisible;

        private Visibility _adoptReplaceVisible;

        private Visibility _adoptResultVisible;

        public Visibility AdoptPCVisible
        {
            get { return _adoptPCVisible; }
            set
            {
                _adoptPCVisible = value;
                RaisePropertyChanged("AdoptPCVisible");
            }
        }

        public Visibility AdoptHomeVisible
        {
            get { return _adoptHomeVisible; }
            set
            {
                _adoptHomeVisible = value;
                RaisePropertyChanged("AdoptHomeVisible");
            }
        }

        public Visibility AdoptRenameVisible
        {
            get { return _adoptRenameVisible; }
            set
            {
                _adoptRenameVisible = value;
                RaisePropertyChanged("AdoptRenameVisible");
            }
        }

        public Visibility AdoptReplaceVisible
        {
            get { return _adoptReplaceVisible; }
            set
            {
                _adoptReplaceVisible = value;
                RaisePropertyChanged("AdoptReplaceVisible");
            }
        }

        public Visibility AdoptResultVisible
        {
            get { return _adoptResultVisible; }
            set
            {
                _adoptResultVisible = value;
                RaisePropertyChanged("AdoptResultVisible");
            }
        }
    }
}
