using System.Collections.Generic;
using System.Linq;
using IDevice = JalvaRel.BLE.IDevice;

namespace PDUnit.DeviceControllers
{
    /// <summary>
    /// The device families the app knows; a device belongs to the controller whose DeviceType
    /// matches the device's type.
    /// </summary>
    public class DeviceControllerManager
    {
        public static DeviceControllerManager Current { get; } = new DeviceControllerManager();

        public List<IDeviceController> Controllers { get; } = new List<IDeviceController>
        {
            new PDUnitController(),
            new AR700Controller(),
        };

        public IDeviceController GetController(IDevice device)
        {
            return device == null ? null : Controllers.FirstOrDefault(c => c.DeviceType == device.Type);
        }

        public IDeviceController GetController(string deviceType)
        {
            return Controllers.FirstOrDefault(c => c.DeviceType == deviceType);
        }
    }
}
