using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Ixnerix.Solvorix.Core
{
    /// <summary>
    /// It's not really possible to reimplement IBindingList when subclassing ObservableCollection,
    /// because IBindingList expects a IList as parameter.
    /// That's why this class only mimics the property RaiseListChangedEvents.
    /// </summary>
    public class SolvorixObservableCollection<T> : ObservableCollection<T> where T : Entity
    {
        /// <summary>
        /// Only stores the flag. Nothing in this class reads it, so setting it to false does not
        /// stop CollectionChanged from being raised.
        /// </summary>
        private bool raiseListChangedEvents;
        public bool RaiseListChangedEvents 
        {
            get 
            {
                return raiseListChangedEvents;
            }
            set 
            {
                raiseListChangedEvents = value;
            }
        }


    }
}
