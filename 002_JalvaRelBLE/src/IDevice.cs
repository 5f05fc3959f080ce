/*
 * Contract for a BLE device's identity and state: read-only type, title and description, plus
 * settable id, version, address, sensor kind, battery, software version and advertising data.
 */
using PDUnit.Communication.TORROZO;
using PDUnit.Communication;
using JalvaRel.BLE.Standard;

namespace JalvaRel.BLE {
    public interface IDevice {

        string Type { get;}
        string Title { get;}
        string Description { get;}
        string UniqueId { get; set; }
        string Version { get; set; }
        BleAddress Address { get; set; }
        DeviceSensor Sensor { get; set; }
        int Battery { get; set; }
        int SoftVersion { get; set; }

        object AdvertisingInfo { get; set; }

    }
}
