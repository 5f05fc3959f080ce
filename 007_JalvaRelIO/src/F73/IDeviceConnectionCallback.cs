/*
 * Extends the monitoring reader with a settable factory that returns a DeviceConnection.
 */
using System;

namespace JalvaRel.IO.F73
{
    public interface IDeviceConnectionCallback : IMonitoringDataReader
    {
        Func<DeviceConnection> ConnectionCallback { get; set; }
    }
}
