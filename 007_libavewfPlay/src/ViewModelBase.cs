using System;
using System.ComponentModel;

namespace libavewfPlay
{
    /// <summary>
    /// Base class for all ViewModel classes: raises PropertyChanged for the bindings of the view
    /// and carries the name and comment a view shows for it.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        protected ViewModelBase()
        {
        }

        public virtual string DisplayName { get; protected set; }

        public virtual string DisplayComment { get; protected set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            this.OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}
