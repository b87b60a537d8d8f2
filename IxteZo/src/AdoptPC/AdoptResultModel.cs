/*
 * View model for the result panel: a message string and an embedded header, created in the
 * constructor with its close button enabled; both raise PropertyChanged when assigned.
 */
namespace IxteZo.AdoptPC
{
    public class AdoptResultModel : NotifyProperty
    {
        private string _message;

        private AdoptHeaderModel _header;

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged("Message");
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

        public AdoptResultModel()
        {
            // Goes through the setter, raising a "Header" event before anything can subscribe.
            Header=new AdoptHeaderModel();
        }
    }
}
