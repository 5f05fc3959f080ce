using System.IO.Ports;
using Modbus.Device;
using JalvaRel.IO.F73;

namespace JalvaRel.IO
{
    /// <summary>
    /// Names the two Modbus transport variants, RTU and TCP.
    /// </summary>
    public enum Protocol { RTU, TCP }
}
