/*
 * Event arguments carrying the exception behind a Bluetooth error, stored in a public field.
 */
using System;

namespace JalvaRel.BLE.Standard {
    public class BluetoothErrorEventArgs : EventArgs {

        public Exception Exception;
        public BluetoothErrorEventArgs(System.Exception exception) {
            this.Exception = exception;
        }
    }
}
