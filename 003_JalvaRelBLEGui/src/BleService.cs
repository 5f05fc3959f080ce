using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using JalvaRel.BLE.Mapping;
using PDUnit.Communication;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The app's sensor list: turns the scanner's advertisements (BleAdapter) into devices with
    /// their template, key and values, keeps names and templates the user gave (DatabaseAdapter)
    /// and tells the pages (DeviceDaraReceived for the list, ValuesChanged for device pages).
    /// Payload byte 0 is the packet kind: 0 carries values (BleSignalSet), 1 the device's own
    /// name (SignalPageManager.GetInternalName).
    /// </summary>
    public class BleService
    {
        public static BleService Instance { get; } = new BleService();

        private readonly object _lock = new object();
        private readonly List<BleDevice> _devices = new List<BleDevice>();
        private List<SignalGroup> _templates;
        private DeviceSaveInfoCollection _saved;
        private IBleDataAdapter _subscribed;

        public IBleDataAdapter BleAdapter { get; set; }
        private IDatabaseAdapter _database;

        /// <summary>A new adapter (the activity recreated) drops the templates and devices loaded from the old one.</summary>
        public IDatabaseAdapter DatabaseAdapter
        {
            get => _database;
            set
            {
                lock (_lock)
                {
                    _database = value;
                    _templates = null;
                    _saved = null;
                }
            }
        }
        public IBleKeyStorage KeyStorage { get; set; } = new BleKeyStorage();
        public DemoDevices DemoDevices { get; set; }

        public event BleDeviceValuesChangedEventHandler DeviceDaraReceived;
        public event BleDeviceValuesChangedEventHandler ValuesChanged;

        /// <summary>A copy of the devices seen since the last reset.</summary>
        public List<BleDevice> Devices
        {
            get
            {
                lock (_lock)
                    return _devices.ToList();
            }
        }

        public SignalGroupCollection TemplatesOverride { get; private set; } = new SignalGroupCollection();

        /// <summary>The shipped templates followed by the user's own (TemplatesOverride).</summary>
        public List<SignalGroup> AllTempales
        {
            get
            {
                LoadTemplates();
                return (_templates ?? new List<SignalGroup>()).Concat(TemplatesOverride.Items).ToList();
            }
        }

        /// <summary>Once per DatabaseAdapter set.</summary>
        private void LoadTemplates()
        {
            if (_templates != null || DatabaseAdapter == null)
                return;
            _templates = DatabaseAdapter.LoadTemplates()?.Items ?? new List<SignalGroup>();
            TemplatesOverride = DatabaseAdapter.LoadTemplatesOverride() ?? new SignalGroupCollection();
            _saved = DatabaseAdapter.LoadDeviceInfo() ?? new DeviceSaveInfoCollection();
        }

        /// <summary>
        /// Loads templates and saved devices once and starts the scanner if it is not running.
        /// </summary>
        public void Init()
        {
            lock (_lock)
            {
                LoadTemplates();
                var adapter = BleAdapter;
                if (adapter == null)
                    return;
                if (_subscribed != adapter)
                {
                    if (_subscribed != null)
                        _subscribed.NewData -= Adapter_NewData;
                    adapter.NewData += Adapter_NewData;
                    _subscribed = adapter;
                }
                if (!adapter.IsRunning)
                    adapter.Start();
            }
        }

        /// <summary>Stops the scanner and waits the given time for the radio to settle.</summary>
        public void Stop(int milliseconds)
        {
            BleAdapter?.Stop();
            Thread.Sleep(milliseconds);
        }

        private void Adapter_NewData(object sender, BleDataEventArgs e)
        {
            Receive(e.Data, false);
        }

        /// <summary>
        /// Takes one advertisement: finds or adds its device, decodes its values (an encrypted
        /// device without a key waits in KeyStorage.PendingDevices) and tells the pages.
        /// </summary>
        public BleDevice Receive(BleData data, bool isDemo)
        {
            if (data?.Address == null || data.Payload == null || data.Payload.Length == 0)
                return null;
            var address = new BleAddress(data.Address);
            BleDevice device;
            lock (_lock)
            {
                device = _devices.FirstOrDefault(d => d.Address.IsEqyals(address));
                if (device == null)
                {
                    device = CreateDevice(address, data.DeviceName);
                    _devices.Add(device);
                }
            }
            device.IsDemo = isDemo;
            device.Rssi = data.Rssi;
            device.Updated = DateTime.Now;
            if (data.Payload[0] == 0 && data.Payload.Length >= BleSignalSet.HEADERSIZE && device.Template != null)
            {
                BleAesKey key = null;
                if (device.Template.IsEncrypted)
                {
                    key = KeyStorage.TryGetPassord(address.Address, device.Template, data.Payload);
                    if (key == null)
                    {
                        device.IsPending = true;
                        return device;
                    }
                }
                try
                {
                    device.SignalSet = BleSignalSet.Create(data, device.Template, key);
                    device.IsPending = false;
                }
                catch (CryptographicException)
                {
                    // A key that no longer fits: forget it and wait for a new one.
                    KeyStorage.Items.TryRemove(address.Address, out _);
                    KeyStorage.AddPendingDevice(address.Address, device.Template, data.Payload);
                    device.IsPending = true;
                    return device;
                }
                device.UpdateValues();
                DatabaseAdapter?.InsertValues(device);
            }
            device.IsVisible = true;
            var args = new BleDeviceValuesChangedEventArgs(device, data);
            ValuesChanged?.Invoke(this, args);
            if (!device.IsPending)
                DeviceDaraReceived?.Invoke(this, args);
            return device;
        }

        private BleDevice CreateDevice(BleAddress address, string advertisedName)
        {
            var templates = AllTempales;
            var saved = _saved?.Items.FirstOrDefault(s => s.Address != null && s.Address.IsEqyals(address));
            var device = new BleDevice { Address = address, Name = saved?.Name };
            device.Template = templates.FirstOrDefault(t => saved?.TemplateName != null && t.Name == saved.TemplateName)
                ?? templates.FirstOrDefault(t => !string.IsNullOrEmpty(advertisedName) && t.TemplateKey == advertisedName);
            return device;
        }

        /// <summary>
        /// Keeps the names and templates the user gave to the devices, with those saved before.
        /// </summary>
        public void SaveDevices()
        {
            lock (_lock)
            {
                LoadTemplates();
                var collection = new DeviceSaveInfoCollection();
                foreach (var d in _devices.Where(d => !string.IsNullOrEmpty(d.Name) || d.Template != null))
                    collection.Items.Add(new DeviceSaveInfo { Address = d.Address, Name = d.Name, TemplateName = d.Template?.Name });
                foreach (var s in _saved?.Items ?? new List<DeviceSaveInfo>())
                    if (!collection.Items.Any(i => i.Address.IsEqyals(s.Address)))
                        collection.Items.Add(s);
                _saved = collection;
                DatabaseAdapter?.SaveDeviceInfo(collection);
            }
        }

        public void SaveTemplatesOverride()
        {
            DatabaseAdapter?.SaveTemplatesOverride(TemplatesOverride);
        }

        /// <summary>
        /// Forgets the devices seen and those waiting for a key; they come back with their next
        /// advertisement, with their saved names and templates.
        /// </summary>
        public void ResetDevices()
        {
            lock (_lock)
                _devices.Clear();
            KeyStorage?.PendingDevices.Clear();
        }

        /// <summary>
        /// Forgets the devices and the names and templates given to them (the bindings).
        /// </summary>
        public void Cleardevices()
        {
            lock (_lock)
            {
                _devices.Clear();
                _saved = new DeviceSaveInfoCollection();
                DatabaseAdapter?.SaveDeviceInfo(_saved);
            }
            KeyStorage?.PendingDevices.Clear();
        }
    }
}
