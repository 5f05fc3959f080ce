/*
 * Declares the enumerations for slave device encryption and status, Modbus read grouping and host
 * connection settings. It also declares the IDeviceBase contract, which SlaveDevice implements.
 */
namespace JalvaRel.Wdm.DataModel
{
    /// <summary>
    /// Backed by a byte with explicit values. SlaveDevice.Status maps Decrypted and Unencrypted to
    /// Ok, FaultedToDecrypt to EncryptionFaulted, and Unknown to Unknown.
    /// </summary>
    public enum SlaveDeviceEncryptionState : byte
    {
        Unknown = 0x00,
        Decrypted = 0x01,        
        Unencrypted = 0x02,        
        FaultedToDecrypt = 0x03        
    }

    public enum SlaveDeviceStatus
    {
        Ok,
        Unknown,
        Discovered,
        EncryptionFaulted,
        Added
    }

    /// <summary>
    /// Chosen per register by ModbusRegisterModel.ReadGroup.
    /// </summary>
    public enum ModbusReadGroup
    {
        Unavailable,
        Regular,
        Additinal
    }

    public enum HostConnectionType
    {
        Usb,
        Tcp,
        SerialPort
    }

    public enum HostConnectionParity
    {
        None = 0,
        Odd = 1,
        Even = 2,
        Mark = 3,
        Space = 4,
    }

    public enum HostConnectionStopBits
    {
        None = 0,
        One = 1,
        Two = 2,
        OnePointFive = 3,
    }

    public interface IDeviceBase
    {
        string Type { get; }
        string DisplayType { get; }
        ushort StartAddressModbus { get; }
        string DisplayName { get; }
        uint Serial { get; }
    }
}
