/*
 * Carries device identity, channel names keyed by number, a MySQL connection string, the device
 * object, the data set time and expert settings; it holds no logic.
 */
using System;
using System.Collections.Generic;
using JalvaRel.Data;

namespace JalvaRel.PdExpert
{
    public class PdExtensionContext
    {
        public Dictionary<int, string> ChannelNames { get; set; }
        public string DeviceName { get; set; }
        public string FullDeviceName { get; set; }
        public long DeviceId { get; set; }
        public string MySqlConnectionString { get; set; }
        public object Caller { get; set; }
        public IPdDevice<IComplexPulse> PdDevice { get; set; }
        public DateTime DataSetTime { get; set; }
        public String DeviceType { get; set; }
        public PdExpertSettings PdExpertSettings { get; set; }
    }
}
