/*
 * Base for filter settings that exposes a virtual filter id and raises PropertyChanged through
 * OnPropertyChanged. FilterId itself raises no notification.
 */
using System.ComponentModel;

namespace JalvaRel.Data.PdFilter
{
    public class BaseFilterSettings : INotifyPropertyChanged
    {
        public virtual int FilterId { get; set; }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
