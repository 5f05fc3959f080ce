using Modbus.Device;

namespace JalvaRel.IO.F73
{
    public delegate void F73ProgressEventHandler(object sender, F73ProgressEventArgs e);

    /// <summary>
    /// Lets a holder get a ModbusMaster from a delegate call rather than storing one.
    /// </summary>
    public delegate ModbusMaster GetMasterCallback();

    public delegate void MonitorDataObtainedEventHandler(object sender, MonitorDataObtainedEventArgs e);

    /// <summary>
    /// A distinct type from the same-named delegate in JalvaRel.IO.Core.
    /// </summary>
    public delegate void ReaderErrorEventHandler(object sender, ReaderErrorEventArgs e);

    public delegate void ReaderExceptionEventHandler(object sender, ReaderExceptionEventArgs e);
}
