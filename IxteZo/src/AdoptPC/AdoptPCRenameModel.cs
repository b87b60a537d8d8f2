/*
 * View model for the rename panel: two messages, the entered PC name, a two-part submit caption,
 * enable flags for the button and text box, and visibility switches for the loading animation, a
 * warning picture, both messages, the name box and its label. IsProceedBtn writes the caption
 * pieces instead of notifying on its own. The constructor sets up a header whose close button is
 * visible and enabled and which allows navigation.
 */
using System.Windows;

namespace IxteZo.AdoptPC
{
    public class AdoptPCRenameModel : NotifyProperty
    {

        private string _upperMessage;

        private string _lowerMessage;

        private string _pcName;

        private string _submitBtnUnderlineText;

        private string _submitBtnText;

        /// <summary>
        /// Backing field for IsProceedBtn; no other member writes it.
        /// </summary>
        private bool _isProceed;

        private Visibility _loadingAnimVisibility;

        private bool _btnEnabled;

        private bool _txtboxEnabled;

        private Visibility _warningPicVisibility;

        private Visibility _upperMsgVisibility;

        private Visibility _lowerMsgVisibility;

        private Visibility _pcNameVisibility;

        private Visibility _pcLblVisibility;

        private AdoptHeaderModel _header;

        public string UpperMessage
        {
            get { return _upperMessage; }
            set
            {
                _upperMessage = value;
                RaisePropertyChanged("UpperMessage");
            }
        }

        public string LowerMessage
        {
            get { return _lowerMessage; }
            set
            {
                _lowerMessage = value;
                RaisePropertyChanged("LowerMessage");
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

        /// <summary>
        /// First letter of the submit caption, held apart from the rest; together with
        /// SubmitBtnText it spells the whole word, e.g. "P" + "roceed".
        /// </summary>
        public string SubmitBtnUnderlineText
        {
            get { return _submitBtnUnderlineText; }
            set
            {
                _submitBtnUnderlineText = value;
                RaisePropertyChanged("SubmitBtnUnderlineText");
            }
        }

        public string SubmitBtnText
        {
            get { return _submitBtnText; }
            set
            {
                _submitBtnText = value;
                RaisePropertyChanged("SubmitBtnText");
            }
        }

        /// <summary>
        /// True yields the caption pieces "P" and "roceed", false yields "O" and "K". No
        /// "IsProceedBtn" event is raised, only the two text properties notify, so bindings should
        /// follow those rather than this flag.
        /// </summary>
        public bool IsProceedBtn
        {
            get { return _isProceed; }
            set
            {
                _isProceed = value;
                if (IsProceedBtn)
                {
                    SubmitBtnUnderlineText = "P";
                    SubmitBtnText = "roceed";
                }
                else
                {
                    SubmitBtnUnderlineText = "O";
                    SubmitBtnText = "K";
                }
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

        public bool BtnEnabled
        {
            get { return _btnEnabled; }
            set
            {
                _btnEnabled = value;
                RaisePropertyChanged("BtnEnabled");
            }
        }

        public bool TxtboxEnabled
        {
            get { return _txtboxEnabled; }
            set
            {
                _txtboxEnabled = value;
                RaisePropertyChanged("TxtboxEnabled");
            }
        }

        public Visibility WarningPicVisibility
        {
            get { return _warningPicVisibility; }
            set
            {
                _warningPicVisibility = value;
                RaisePropertyChanged("WarningPicVisibility");
            }
        }

        public Visibility UpperMsgVisibility
        {
            get { return _upperMsgVisibility; }
            set
            {
                _upperMsgVisibility = value;
                RaisePropertyChanged("UpperMsgVisibility");
            }
        }

        public Visibility LowerMsgVisibility
        {
            get { return _lowerMsgVisibility; }
            set
            {
                _lowerMsgVisibility = value;
                RaisePropertyChanged("LowerMsgVisibility");
            }
        }

        public Visibility PCNameVisibility
        {
            get { return _pcNameVisibility; }
            set
            {
                _pcNameVisibility = value;
                RaisePropertyChanged("PCNameVisibility");
            }
        }

        public Visibility PCLblVisibility
        {
            get { return _pcLblVisibility; }
            set
            {
                _pcLblVisibility = value;
                RaisePropertyChanged("PCLblVisibility");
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

        /// <summary>
        /// IsProceedBtn = true runs first, so the caption starts as "P"/"roceed". UpperMessage and
        /// PCName stay null, and the five Visibility fields not set here keep their default,
        /// Visible, so the warning picture, both messages, the name box and its label all show
        /// until a caller hides them.
        /// </summary>
        public AdoptPCRenameModel()
        {
            BtnEnabled = true;
            TxtboxEnabled = true;
            IsProceedBtn = true;
            LoadingAnimVisibility = Visibility.Collapsed;

            // Only the lower message gets a starting text; the upper one is left for callers to
            // supply.
            LowerMessage = "Provide a different name to continue.";

            // Header is assigned through its setter, raising a "Header" event with no subscribers
            // yet; the next two lines restate the close button's defaults explicitly, and the
            // third opens navigation, which defaults to false.
            Header=new AdoptHeaderModel();
            Header.CloseBtnEnabled = true;
            Header.CloseBtnVisibility = Visibility.Visible;
            Header.CanGotoView = true;
        }
    }
}
