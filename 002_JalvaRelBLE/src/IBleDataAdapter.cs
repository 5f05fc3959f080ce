/*
 * Disposable BLE data source contract: start, stop, restart, query IsRunning, and receive NewData
 * events.
 */
using System;
using JalvaRel.BLE.Standard;

namespace JalvaRel.BLE {
    public interface IBleDataAdapter : IDisposable {
        
        void Start();
        void Stop();
        bool IsRunning { get;}
        void Restart();

        event BleDataEventHandler NewData;
        bool RestertAllowed { get; set; }
    }
}
