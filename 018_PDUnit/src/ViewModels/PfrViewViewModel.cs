using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace PDUnit.ViewModels
{
    /// <summary>
    /// Choice of the wireless phase reference: the paired PFR units ("PFR-serial"); Apply makes
    /// the selected one the external sync source of the settings.
    /// </summary>
    public class PfrViewViewModel : BaseViewModel
    {
        private readonly AppSettings _settings;
        private object _selected;

        public PfrViewViewModel(AppSettings settings)
        {
            _settings = settings;
        }

        public ObservableCollection<ushort> Devices { get; } = new ObservableCollection<ushort>();

        public object Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        public bool ModelEnabled => !IsBusy;

        public async Task LoadAsync()
        {
            IsBusy = true;
            try
            {
                var paired = await Task.Run(() => BluetoothConnectionService.Current.Connection.GetDevices()?.ToList());
                Devices.Clear();
                foreach (var d in paired ?? new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>())
                    if (d.Key != null && d.Key.StartsWith("PFR", StringComparison.OrdinalIgnoreCase) && ushort.TryParse(d.Key.Substring(3).TrimStart('-', '_', ' '), out var serial))
                        Devices.Add(serial);
                if (_settings.PfrId.HasValue && Devices.Contains(_settings.PfrId.Value))
                    Selected = _settings.PfrId.Value;
            }
            finally
            {
                IsBusy = false;
                OnPropertyChanged(nameof(ModelEnabled));
            }
        }

        public Task Apply()
        {
            if (Selected is ushort serial)
                _settings.PfrId = serial;
            return Task.CompletedTask;
        }
    }
}
