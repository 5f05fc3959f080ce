using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using netExtensionLib.Dataset;
using SQLite;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// Demo sensors: replays recorded advertisements (ad.db, table DemoAd: Address "AA-BB-..",
    /// Rssi, Name, Payload) every second as if scanned, for the given device types (template keys
    /// in Name; all when none are given), and answers their settings from data.db (table DemoData:
    /// Address, Data = MultipurposeDataset bytes). With record set, settings read from real
    /// devices are added to data.db.
    /// </summary>
    public class DemoDevices
    {
        [Table("DemoAd")]
        public class DemoAd
        {
            public string Address { get; set; }
            public int Rssi { get; set; }
            public string Name { get; set; }
            public byte[] Payload { get; set; }
        }

        [Table("DemoData")]
        public class DemoData
        {
            [PrimaryKey]
            public string Address { get; set; }
            public byte[] Data { get; set; }
        }

        private readonly bool _record;
        private readonly string[] _types;
        private Timer _timer;
        private List<DemoAd> _ads;

        public DemoDevices(string path, bool record, string[] types)
        {
            _record = record;
            _types = types ?? new string[0];
            AdPath = Path.Combine(path, "ad.db");
            DataPath = Path.Combine(path, "data.db");
        }

        public string AdPath { get; }
        public string DataPath { get; }

        public bool HasFiles => File.Exists(AdPath) && File.Exists(DataPath);

        public void CopyFiles(byte[] ad, byte[] data)
        {
            File.WriteAllBytes(AdPath, ad);
            File.WriteAllBytes(DataPath, data);
        }

        /// <summary>False when the demo files are missing or hold no advertisement.</summary>
        public bool Start()
        {
            if (!HasFiles)
                return false;
            using (var db = new SQLiteConnection(AdPath))
                _ads = db.Table<DemoAd>().ToList().Where(a => _types.Length == 0 || _types.Contains(a.Name)).ToList();
            if (_ads.Count == 0)
                return false;
            Stop();
            _timer = new Timer(_ => Replay(), null, 0, 1000);
            return true;
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private void Replay()
        {
            foreach (var ad in _ads)
            {
                try
                {
                    BleService.Instance.Receive(new BleData
                    {
                        Address = PDUnit.Communication.BleAddress.Parse(ad.Address, '-').Data,
                        Rssi = ad.Rssi,
                        DeviceName = ad.Name,
                        Payload = ad.Payload
                    }, true);
                }
                catch
                {
                }
            }
        }

        private DemoData Find(BleDevice device)
        {
            using (var db = new SQLiteConnection(DataPath))
            {
                db.CreateTable<DemoData>();
                return db.Find<DemoData>(device.Address.Address);
            }
        }

        /// <summary>The demo settings of the device, or null when the demo has none.</summary>
        public MultipurposeDataset ReadData(BleDevice device)
        {
            var data = Find(device);
            return data?.Data == null ? null : MultipurposeDataset.Parse(data.Data);
        }

        public bool HasData(BleDevice device) => Find(device)?.Data != null;

        public void AppendData(BleDevice device, MultipurposeDataset dataset)
        {
            if (!_record || dataset == null)
                return;
            using (var db = new SQLiteConnection(DataPath))
            {
                db.CreateTable<DemoData>();
                db.InsertOrReplace(new DemoData { Address = device.Address.Address, Data = dataset.ToByteArray() });
            }
        }
    }
}
