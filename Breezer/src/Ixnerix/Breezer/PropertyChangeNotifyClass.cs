/*
 * Base class that raises PropertyChanged with a given property name; subclasses call
 * NotifyPropertyChanged from setters, and nothing happens without subscribers.
 */
using System.ComponentModel;

namespace Ixnerix.Breezer
{
    public abstract class PropertyChangeNotifyClass : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
