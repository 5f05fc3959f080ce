using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using JalvaRel.BLE.Gui;
using Plugin.Firmware;
using Xamarin.Forms;

namespace EmbeddedRobotics.Tests.BleGui
{
    /// <summary>
    /// What the BLE app keeps once per process (BleService's adapters and devices, the DependencyService
    /// registrations, Application.Current, the data root, the dialogs): taken when a host of the app starts
    /// and given back when it ends, so the next test (of this app or another) finds what was there before.
    /// </summary>
    public sealed class BleAppState : IDisposable
    {
        // Xamarin.Forms keeps its registrations in these two statics and offers no way to take one back.
        static readonly IDictionary Registered = (IDictionary)Field("DependencyImplementations");
        static readonly IList Types = (IList)Field("DependencyTypes");
        static readonly object Lock = Field("s_dependencyLock");

        readonly DictionaryEntry[] _registered;
        readonly object[] _types;
        readonly Application _application = Application.Current;
        readonly string _root = Xamarin.Essentials.FileSystem.Root;
        readonly Func<System.Collections.Generic.List<FirmwareInfo>> _firmware = FirmwareUpdaterImplementation.FirmwareInfoLoader;
        readonly BleService _ble = BleService.Instance;
        readonly JalvaRel.BLE.IBleDataAdapter _adapter;
        readonly JalvaRel.BLE.IDatabaseAdapter _database;
        readonly JalvaRel.BLE.IBleKeyStorage _keys;
        readonly DemoDevices _demo;

        static object Field(string name) =>
            typeof(DependencyService).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null)
            ?? throw new MissingFieldException(nameof(DependencyService), name);

        public BleAppState()
        {
            if (!Xamarin.Forms.Forms.IsInitialized)
                Xamarin.Forms.Forms.Init(null, null);
            lock (Lock)
            {
                _registered = Registered.Keys.Cast<object>().Select(k => new DictionaryEntry(k, Registered[k])).ToArray();
                _types = Types.Cast<object>().ToArray();
            }
            (_adapter, _database, _keys, _demo) = (_ble.BleAdapter, _ble.DatabaseAdapter, _ble.KeyStorage, _ble.DemoDevices);
            ClearDialogs();
            FileSystemTools.PendingKeystore = null;
            _ble.ResetDevices();
        }

        static void ClearDialogs()
        {
            lock (Xamarin.Forms.Forms.Dialogs)
                Xamarin.Forms.Forms.Dialogs.Clear();
        }

        public void Dispose()
        {
            // As MainActivity does when it replaces the scanner: the old one is disposed (its restart timer too).
            if (_ble.BleAdapter != _adapter)
                _ble.BleAdapter?.Dispose();
            _ble.ResetDevices();
            (_ble.BleAdapter, _ble.DatabaseAdapter, _ble.KeyStorage, _ble.DemoDevices) = (_adapter, _database, _keys, _demo);
            // Only what was added or replaced changes: other threads may be reading them.
            lock (Lock)
            {
                foreach (var key in Registered.Keys.Cast<object>().Where(k => !_registered.Any(e => e.Key == k)).ToList())
                    Registered.Remove(key);
                foreach (var entry in _registered.Where(e => Registered[e.Key] != e.Value))
                    Registered[entry.Key] = entry.Value;
                for (int i = Types.Count - 1; i >= 0; i--)
                    if (!_types.Contains(Types[i]))
                        Types.RemoveAt(i);
            }
            ClearDialogs();
            FileSystemTools.PendingKeystore = null;
            FirmwareUpdaterImplementation.FirmwareInfoLoader = _firmware;
            Xamarin.Essentials.FileSystem.Root = _root;
            Application.Current = _application;
        }
    }
}
