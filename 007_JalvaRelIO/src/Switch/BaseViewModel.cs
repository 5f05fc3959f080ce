/*
 * Base for the observable switch objects: it supplies PropertyChanged plus an IsBusy flag with its
 * inverse, IsReady.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalvaRel.IO.Switch
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool _isBusy = false;

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is passed;
        /// subclasses here pass nameof explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            // A write of the same value raises nothing; a change raises both IsBusy and IsReady,
            // since IsReady has no setter of its own.
            set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
                OnPropertyChanged(nameof(IsReady));
            }
        }

        public bool IsReady
        {
            get { return !IsBusy; }
        }

    }
}
