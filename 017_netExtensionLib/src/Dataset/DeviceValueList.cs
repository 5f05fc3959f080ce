/*
 * Holds a device's register values (address to float) with descriptive metadata, and converts them
 * to and from a MultipurposeDataset for storage in files. CreateDataset writes the metadata as
 * UTF-8 byte arrays into the reserved channel ushort.MaxValue. It writes each register as its own
 * channel carrying one float under "v". FromDataset reverses that layout, and
 * FromFile/FromFileAsync parse a whole file through it and remember its path. Setting Name or
 * Group also raises PropertyChanged for Title, since Title is derived from them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace netExtensionLib.Dataset
{
    /// <summary>
    /// Список значений регистров
    /// </summary>
    public class DeviceValueList : INotifyPropertyChanged
    {
        public DeviceValueList()
        { }

        /// <summary>
        /// Словарь значений или уставок регистров
        /// </summary>
        public ConcurrentDictionary<ushort, float> Values { get; } = new ConcurrentDictionary<ushort, float>();

        public string DeviceType { get; set; }
        public string Path { get; set; }
        /// <summary>
        /// Null when Path is null or empty; otherwise only the last path segment, e.g.
        /// "dir/pump.drmd" gives "pump.drmd".
        /// </summary>
        public string FileName => string.IsNullOrEmpty(Path) ? null : System.IO.Path.GetFileName(Path);
        public byte[] BlockData { get; set; }

        /// <summary>
        /// File extension without the leading dot.
        /// </summary>
        public const string EXTENSION = "drmd";
        private const string NAME = "NAME";
        private const string GROUP = "GROUP";
        private const string DEVICETYPE = "DEVICETYPE";
        private const string BLOCKDATA = "BLOCKDATA";
        private const string VALUE = "v"; // Фактическое значение регистра

        /// <summary>
        /// Null parts become empty text, so DeviceType "T", Name "N" and no Group give "T:N:".
        /// </summary>
        public string Key => DeviceType + ":" + Name + ":" + Group;

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
                // Title depends on Name, so its listeners are notified as well.
                OnPropertyChanged(nameof(Title));
            }
        }

        private string _group;
        public string Group
        {
            get => _group;
            set
            {
                _group = value;
                OnPropertyChanged(nameof(Group));
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Создание пакета
        /// </summary>
        public static MultipurposeDataset CreateDataset<T>(IEnumerable<T> items, string deviceType, Func<T, float> valueSelector, Func<T, ushort> addressSelector, string name = null, string group = null, byte[] blockdata = null) //T - KeyValuePair<TAddress, TValue>
        {
            var blockDs = new MultipurposeDataset();

            // Channel ushort.MaxValue (65535) holds the metadata and is always created here, so an
            // item whose address is 65535 is later skipped by the ContainsKey check.
            blockDs.GetOrCreate(ushort.MaxValue).AddByteArray(DEVICETYPE, Encoding.UTF8.GetBytes(deviceType));
            if (!string.IsNullOrEmpty(name)) blockDs.GetOrCreate(ushort.MaxValue).AddByteArray(NAME, Encoding.UTF8.GetBytes(name));
            if (!string.IsNullOrEmpty(group)) blockDs.GetOrCreate(ushort.MaxValue).AddByteArray(GROUP, Encoding.UTF8.GetBytes(group));
            // Name and group are stored only when non-empty, and block data only when non-null, so
            // FromDataset leaves the missing ones null.
            if (blockdata != null) blockDs.GetOrCreate(ushort.MaxValue).AddByteArray(BLOCKDATA, blockdata);
            foreach (var data in items)
            {
                ushort address = addressSelector(data);
                float value = valueSelector(data);
                // When two items share an address, the first one's value is kept and later ones
                // are ignored.
                if (blockDs.Channels.ContainsKey(address)) continue;
                var channel = blockDs.GetOrCreate(address);
                channel.AddFloat(VALUE, value);
            }
            return blockDs;
        }

        /// <summary>
        /// Конвертирование в пакет
        /// </summary>
        public MultipurposeDataset ToDataset() => CreateDataset(Values, DeviceType, v => v.Value, v => v.Key, Name, Group, BlockData);

        /// <summary>
        /// Загрузка пакета в лист значений регистров
        /// </summary>
        public static DeviceValueList FromDataset(MultipurposeDataset dataset)
        {
            DeviceValueList list = new DeviceValueList();
            // Metadata is optional: a dataset without channel 65535 yields a list whose
            // DeviceType, Name, Group and BlockData are all null.
            if (dataset.Channels.TryGetValue(ushort.MaxValue, out MultipurposeDatasetChannel channell))
            {
                if (channell.Parameters.TryGetValue(DEVICETYPE, out MultipurposeDatasetParameter prmdtype)) list.DeviceType = Encoding.UTF8.GetString(prmdtype.Data);
                if (channell.Parameters.TryGetValue(NAME, out MultipurposeDatasetParameter prmname)) list.Name = Encoding.UTF8.GetString(prmname.Data);
                if (channell.Parameters.TryGetValue(GROUP, out MultipurposeDatasetParameter prmgroup)) list.Group = Encoding.UTF8.GetString(prmgroup.Data);
                if (channell.Parameters.TryGetValue(BLOCKDATA, out MultipurposeDatasetParameter prmblckdata)) list.BlockData = prmblckdata.Data;
            }

            foreach (var chnpair in dataset.Channels)
            {
                // Skips the metadata channel; any other channel lacking a "v" parameter is ignored
                // rather than failing.
                if (chnpair.Key == ushort.MaxValue) continue;
                if (chnpair.Value.Parameters.TryGetValue(VALUE, out MultipurposeDatasetParameter prm))
                    list.Values.TryAdd(chnpair.Key, prm.GetFloat().Value);
            }
            return list;
        }

        /// <summary>
        /// Загрузка пакета из файла
        /// </summary>
        public static DeviceValueList FromFile(string fileName)
        {
            // Throws a plain Exception, not FileNotFoundException, when the file is missing.
            if (!File.Exists(fileName)) throw new Exception("File not exists!");

            // The whole file is read into memory and parsed before Path is set on the result.
            var blockdataset = FromDataset(MultipurposeDataset.Parse(File.ReadAllBytes(fileName)));
            if (blockdataset != null) blockdataset.Path = fileName;
            return blockdataset;
        }

        /// <summary>
        /// Асинхронная загрузка пакета из файла
        /// </summary>
        public static async Task<DeviceValueList> FromFileAsync(string fileName)
        {
            // Runs the synchronous load on a thread-pool thread; exceptions from FromFile surface
            // when the task is awaited.
            return await Task.Run(() => FromFile(fileName));
        }

        public string Title
        {
            get
            {
                // Fallback order: "Name (Group)" when both are set, else Name, else the file name
                // without extension, else DeviceType; a Group without a Name is never shown.
                if (!string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Group))
                    return $"{Name} ({Group})";
                else if (!string.IsNullOrEmpty(Name))
                    return Name;
                else if (!string.IsNullOrEmpty(Path))
                    return System.IO.Path.GetFileNameWithoutExtension(Path);
                else return DeviceType;
            }
        }

        public override string ToString() => Title;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
