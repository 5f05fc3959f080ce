/*
 * Declares how an object reports its device type and owner kind, and how a device connection
 * exposes, selects, names and saves its connection settings.
 */
namespace JalvaRel.IO
{
    public enum DeviceTypeOwner
    {
        Device,
        Folder,
        Measure
    }

    public interface IDeviceType
    {
        string DeviceType { get; }

        DeviceTypeOwner DeviceTypeOwner { get; }
    }

    public interface IDeviceConnection : IDeviceType
    {
        ConnectionSettings SelectedConnection { get; set; }

        ConnectionSettings ValdConnection { get; }

        void ResetConnectionName();

        string ConnectionName { get; }

        void SaveConnectionSettings();
    }
}
