/*
 * Bindable state for the close button of a header that each adopt model embeds, plus two plain
 * fields, CanGotoView and ViewType, that raise no change event when written.
 */
using System;
using System.Windows;

namespace IxteZo.AdoptPC
{
    public class AdoptHeaderModel : NotifyProperty
    {
        private Visibility _closeBtnVisibility;
        private bool _closeBtnEnabled;

        public bool CanGotoView { get; set; }

        public Type ViewType { get; set; }

        public Visibility CloseBtnVisibility
        {
            get { return _closeBtnVisibility; }
            set
            {
                _closeBtnVisibility = value;
                RaisePropertyChanged("CloseBtnVisibility");
            }
        }

        public bool CloseBtnEnabled
        {
            get { return _closeBtnEnabled; }
            set
            {
                _closeBtnEnabled = value;
                RaisePropertyChanged("CloseBtnEnabled");
            }
        }

        public AdoptHeaderModel()
        {
            // Visibility keeps its default, Visible, so a new header shows an enabled close
            // button.
            CloseBtnEnabled = true;
        }
    }
}
