/*
 * Contract for string-keyed AES key storage and a set of encrypted devices still awaiting a key,
 * both held in concurrent dictionaries; TryGetPassord finds a key from an address, signal group
 * and payload.
 */
using System;
using System.Collections.Concurrent;
using JalvaRel.BLE.Mapping;

namespace JalvaRel.BLE {
    public interface IBleKeyStorage {
        ConcurrentDictionary<string, BleAesKey> Items { get; }
        ConcurrentDictionary<string, BlePendingEncrypted> PendingDevices { get; }
        BleAesKey TryGetPassord(string address, SignalGroup device, byte[] payload);
        event EventHandler PendingDeviceAdded;
        void AddPendingDevice(string address, SignalGroup device, byte[] payload);
        void RemovePendingDevice(string address);
    }
}
