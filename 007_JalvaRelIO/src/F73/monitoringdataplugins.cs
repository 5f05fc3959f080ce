/*
 * Maps device type names to monitoring reader classes and holds simple settings types for readers:
 * connection details, and channel groups with their channels. GetMonitorDataReader picks the first
 * entry in Types that lists the type. If none does, it falls back to the entry with no names and
 * creates the chosen class by reflection.
 */
using JalvaRel.Data;
using JalvaRel.IO.F73;
using Modbus.Custom;
using Modbus.Device;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.IO.F73
{
    public class DeviceConnection
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public string Id { get; set; }

        public string SiteId { get; set; }
    }

    public class DataReaderGroupCollection
    {
        public Dictionary<ushort, DataReaderGroup> Groups { get; } = new Dictionary<ushort, DataReaderGroup>();

        public int SelectedGroupId { get; set; }
    }

    public class DataReaderGroup
    {
        public DataReaderGroup(ushort id)
        {
            Id = id;
        }

        public ushort Id { get; }

        public Dictionary<uint, DataReaderChannel> Channels { get; } = new Dictionary<uint, DataReaderChannel>();
    }

    public class DataReaderChannel
    {
        public DataReaderChannel(uint channel, bool isFilterChannel)
        {
            Channel = channel;
            IsFilterChannel = isFilterChannel;
        }

        public uint Channel { get; }

        public bool IsFilterChannel { get; }

        public override string ToString()
        {
            // Prints, for example, "3 (is filter: True)".
            return $"{Channel} (is filter: {IsFilterChannel})";
        }
    }

    public sealed class DeviceTypeId
    {
        private readonly string[] _supportedDevices;

        public DeviceTypeId(params string[] supportedDevices)
        {
            // With no arguments, params yields an empty array rather than null; SupportedDevices
            // is null only when null is passed explicitly.
            _supportedDevices = supportedDevices;
        }

        public string[] SupportedDevices { get { return _supportedDevices; } }
    }

    public static class MonitoringDataReaderPlugins
    {
        /// <summary>
        /// The entry with an empty name list is the fallback. Where a name appears in more than one
        /// entry the earlier one wins, and three names share Cdm6153045OnlineReader.
        /// </summary>
        public static List<Tuple<DeviceTypeId, Type>> Types { get; } = new List<Tuple<DeviceTypeId, Type>>
        {
            new Tuple<DeviceTypeId, Type>(new DeviceTypeId(), typeof(DefaultMonitoringDataReader)),
            new Tuple<DeviceTypeId, Type>(new DeviceTypeId("TDMM3F"), typeof(TDM3FMonitoringDataReader)),
            new Tuple<DeviceTypeId, Type>(new DeviceTypeId("CDM-6/15/30/45"), typeof(Cdm6153045OnlineReader)),
            new Tuple<DeviceTypeId, Type>(new DeviceTypeId("TDMM4PDv3"), typeof(Cdm6153045OnlineReader)),
            new Tuple<DeviceTypeId, Type>(new DeviceTypeId("TDMM8OVM"), typeof(Cdm6153045OnlineReader)),
            new Tuple<DeviceTypeId, Type>(new DeviceTypeId("ADM9"), typeof(AdmOnlineReader)),
            new Tuple<DeviceTypeId, Type>(new DeviceTypeId("TDMOIL"), typeof(TDMOILOnlineReader)),
        };

        public static IEnumerable<string> GetSupportedDevices()
        {
            // Flattens every name list; the fallback entry adds nothing because its list is empty.
            return Types.Where(t => t.Item1.SupportedDevices != null).SelectMany(t => t.Item1.SupportedDevices);
        }

        public static IMonitoringDataReader GetMonitorDataReader(string deviceType)
        {
            // Matching uses exact, case-sensitive string equality; an unknown or null type falls
            // through to the fallback entry.
            var pair = Types.FirstOrDefault(t => t.Item1.SupportedDevices != null && t.Item1.SupportedDevices.Contains(deviceType)) ??
                       Types.FirstOrDefault(t => t.Item1.SupportedDevices == null || t.Item1.SupportedDevices.Length == 0);
            // Activator needs a public parameterless constructor; the as cast yields null if the
            // type does not implement IMonitoringDataReader.
            return pair != null ? Activator.CreateInstance(pair.Item2) as IMonitoringDataReader : null;
        }
    }
}
