/*
 * Edits the settings for a task provider. The constructor lists known Bluetooth device keys, then
 * copies values from the settings collection into properties that raise change notifications. Keys
 * that are missing, empty or unparseable leave the defaults: null strings, Zip false,
 * BluetoothTimeout 60, TaskWaitTimeout 300 and UseEncryption true. The constructor does not read
 * UseEncryption or FactoryNo from the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PDUnit.Providers;

namespace PDUnit.ViewModels
{
    class TORROZOProviderViewModel : BaseTaskProviderViewModel
    {
        private string _rest;
        private string _restUser;
        private string _restPassword;
        private string _ftp;
        private string _user;
        private string _password;
        private string _customer;
        /// <summary>
        /// A plain list filled once in the constructor, without change notifications.
        /// </summary>
        public List<string> BluetoothDevices { get; } = new List<string>();
        private string _selected;
        private bool _zip;
        private uint _bluetoothTimeout = 60;
        private uint _taskWaitTimeout = 300;
        private string _factoryNo;
        /// <summary>
        /// Starts true and is not read from settings by the constructor.
        /// </summary>
        private bool _useEncryption = true;

        public TORROZOProviderViewModel(KeyValueSettingsCollection settings, ITaskProvider provider) : base(settings, provider)
        {
            // Device listing has its own try block, so a failure leaves BluetoothDevices empty
            // while the settings below still load.
            try
            {
                var devices = BluetoothConnectionService.Current.Connection.GetDevices();
                // Distinct drops repeated keys, so each device name is listed once.
                BluetoothDevices.AddRange(devices
                    .Select(d => d.Key)
                    .Distinct());
            }
            catch
            {
                // error
            }

            // An exception here stops reading, and the keys after the failing one keep their
            // defaults.
            try
            {
                Selected = settings["BDN"];
                // The stored "BDN" name takes priority. A null value falls back to the first
                // listed device, or to null when none were found.
                if (Selected == null) Selected = BluetoothDevices.FirstOrDefault();

                var zip = settings["zip"];
                // Any non-empty value other than "0", such as "1", turns Zip on. Nothing here
                // turns Zip off.
                if (!string.IsNullOrEmpty(zip) && !(zip == "0")) Zip = true;

                var bto = settings["BTO"];
                // A non-numeric or negative value is ignored and leaves the default.
                if (uint.TryParse(bto, out var btoValue)) BluetoothTimeout = btoValue;

                var wt = settings["TWT"];
                // Uses the same rule as BTO. For example, "120" sets 120, while "-5" or "abc"
                // keeps 300.
                if (uint.TryParse(wt, out var wtValue)) TaskWaitTimeout = wtValue;

                var ftp = settings["FTP"];
                // Empty or missing values leave the property null, and the same rule applies to
                // each string key below.
                if (!string.IsNullOrEmpty(ftp)) Ftp = ftp;

                var ftpu = settings["FTPU"];
                if (!string.IsNullOrEmpty(ftpu)) User = ftpu;

                var ftpp = settings["FTPP"];
                if (!string.IsNullOrEmpty(ftpp)) Password = ftpp;

                var cst = settings["CST"];
                if (!string.IsNullOrEmpty(cst)) Customer = cst;

                var rest = settings["REST"];
                if (!string.IsNullOrEmpty(rest)) Rest = rest;

                var restu = settings["RESTU"];
                if (!string.IsNullOrEmpty(restu)) RestUser = restu;

                var restp = settings["RESTP"];
                if (!string.IsNullOrEmpty(restp)) RestPassword = restp;
            }
            catch
            {
                // error
            }
        }

        public string Rest
        {
            get => _rest;
            set
            {
                _rest = value;
                OnPropertyChanged(nameof(Rest));
            }
        }

        public string RestUser
        {
            get => _restUser;
            set
            {
                _restUser = value;
                OnPropertyChanged(nameof(RestUser));
            }
        }

        public string RestPassword
        {
            get => _restPassword;
            set
            {
                _restPassword = value;
                OnPropertyChanged(nameof(RestPassword));
            }
        }

        public string Ftp
        {
            get => _ftp;
            set
            {
                _ftp = value;
                OnPropertyChanged(nameof(Ftp));
            }
        }

        public string User
        {
            get => _user;
            set
            {
                _user = value;
                OnPropertyChanged(nameof(User));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public string Customer
        {
            get => _customer;
            set
            {
                _customer = value;
                OnPropertyChanged(nameof(Customer));
            }
        }

        public bool UseEncryption
        {
            get => _useEncryption;
            set
            {
                _useEncryption = value;
                OnPropertyChanged(nameof(UseEncryption));
            }
        }

        public string Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        public bool Zip
        {
            get => _zip;
            set
            {
                _zip = value;
                OnPropertyChanged(nameof(Zip));
            }
        }

        public uint BluetoothTimeout
        {
            get => _bluetoothTimeout;
            set
            {
                _bluetoothTimeout = value;
                OnPropertyChanged(nameof(BluetoothTimeout));
            }
        }

        public uint TaskWaitTimeout
        {
            get => _taskWaitTimeout;
            set
            {
                _taskWaitTimeout = value;
                OnPropertyChanged(nameof(TaskWaitTimeout));
            }
        }

        public string FactoryNo
        {
            get => _factoryNo;
            set
            {
                _factoryNo = value;
                OnPropertyChanged(nameof(FactoryNo));
            }
        }
    }
}
