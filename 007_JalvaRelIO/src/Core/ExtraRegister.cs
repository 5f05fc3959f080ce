/*
 * Holds one register address and raises PropertyChanged every time Address is set, even to an
 * unchanged value, so bound views always refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalvaRel.IO.Core
{
    public class ExtraRegister : INotifyPropertyChanged
    {
        private int _address;
        public int Address
        {
            get { return _address; }
            set { _address = value; OnPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
