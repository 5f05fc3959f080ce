using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data;
using JalvaRel.Data.CDMv2;

namespace JalvaRel.IO.F73
{
    /// <summary>
    /// Online reader of the CDM-6/15/30/45 family (also TDMM4PDv3 and TDMM8OVM): the device
    /// measures up to 45 channels, six at a time, in the measure groups its setup assigns; the
    /// converter reads the six slots of the selected group.
    /// </summary>
    public class Cdm6153045OnlineReader : DefaultMonitoringDataReader, IMonitoringDataReaderGroup
    {
        private readonly CDM6153045MonitoringDataConverter _tools = new CDM6153045MonitoringDataConverter();

        internal override DefaultMonitoringDataConverter Tools => _tools;

        public DataReaderGroupCollection CurrentGroupSettings { get; set; }

        public void SetGroupId(int groupId)
        {
            if (CurrentGroupSettings == null)
                CurrentGroupSettings = GetGroupSettings();

            if (CurrentGroupSettings != null)
                CurrentGroupSettings.SelectedGroupId = groupId;
        }

        /// <summary>
        /// Groups the switched-on channels of the device setup by ChannelMeasureGroup; within a
        /// group the slots 0..5 take its channels in order. Null when the setup can't be read.
        /// </summary>
        public DataReaderGroupCollection GetGroupSettings()
        {
            lock (_lock)
            {
                if (_tools.Setup == null && Master != null)
                {
                    var test = Master.ReadHoldingRegisters(SlaveAddress, 0x7D00, 0x0004);
                    if (test.Length == 4 && test[0] == 1)
                        _tools.Setup = Function73Reader.ReadComplexConfig(SlaveAddress, Master, new Modbus.Custom.F73Data(1, 0, 0, 0, new byte[0]), test).Deserialize<stSetup>();
                }

                if (_tools.Setup == null)
                    return null;

                var result = new DataReaderGroupCollection();
                var channels = _tools.Setup.Value.PDSetupInfo.ChannelSetup;
                for (uint i = 0; i < channels.Length; i++)
                {
                    if (channels[i].On == 0) continue;
                    var groupId = channels[i].ChannelMeasureGroup;
                    if (!result.Groups.TryGetValue(groupId, out var group))
                    {
                        group = new DataReaderGroup(groupId);
                        result.Groups.Add(groupId, group);
                    }
                    group.Channels.Add((uint)group.Channels.Count, new DataReaderChannel(i, false));
                }

                if (result.Groups.Count > 0)
                    result.SelectedGroupId = result.Groups.Keys.Min();
                return result;
            }
        }
    }
}
