/*
 * Base class with a PropertyChanged event and an OnPropertyChanged helper that raises it, where
 * CallerMemberName supplies the calling property's name.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace PDUnit
{
    public class AppSettingsBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
