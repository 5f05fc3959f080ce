/*
 * Persistence contract for device info, base and override templates, and archived signal values.
 */
using JalvaRel.BLE.Mapping;
using System;
using System.Collections.Generic;

namespace JalvaRel.BLE {
   
    public interface IDatabaseAdapter {

        DeviceSaveInfoCollection LoadDeviceInfo();
        void SaveDeviceInfo(DeviceSaveInfoCollection collection);

        SignalGroupCollection LoadTemplates();
        SignalGroupCollection LoadTemplatesOverride();
        void SaveTemplatesOverride(SignalGroupCollection templates);

        /// <summary>
        /// Returns timestamp and value pairs for one signal of one device within the from-to range.
        /// </summary>
        List<KeyValuePair<DateTime, double>> SelectValues(BleDevice device, SignalValue signal, DateTime from, DateTime to);
        void InsertValues(BleDevice device);
        void DropArchive();


    }
}
