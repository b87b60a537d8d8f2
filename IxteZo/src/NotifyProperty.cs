/*
 * Base for the view models: derived setters pass their property name to RaisePropertyChanged,
 * which fires PropertyChanged only when a handler is attached.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IxteZo
{
    public class NotifyProperty:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged!=null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
    }
}
