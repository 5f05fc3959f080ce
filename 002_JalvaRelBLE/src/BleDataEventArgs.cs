using System;

namespace JalvaRel.BLE
{
    public class BleDataEventArgs : EventArgs
    {
        public BleDataEventArgs(BleData data)
        {
            Data = data;
        }

        public BleData Data { get; }
    }
}
