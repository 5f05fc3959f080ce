/*
 * Defines the in-memory model the data server works with. Devices hold channels of tags keyed by
 * id and derive their polling schedule from the last poll time and an interval. Settings and
 * templates load from XML. DeviceData is a binary record of channels holding named, typed
 * parameters; Save writes it and Parse reads the same layout back. Providers return
 * DataProviderResult, which holds ProviderData, then ProviderDataChannel, then ProviderDataItem,
 * and each item points back to its DataServerTag. Numbers are converted with BitConverter, so
 * bytes are in host byte order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Concurrent;
using System.IO;
using netExtensionLib.Xml;
using netExtensionLib.Dataset;

namespace JalvaRel.Vibration.Data
{
        /// <summary>
        /// Represents one polled device. It holds its channels and tags and decides when it is due
        /// for the next poll.
        /// </summary>
        public class DataServerDevice
        {
                private short? _PreviousCommunicationState = null;
                private DateTime? _ReadFrom = null;

                /// <summary>
                /// ConcurrentBag has no defined order, so FindTag searches the channels in whatever
                /// order the bag yields them.
                /// </summary>
                public ConcurrentBag<DataServerChannel> Channels { get; } = new ConcurrentBag<DataServerChannel>();

                /// <summary>
                /// Starting at MinValue makes IsPending true on the first check, so a new device is
                /// due for polling at once.
                /// </summary>
                public DateTime LastPollTime { get; set; } = DateTime.MinValue;

                public long Id { get; set; }
                public long FolderId { get; set; }

                public string ParallelKey { get; set; }

                public DataSourceSettings Settings { get; }

                public bool IsDisposed { get; set; } = false;

                public short? PreviousCommunicationState { get => _PreviousCommunicationState; set => _PreviousCommunicationState = value; }

                public DateTime? ReadFrom { get => _ReadFrom; set => _ReadFrom = value; }

                public DataServerDevice(DataSourceSettings settings, long id)
                {
                        Id = id;
                        Settings = settings;
                        // The interval is read once, here in the constructor. Later changes to the
                        // settings do not change it. It defaults to 10 s when "polling-interval"
                        // is unset.
                        PollingInterval = Settings.Settings.GetPollingInvertal();
                }

                /// <summary>
                /// Returns the first channel's tag with this id, with tag set to null when none
                /// matches. If the same id sits in several channels, which one wins depends on the
                /// bag's enumeration order.
                /// </summary>
                public bool FindTag(long tagId, out DataServerTag tag)
                {
                        tag = null;
                        foreach(var i in Channels)
                        {
                                if (i.Tags.TryGetValue(tagId, out tag))
                                        return true;
                        }

                        return false;
                }

                public bool IsPolling { get; set; }

                public TimeSpan PollingInterval { get; }

                /// <summary>
                /// Compares local time against LastPollTime, and the difference must be strictly
                /// greater than the interval. For example, with a 10 s interval and a last poll at
                /// 12:00:00, the device is not pending at 12:00:10 but is pending at 12:00:10.001.
                /// </summary>
                public bool IsPending => DateTime.Now - LastPollTime > PollingInterval;

                /// <summary>
                /// The device must be both overdue and not already being polled, which keeps a
                /// second poll from starting on top of one in progress.
                /// </summary>
                public bool ReadyToPoll => IsPolling == false && IsPending;

                public DateTime NextActivationTime => LastPollTime + PollingInterval;
                public string Title { get; set; }
        }
        /// <summary>
        /// Channel of a device, with its tags keyed by tag id in a ConcurrentDictionary, so lookups
        /// can run from several threads.
        /// </summary>
        public class DataServerChannel
        {
                public int Channel { get; set; } = 0;

                public ConcurrentDictionary<long, DataServerTag> Tags { get; } = new ConcurrentDictionary<long, DataServerTag>();

                public long? FolderId { get; set; }
        }
        /// <summary>
        /// A tag on a device. Besides its identity and settings, it carries per-tag values kept
        /// between polls: a previous comparing value, a last state and a last threshold sign. All
        /// of these are null until assigned.
        /// </summary>
        public class DataServerTag
        {
                private double? _PrefiousComparsingValue = null;
                private int? _LastState = null;
                private int? _LastThresholdSign = null;

                public DataServerTag(DataServerDevice parent, long id)
                {
                        Parent = parent;
                        Id = id;
                }

                public long Id { get; set; }
                public DataServerDevice Parent { get; }
                public int Channel { get; set; }
                public string Key { get; set; }
                public TagInfo Settings { get; set; }

                public double? PrefiousComparsingValue { get => _PrefiousComparsingValue; set => _PrefiousComparsingValue = value; }
                public int? LastState { get => _LastState; set => _LastState = value; }
                public int? LastThresholdSign { get => _LastThresholdSign; set => _LastThresholdSign = value; }
        }
        public class SourceSettings:BaseSettings
        {
                /// <summary>
                /// Reads "polling-interval" as whole seconds, so "30" gives 30 s. A missing or
                /// empty key gives 10 s. Non-numeric text makes Convert.ToInt32 throw
                /// FormatException.
                /// </summary>
                public TimeSpan GetPollingInvertal()
                {
                        if (TryGetValue("polling-interval", out string value))
                        {
                                return TimeSpan.FromSeconds(Convert.ToInt32(value));
                        }
                        else
                                return TimeSpan.FromSeconds(10);
                }
                /// <summary>
                /// A missing, empty or non-integer "online" value counts as online. Only a value of
                /// zero or below gives false.
                /// </summary>
                public bool Online => GetBool("online") ?? true;

                /// <summary>
                /// When both "ip" and "port" are set, they are joined with a colon; for example, ip
                /// devA and port 502 give "devA:502". Otherwise each call returns a new random
                /// Guid, so the key differs from call to call.
                /// </summary>
                public string GetParallelKey()
                {
                        if (TryGetValue("ip", out string ip)
                                && TryGetValue("port", out string port))
                                return ip + ":" + port;

                        else
                                return Guid.NewGuid().ToString();
                }
        }
        /// <summary>
        /// Pairs a provider id, written as the "provider" XML attribute, with the source settings.
        /// </summary>
        public class DataSourceSettings
        {
                [System.Xml.Serialization.XmlAttribute("provider")]
                public string ProviderId { get; set; }

                public SourceSettings Settings { get; set; } = new SourceSettings();

                [System.Xml.Serialization.XmlIgnore]
                public bool IsValid { get => string.IsNullOrEmpty(ProviderId) == false; }

                public string ToXml()
                {
                        return this.StringSerializeAs();
                }
                public static DataSourceSettings FromXml(string xml)
                {
                        return xml.StringDeserializeAs<DataSourceSettings>();
                }
        }
        /// <summary>
        /// Device template loaded from a .vdtpl XML file. It lists the allowed providers, the
        /// default provider and settings, and the channels with their tags.
        /// </summary>
        public class DataSourceTemplate
        {
                public const string EXT = "vdtpl";

                /// <summary>
                /// This static list is not filled by anything in this class. LoadTemplates only
                /// returns its list.
                /// </summary>
                public static List<DataSourceTemplate> All { get; set; }

                public List<string> AvailableProviders { get; } = new List<string>();
                [System.Xml.Serialization.XmlAttribute("defaultProvider")]
                public string DefaultProviderId { get; set; }

                public SourceSettings DefaultSettings { get; set; } = new SourceSettings();

                [System.Xml.Serialization.XmlAttribute("device")]
                public string Device { get; set; }
                [System.Xml.Serialization.XmlAttribute("title")]
                public string Title { get; set; }
                [System.Xml.Serialization.XmlAttribute("culture")]
                public string Cunture { get; set; }

                /// <summary>
                /// Not stored in the XML. LoadTemplates fills it with the file name, without the
                /// directory.
                /// </summary>
                [System.Xml.Serialization.XmlIgnore]
                public string FileName { get; set; }

                public List<DataSourceTemplateChannel> Channels { get; set; }

                public static DataSourceTemplate FromFile(string path)
                {
                        return path.FileDeserializeAs<DataSourceTemplate>();
                }
                public void SaveFile(string path)
                {
                        this.FileSerializeAs(path);
                }
                /// <summary>
                /// Searches the folder and all its subfolders for *.vdtpl files. A file that fails
                /// to deserialize is skipped silently. A missing directory makes EnumerateFiles
                /// throw, because that call sits outside the try.
                /// </summary>
                public static List<DataSourceTemplate> LoadTemplates(string path)
                {
                        var result = new List<DataSourceTemplate>();
                        foreach (var s in Directory.EnumerateFiles(path, "*." + EXT, SearchOption.AllDirectories))
                        {
                                try
                                {
                                        var t = FromFile(s);
                                        // Only the file name is kept, so two templates with the
                                        // same name in different subfolders end up with equal
                                        // FileName values.
                                        t.FileName = Path.GetFileName(s);
                                        result.Add(t);
                                }
                                catch
                                {
                                }
                        }
                        return result;
                }
        }
        public class DataSourceTemplateChannel
        {
                [System.Xml.Serialization.XmlAttribute("channel")]
                public int Channel { get; set; } = 0;

                public List<TagInfo> Tags { get; set; } = new List<TagInfo>();
        }


        /// <summary>
        /// Binary record of one device reading. Its channels are keyed by a ushort number, and each
        /// channel holds named, typed parameters.
        /// </summary>
        public class DeviceData
        {
                public Dictionary<ushort, DeviceDataChannel> Channels { get; } = new Dictionary<ushort, DeviceDataChannel>();

                /// <summary>
                /// Defaults to the current time in UTC. Parse overwrites it with the stored ticks,
                /// marked as UTC.
                /// </summary>
                public DateTime TimeUtc { get; set; } = DateTime.Now.ToUniversalTime();
                public DateTime TimeLocal => TimeUtc.ToLocalTime();

                /// <summary>
                /// Returns the existing channel for this index, or creates and registers a new one.
                /// Repeated calls with the same index therefore return the same object.
                /// </summary>
                public DeviceDataChannel GetOrCreate(ushort channelIndex)
                {
                        if(Channels.TryGetValue(channelIndex, out DeviceDataChannel result) == false)
                        {
                                result = new DeviceDataChannel(this);
                                Channels.Add(channelIndex, result);
                        }

                        return result;
                }

                public byte[] ToByteArray()
                {
                        using (var stream = new MemoryStream())
                        {
                                Save(stream);
                                return stream.ToArray();
                        }
                }

                /// <summary>
                /// FileMode.Create truncates an existing file before writing.
                /// </summary>
                public void Save(string fileName)
                {
                        using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                        {
                                Save(stream);
                        }
                }
                /// <summary>
                /// The layout is: 8 bytes of ticks, 2 bytes of channel count, then for each channel
                /// 2 bytes of channel number and 2 bytes of parameter count. Each parameter then
                /// adds 1 type byte, 1 name-length byte, the UTF-8 name bytes, a size field and the
                /// data. For example, channel 1 holding a Float named "rms" takes 8+2+2+2+1+1+3+1+4
                /// = 24 bytes.
                /// </summary>
                public void Save(Stream stream)
                {
                        // Записыать врема
                        stream.Write(BitConverter.GetBytes(TimeUtc.Ticks), 0, 8);
                        // Записать колчество канаов
                        stream.Write(BitConverter.GetBytes((ushort)Channels.Count), 0, 2);
                        foreach (var i in Channels)
                        {
                                //Записать номер канала
                                stream.Write(BitConverter.GetBytes(i.Key), 0, 2);
                                //Записать количество параметров канала
                                stream.Write(BitConverter.GetBytes((ushort)i.Value.Parameters.Count), 0, 2);
                                foreach (var j in i.Value.Parameters)
                                {
                                        //Записать тип данных параметра
                                        stream.WriteByte((byte)j.Value.Type);
                                        //Записать название параметра canals
                                        var nameC = Encoding.UTF8.GetBytes(j.Key);
                                        // A single length byte precedes the name. Parse reads back
                                        // exactly as many name bytes as this byte gives.
                                        stream.WriteByte((byte)nameC.Length);
                                        stream.Write(nameC, 0, Math.Min(nameC.Length, 255));

                                        //Записать размер данных параметра
                                        if (j.Value.IsOneByteDataSize)
                                                stream.WriteByte((byte)j.Value.Data.Length);
                                        else
                                                stream.Write(BitConverter.GetBytes((int)j.Value.Data.Length), 0, 4);

                                        //Записать данные
                                        stream.Write(j.Value.Data, 0, j.Value.Data.Length);
                                }
                        }
                }

                /// <summary>
                /// Reads the layout that Save writes. Zero-size parameters and repeated names are
                /// not added to the result.
                /// </summary>
                public static DeviceData Parse(Stream stream)
                {
                        var result = new DeviceData();
                        // Parsing always starts from offset 0, whatever the stream's current
                        // position.
                        if (stream.Position != 0)
                                stream.Position = 0;

                        var buffer = new byte[8];
                        stream.Read(buffer, 0, 8);
                        // The ticks are taken as UTC, matching Save, which writes TimeUtc.
                        result.TimeUtc = new DateTime(BitConverter.ToInt64(buffer, 0), DateTimeKind.Utc);
                        stream.Read(buffer, 0, 2);
                        var channelCount = BitConverter.ToUInt16(buffer, 0);
                        for (int i = 0; i < channelCount; i++)
                        {
                                stream.Read(buffer, 0, 2);
                                var channel = BitConverter.ToUInt16(buffer, 0);
                                // A channel number that appears twice merges into the same channel
                                // object through GetOrCreate.
                                var chelObj = result.GetOrCreate(channel);
                                //Parameters
                                stream.Read(buffer, 0, 2);
                                ushort paramCount = BitConverter.ToUInt16(buffer, 0);
                                for (int j = 0; j < paramCount; j++)
                                {
                                        // The type byte is cast to the enum unchecked. Any value
                                        // other than ByteArray or FloatArray then takes the
                                        // one-byte size path below.
                                        DeviceDataType type = (DeviceDataType)((byte)stream.ReadByte());
                                        byte[] nameC = new byte[(byte)stream.ReadByte()];
                                        stream.Read(nameC, 0, nameC.Length);
                                        var name = Encoding.UTF8.GetString(nameC);

                                        var dataSize = 0;
                                        if (DeviceDataParameter.IsOneByteSize(type))
                                                dataSize = stream.ReadByte();
                                        else
                                        {
                                                stream.Read(buffer, 0, 4);
                                                dataSize = BitConverter.ToInt32(buffer, 0);
                                        }


                                        // A parameter with size 0 is neither read nor added. For
                                        // example, an empty ByteArray written by Save comes back
                                        // without its key.
                                        if (dataSize > 0)
                                        {
                                                // The bound check needs stream.Length, so it
                                                // requires a stream that can seek.
                                                if (dataSize > stream.Length - stream.Position)
                                                        throw new InvalidDataException("Parameter data size exceeds the remaining stream length.");

                                                var param = new DeviceDataParameter(chelObj)
                                                {
                                                        Data = new byte[dataSize],
                                                        Type = type
                                                };

                                                stream.Read(param.Data, 0, param.Data.Length);
                                                // For a repeated name within one channel, the first
                                                // parameter is kept. The later one's bytes are still
                                                // consumed, so the reading position stays aligned.
                                                if (chelObj.Parameters.ContainsKey(name) == false)
                                                        chelObj.Parameters.Add(name, param);
                                        }
                                }
                        }

                        return result;
                }
                public static DeviceData Parse(byte[] data)
                {
                        using (var stream = new MemoryStream(data))
                        {
                                return Parse(stream);
                        }
                }
                public static DeviceData Parse(string fileName)
                {
                        using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                        {
                                return Parse(stream);
                        }
                }

                /// <summary>
                /// Shows the time converted to local time.
                /// </summary>
                public override string ToString() => $"{TimeLocal}: channel count = {Channels.Count}";
        }
        /// <summary>
        /// Named parameters of one channel, with a link back to the owning record.
        /// </summary>
        public class DeviceDataChannel
        {
                public DeviceData Parent { get; set; }
                public Dictionary<string, DeviceDataParameter> Parameters { get; } = new Dictionary<string, DeviceDataParameter>();

                public DeviceDataChannel(DeviceData parent)
                {
                        Parent = parent;
                }

                /// <summary>
                /// A null or empty key, or a key already present, is ignored without an error, so
                /// the first value added under a name wins.
                /// </summary>
                public void TryAdd(string key, DeviceDataParameter param)
                {
                        if (string.IsNullOrEmpty(key) || Parameters.ContainsKey(key))
                                return;

                        Parameters.Add(key, param);
                }

                /// <summary>
                /// Each Add helper packs the value into bytes of the matching type and goes through
                /// TryAdd, so the same duplicate rule applies.
                /// </summary>
                public void AddFloat(string key, float value) => TryAdd(key, DeviceDataParameter.CreateFloat(this, value));
                public void AddShort(string key, short value) => TryAdd(key, DeviceDataParameter.CreateShort(this, value));
                public void AddUShort(string key, ushort value) => TryAdd(key, DeviceDataParameter.CreateUShort(this, value));
                public void AddSByte(string key, sbyte value) => TryAdd(key, DeviceDataParameter.CreateSByte(this, value));
                public void AddByte(string key, byte value) => TryAdd(key, DeviceDataParameter.CreateByte(this, value));
                public void AddByteArray(string key, byte[] value) => TryAdd(key, DeviceDataParameter.CreateByteArray(this, value));
                public void AddFloatArray(string key, float[] value) => TryAdd(key, DeviceDataParameter.CreateFloatArray(this, value));

                public override string ToString() => $"Parameter count = {Parameters.Count}";
        }
        /// <summary>
        /// One typed value stored as raw bytes.
        /// </summary>
        public class DeviceDataParameter
        {
                public DeviceDataChannel Parent { get; }
                /// <summary>
                /// The type defaults to Float until it is set.
                /// </summary>
                public DeviceDataType Type { get; set; } = DeviceDataType.Float;
                public byte[] Data { get; set; }

                public bool IsOneByteDataSize => IsOneByteSize(Type);

                public DeviceDataParameter(DeviceDataChannel parent)
                {
                        Parent = parent;
                }

                /// <summary>
                /// Only ByteArray and FloatArray use a 4-byte size field. Every other value,
                /// including ones not named here, uses one byte. Save and Parse both rely on this
                /// same choice.
                /// </summary>
                public static bool IsOneByteSize(DeviceDataType type)
                {
                        return type switch
                        {
                                DeviceDataType.ByteArray => false,
                                DeviceDataType.FloatArray => false,
                                _ => true
                        };
                }

                /// <summary>
                /// Decodes a scalar from offset 0 in host byte order. Array types and unlisted
                /// types give null. Data shorter than the type needs throws.
                /// </summary>
                public double? GetDouble()
                {
                        switch (Type)
                        {
                                case DeviceDataType.Byte:
                                        return this.Data[0];
                                case DeviceDataType.SByte:
                                        return (sbyte)this.Data[0];
                                case DeviceDataType.Short:
                                        return BitConverter.ToInt16(this.Data, 0);
                                case DeviceDataType.UShort:
                                        return BitConverter.ToUInt16(this.Data, 0);
                                case DeviceDataType.Float:
                                        return BitConverter.ToSingle(this.Data, 0);

                                default:
                                        return null;
                        }
                }

                public static DeviceDataParameter CreateFloat(DeviceDataChannel channel, float value)
                {
                        return new DeviceDataParameter(channel)
                        {
                                Data = BitConverter.GetBytes(value),
                                Type = DeviceDataType.Float,
                        };
                }
                public static DeviceDataParameter CreateShort(DeviceDataChannel channel, short value)
                {
                        return new DeviceDataParameter(channel)
                        {
                                Data = BitConverter.GetBytes(value),
                                Type = DeviceDataType.Short,
                        };
                }
                public static DeviceDataParameter CreateUShort(DeviceDataChannel channel, ushort value)
                {
                        return new DeviceDataParameter(channel)
                        {
                                Data = BitConverter.GetBytes(value),
                                Type = DeviceDataType.UShort,
                        };
                }
                public static DeviceDataParameter CreateSByte(DeviceDataChannel channel, sbyte value)
                {
                        return new DeviceDataParameter(channel)
                        {
                                Data = new byte[] { (byte)value },
                                Type = DeviceDataType.SByte,
                        };
                }
                public static DeviceDataParameter CreateByte(DeviceDataChannel channel, byte value)
                {
                        return new DeviceDataParameter(channel)
                        {
                                Data = new byte[] { value },
                                Type = DeviceDataType.Byte,
                        };
                }
                public static DeviceDataParameter CreateByteArray(DeviceDataChannel channel, byte[] value)
                {
                        return new DeviceDataParameter(channel)
                        {
                                Data = value,
                                Type = DeviceDataType.ByteArray,
                        };
                }
                public static DeviceDataParameter CreateFloatArray(DeviceDataChannel channel, float[] value)
                {
                        // Uses 4 bytes per float, so 3 floats take 12 bytes. BlockCopy copies the
                        // raw bits in host byte order.
                        var result = new DeviceDataParameter(channel)
                        {
                                Data = new byte[value.Length * 4],
                                Type = DeviceDataType.FloatArray,
                        };

                        Buffer.BlockCopy(value, 0, result.Data, 0, result.Data.Length);
                        return result;
                }

                public override string ToString()
                {
                        if (Data == null)
                                return $"N/A";

                        switch (Type)
                        {
                                case DeviceDataType.FloatArray:
                                        // The element count is the byte length divided by 4; for
                                        // example, 12 bytes shows count = 3.
                                        return $"{this.Type}, count = {this.Data.Length / 4}";

                                case DeviceDataType.ByteArray:
                                        return $"{this.Type}, count = {this.Data.Length}";
                        }
                        // A scalar is shown to 4 decimals. When GetDouble returns null, the value
                        // part is empty.
                        return $"{this.Type}, value = {this.GetDouble():0.0000}";
                }
        }

        /// <summary>
        /// Bundles what a provider needs for one poll: the device, the log service and the shared
        /// tag-description dictionary.
        /// </summary>
        public class DataProviderContext
        {
                public ConcurrentDictionary<string, TagDescription> TagDescription { get; }
                public ServerLogService Log { get; }

                public DateTime ReadFrom { get; set; }

                public DataServerDevice Device { get; set; }

                public DataProviderContext(DataServerDevice device, ServerLogService log, ConcurrentDictionary<string, TagDescription> tagDescription)
                {
                        TagDescription = tagDescription;
                        Device = device;
                        Log = log;
                }
        }
        public class DataProviderResult
        {
                public DataProviderContext Context { get; }

                public bool CommunicationFault { get; set; } = false;
                /// <summary>
                /// A faulted result has CommunicationFault set and an empty Data list.
                /// </summary>
                public static DataProviderResult Fault(DataProviderContext context) => new DataProviderResult(context)
                {
                        CommunicationFault = true
                };

                public List<ProviderData> Data { get; set; } = new List<ProviderData>();

                public DataProviderResult(DataProviderContext context)
                {
                        Context = context;
                }
        }
        /// <summary>
        /// One settings pair, written as XML attributes, with a type tag and an optional display
        /// label.
        /// </summary>
        public class KVParam
        {
                [System.Xml.Serialization.XmlAttribute("key")]
                public string Key { get; set; }
                [System.Xml.Serialization.XmlAttribute("value")]
                public string Value { get; set; }
                [System.Xml.Serialization.XmlIgnore]
                public bool IsBoolean { get => Type == "bool"; }

                [System.Xml.Serialization.XmlIgnore]
                public bool BooleanValue
                {
                        get
                        {
                                // An integer above 0 means true. "1" gives true, while "0", "-1"
                                // or "abc" give false.
                                if (int.TryParse(Value, out int iv))
                                        return iv > 0;

                                return false;
                        }
                        set
                        {
                                // Setting the value writes "1" or "0" and also marks the pair's
                                // type as "bool".
                                if (value) Value = "1";
                                else Value = "0";

                                Type = "bool";
                        }
                }

                [System.Xml.Serialization.XmlAttribute("info")]
                public string Info { get; set; }
                [System.Xml.Serialization.XmlIgnore]
                public string ActualName { get => string.IsNullOrEmpty(Info) ? Key : Info; }

                [System.Xml.Serialization.XmlAttribute("type")]
                public string Type { get; set; } = "string";
                [System.Xml.Serialization.XmlAttribute("hidden")]
                public bool Hidden { get; set; } = false;
        }
        /// <summary>
        /// One time-stamped set of channel values that a provider returns.
        /// </summary>
        public class ProviderData
        {
                public DateTime Time { get; set; }

                public List<ProviderDataChannel> Channels { get; set; } = new List<ProviderDataChannel>();

                public override string ToString()
                {
                        return $"{Time} (Channels: {Channels.Count})";
                }
        }
        /// <summary>
        /// Items of one channel, with a link back to the owning ProviderData.
        /// </summary>
        public class ProviderDataChannel
        {
                public List<ProviderDataItem> Items { get; set; } = new List<ProviderDataItem>();
                public ProviderData Data { get; }
                public int Channel { get; set; }

                public ProviderDataChannel(ProviderData data)
                {
                        Data = data;
                }
        }
        /// <summary>
        /// One value for a tag within a provider channel, kept as raw bytes with its type.
        /// </summary>
        public class ProviderDataItem
        {
                public ProviderDataChannel Channel { get; }
                public DataServerTag Parent { get; set; }
                public ProviderDataType Type { get; set; }
                public byte[] Data { get; set; }
                public ushort? SensorId { get; set; }

                public bool IsSaved { get; set; } = false;
                /// <summary>
                /// A new item starts as unsaved, changed and value-changed.
                /// </summary>
                public bool IsChanged { get; set; } = true;
                public bool ValueChanged { get; set; } = true;

                /// <summary>
                /// Returns true only when the type matches, both arrays are non-null with equal
                /// length, the type is ByteArray or FloatArray, and every byte is equal. Scalar
                /// types always give false, even with identical bytes. For example, two FloatArray
                /// items of 8 equal bytes match, but two Float items holding 1.0 do not.
                /// </summary>
                public bool SameValue(byte[] value, ProviderDataType type)
                {
                        if(Type != type || Data == null || value == null || Data.Length != value.Length)
                                return false;

                        switch(type)
                        {
                                case ProviderDataType.ByteArray:
                                case ProviderDataType.FloatArray:
                                        {
                                                for (int i = 0; i < Data.Length; i++)
                                                {
                                                        if (Data[i] != value[i])
                                                                return false;
                                                }

                                                return true;
                                        }
                        }

                        return false;
                }

                public ProviderDataItem(ProviderDataChannel channel)
                {
                        Channel = channel;
                }


                /// <summary>
                /// Decodes the same way as DeviceDataParameter.GetDouble: a scalar from offset 0,
                /// and null for array or unlisted types.
                /// </summary>
                public double? GetDouble()
                {
                        switch (Type)
                        {
                                case ProviderDataType.Byte:
                                        return this.Data[0];
                                case ProviderDataType.SByte:
                                        return (sbyte)this.Data[0];
                                case ProviderDataType.Short:
                                        return BitConverter.ToInt16(this.Data, 0);
                                case ProviderDataType.UShort:
                                        return BitConverter.ToUInt16(this.Data, 0);
                                case ProviderDataType.Float:
                                        return BitConverter.ToSingle(this.Data, 0);

                                default:
                                        return null;
                        }
                }

                public static ProviderDataItem CreateFloat(ProviderDataChannel channel, DataServerTag tag, float value)
                {
                        return new ProviderDataItem(channel)
                        {
                                Parent = tag,
                                Data = BitConverter.GetBytes(value),
                                Type = ProviderDataType.Float,
                        };
                }
                public static ProviderDataItem CreateShort(ProviderDataChannel channel, DataServerTag tag, short value)
                {
                        return new ProviderDataItem(channel)
                        {
                                Parent = tag,
                                Data = BitConverter.GetBytes(value),
                                Type = ProviderDataType.Short,
                        };
                }
                public static ProviderDataItem CreateUShort(ProviderDataChannel channel, DataServerTag tag, ushort value)
                {
                        return new ProviderDataItem(channel)
                        {
                                Parent = tag,
                                Data = BitConverter.GetBytes(value),
                                Type = ProviderDataType.UShort,
                        };
                }
                public static ProviderDataItem CreateSByte(ProviderDataChannel channel, DataServerTag tag, sbyte value)
                {
                        return new ProviderDataItem(channel)
                        {
                                Parent = tag,
                                Data = new byte[] { (byte)value },
                                Type = ProviderDataType.SByte,
                        };
                }
                public static ProviderDataItem CreateByte(ProviderDataChannel channel, DataServerTag tag, byte value)
                {
                        return new ProviderDataItem(channel)
                        {
                                Parent = tag,
                                Data = new byte[] { value },
                                Type = ProviderDataType.Byte,
                        };
                }
                public static ProviderDataItem CreateByteArray(ProviderDataChannel channel, DataServerTag tag, byte[] value)
                {
                        return new ProviderDataItem(channel)
                        {
                                Parent = tag,
                                Data = value,
                                Type = ProviderDataType.ByteArray,
                        };
                }
                public static ProviderDataItem CreateFloatArray(ProviderDataChannel channel, DataServerTag tag, float[] value)
                {
                        // Uses 4 bytes per float in host byte order, so 2 floats take 8 bytes.
                        var buffer = new byte[value.Length * 4];
                        Buffer.BlockCopy(value, 0, buffer, 0, buffer.Length);

                        return new ProviderDataItem(channel)
                        {
                                Parent = tag,
                                Data = buffer,
                                Type = ProviderDataType.FloatArray,
                        };
                }

                /// <summary>
                /// Stores whatever bytes value.Save() returns, under the FloatSpectrum type.
                /// </summary>
                public static ProviderDataItem CreateFloatSpectrum(ProviderDataChannel channel, DataServerTag tag, JalvaRel.Vibration.Data.VSpectrum value)
                {
                        return new ProviderDataItem(channel)
                        {
                                Parent = tag,
                                Data = value.Save(),
                                Type = ProviderDataType.FloatSpectrum,
                        };
                }

                /// <summary>
                /// Decodes a scalar to float; for example, a Byte of 200 gives 200 and an SByte of
                /// 0xFF gives -1. Array, spectrum and unlisted types give NaN, not an exception.
                /// </summary>
                public static float GetPlotValue(ProviderDataType dataType, byte[] data)
                {
                        switch (dataType)
                        {
                                case ProviderDataType.Float:
                                        return BitConverter.ToSingle(data, 0);
                                case ProviderDataType.Short:
                                        return BitConverter.ToInt16(data, 0);
                                case ProviderDataType.UShort:
                                        return BitConverter.ToUInt16(data, 0);
                                case ProviderDataType.Byte:
                                        return data[0];
                                case ProviderDataType.SByte:
                                        return (sbyte)data[0];
                        }

                        return float.NaN;
                }

                public override string ToString()
                {
                        // Parent must be set, since its Key is read here. Non-scalar values print
                        // as NaN.
                        return $"{Parent.Key}: {Math.Round(GetDouble() ?? double.NaN, 4)}";
                }
        }
}
