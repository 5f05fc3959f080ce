namespace JalvaRel.BLE.Standard
{
    /// <summary>
    /// Which device to connect to: by Address, else by Name; UUID empty means the default service.
    /// </summary>
    public class BluetoothConnectionArgs
    {
        public string Address { get; set; }
        public string Name { get; set; }
        public string UUID { get; set; }

        public static BluetoothConnectionArgs ByAddress(string address)
        {
            return new BluetoothConnectionArgs { Address = address };
        }
    }
}
