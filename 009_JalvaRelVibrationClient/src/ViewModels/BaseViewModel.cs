using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalvaRel.Vibration.Client.ViewModels
{
    /// <summary>
    /// Base for the view models: property change notifications plus a busy flag.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool _isBusy = false;
        private string _title;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
                // IsReady and ModelEnabled are derived from IsBusy, so they are notified together.
                OnPropertyChanged(nameof(IsReady));
                OnPropertyChanged(nameof(ModelEnabled));
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public bool IsReady
        {
            get { return !IsBusy; }
        }

        /// <summary>
        /// The pages' inputs are enabled while the model is not busy.
        /// </summary>
        public bool ModelEnabled
        {
            get { return !IsBusy; }
        }
    }
}
