/*
 * Base for user controls that bind to their own properties; derived setters call OnPropertyChanged
 * with the property name to notify bindings.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace AstroFarm.View
{
    public abstract class UserControlBase : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
