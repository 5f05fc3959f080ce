using PDUnit.Views;
using Xamarin.Forms;
using IDevice = JalvaRel.BLE.IDevice;

namespace PDUnit.DataModel
{
    /// <summary>
    /// What a device controller and the measurement pages work on: the device, the page that
    /// started the job, the task being measured and, for a stored measurement, its entry (then no
    /// device is read).
    /// </summary>
    public class DeviceControllerContext
    {
        public DeviceControllerContext(IDevice device, DeviceControllerComand command)
        {
            Device = device;
            Command = command;
        }

        public IDevice Device { get; }

        public DeviceControllerComand Command { get; }

        public Page Page { get; set; }

        public MeasurementTask Task { get; set; }

        public StorageEntry Entry { get; set; }
    }
}
