using System;
using System.ComponentModel;

namespace JSD100Lib.Model
{
    /// <summary>
    /// Base of every model class the views bind to. The event is not serialized, so listeners are
    /// never written to a file and a loaded object starts with none.
    /// </summary>
    [Serializable()]
    public abstract class BindableObject : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name is passed on as given; callers also raise names of computed values that have
        /// no property of their own.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
