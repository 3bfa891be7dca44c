/*
 * Base for windows that bind to their own properties; derived setters call OnPropertyChanged with
 * the property name to notify bindings.
 */
using System.ComponentModel;
using System.Windows;

namespace AstroFarm.View
{
    public abstract class WindowBase : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
