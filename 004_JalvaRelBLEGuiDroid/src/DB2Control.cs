/*
 * Connects to one Bluetooth LE device over GATT and reads or writes a single setup record, stored
 * as a serialized TDB2Setup, through one characteristic of one service. ConnectAsync finds the
 * device by its address on the default adapter, turning the adapter on if needed. It then replaces
 * any earlier link, tries the GATT connection several times and discovers services. ReadSetup and
 * WriteSetup need Gatt to have been set by ConnectAsync. Each of them rediscovers services if
 * needed, asks for a 512-byte MTU, looks up the characteristic and moves the whole record in one
 * transfer. Disconnect and Dispose both tear down and clear Gatt.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using static JalvaRel.Data.Extensions;

namespace JalvaRel.BLE.Gui.Droid
{
    public class DB2Control : IDB2Control, IDisposable
    {
        /// <summary>
        /// Computed on every read; false when Gatt is null or when querying the link throws.
        /// </summary>
        public bool IsConnected => GetConnected();
        public Plugin.Firmware.Android.GATTConetionTools Gatt { get; private set; }
        public bool LongFrame { get; private set; }

        /// <summary>
        /// Returns the default adapter, enabling it when off, and throws when there is none or it
        /// is still disabled after the wait. It blocks the calling thread: with DELAY at 10 s the
        /// poll can run 10000 / 10 = 1000 times with a 10 ms sleep each.
        /// </summary>
        private static Android.Bluetooth.BluetoothAdapter GetAdapter()
        {
            Android.Bluetooth.BluetoothAdapter adapter =
              Android.Bluetooth.BluetoothAdapter.DefaultAdapter;

            if (adapter == null)
                throw new Exception(
                  "No Bluetooth adapter found.");

            if (!adapter.IsEnabled)
            {
                adapter.Enable();

                // Waits at most DELAY for the adapter to report On. A slower start falls through
                // to the IsEnabled check below and throws.
                for (int i = 0; i < DELAY.TotalMilliseconds / 10; i++)
                {
                    if (adapter.State == Android.Bluetooth.State.On)
                        break;

                    System.Threading.Thread.Sleep(10);
                }
            }

            if (!adapter.IsEnabled)
                throw new Exception(
                  "Bluetooth adapter is disabled.");

            return adapter;
        }

        /// <summary>
        /// Parses an address of dash-separated hex parts, each part such as "1B" becoming the byte
        /// 0x1B; a part that is not hex makes Convert.ToByte throw.
        /// </summary>
        private static Android.Bluetooth.BluetoothDevice FindBluetoothDevice(string deviceAddress)
        {
            Android.Bluetooth.BluetoothAdapter adapter = GetAdapter();

            var bytes = deviceAddress
                .Trim()
                .Split('-')
                .Select(s => Convert.ToByte(s, 16))
                .ToArray();

            Android.Bluetooth.BluetoothDevice device =
                adapter.GetRemoteDevice(bytes);
            return device;
        }

        public async Task<bool> ConnectAsync(Plugin.Firmware.DeviceConnectionInfo connection, Plugin.Firmware.OperationToken token)
        {
            try
            {
                // Disposing first clears Gatt, so the ??= below always builds a fresh connection
                // object instead of reusing one from an earlier session.
                Dispose();
                Gatt ??= new Plugin.Firmware.Android.GATTConetionTools();
                // Runs on the thread pool because GetAdapter may sleep for up to DELAY while the
                // adapter starts.
                var device = await Task.Run(() => FindBluetoothDevice(connection.Connection));
                // Up to four connect attempts of 5 s each; their exceptions are swallowed, and the
                // loop can end without a link, with discovery still running afterwards.
                for (int j = 0; j < 4; j++)
                {
                    try
                    {
                        if (await Gatt.ConnectGattAsync(device, TimeSpan.FromSeconds(5), false))
                            break;
                    }
                    catch { }
                }

                LongFrame = false;
                if (!await Gatt.DiscoverServicesAsync(TimeSpan.FromSeconds(10)))
                    throw new Exception("Cant discover services!");
                // Reports the live link state rather than a fixed true; any exception above,
                // including failed discovery, yields false instead.
                return IsConnected;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                return false;
            }
        }

        private bool GetConnected()
        {
            try
            {
                return Gatt != null && Gatt.IsGattConnected;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// When Gatt is already null the awaited value is null, so the await throws and the catch
        /// absorbs it; Gatt ends null in every case.
        /// </summary>
        public async Task Disconnect()
        {
            try
            {
                await Gatt?.DisconnectGattAsync(TimeSpan.FromSeconds(5));
                Dispose();
            }
            catch { }
            finally { Gatt = null; }
        }
        public void Dispose()
        {
            try
            {
                Gatt?.Deinit();
            }
            catch { }
            finally { Gatt = null; }
        }

        /// <summary>
        /// Timeout shared by the adapter wait, service discovery, the MTU change, reads and writes.
        /// </summary>
        public static readonly TimeSpan DELAY = TimeSpan.FromSeconds(10);

        private static readonly Java.Util.UUID SERVICE = Java.Util.UUID.FromString("577fff99-82d4-4a2f-a4f5-8d8f1361e41d");
        private static readonly Java.Util.UUID SETUP = Java.Util.UUID.FromString("995e1924-dba0-4f47-bfca-f9bae52a2c71");

        public async Task<TDB2Setup> ReadSetup()
        {
            Console.WriteLine(
                System.Runtime.InteropServices.Marshal.SizeOf(typeof(TDB2Setup)));
            if (!Gatt.IsServicesDiscovered)
            {
                if (!await Gatt.DiscoverServicesAsync(DELAY))
                    throw new Exception("Discover error!");
            }
            // The MTU result is discarded, so the read goes ahead even if the device does not
            // grant 512 bytes.
            _ = await Gatt.ChangeMtuAsync(DELAY, 512);
            var service = Gatt.Gatt.GetService(SERVICE);
            if (service == null)
                throw new Exception("Service discover error!");
            var ch = service.GetCharacteristic(SETUP);
            if (ch == null)
                throw new Exception("Cant find characteristics!");
            if (!Gatt.Gatt.RequestConnectionPriority(Android.Bluetooth.GattConnectionPriority.High))
                throw new Exception("Connection priority request failed!");
            var result = await Gatt.Read(ch, DELAY, true);
            if (result == null)
                throw new Exception("Empry respponse!");
            return result.Deserialize<TDB2Setup>();
        }
        /// <summary>
        /// Does the same lookup as ReadSetup but without the priority request; the boolean from
        /// Write is dropped, so only exceptions reach the caller.
        /// </summary>
        public async Task WriteSetup(TDB2Setup setup)
        {
            if (!Gatt.IsServicesDiscovered)
            {
                if (!await Gatt.DiscoverServicesAsync(DELAY))
                    throw new Exception("Discover error!");
            }
            _ = await Gatt.ChangeMtuAsync(DELAY, 512);
            var service = Gatt.Gatt.GetService(SERVICE);
            if (service == null)
                throw new Exception("Service discover error!");
            var ch = service.GetCharacteristic(SETUP);
            if (ch == null)
                throw new Exception("Cant find characteristics!");
            _ = await Gatt.Write(setup.Serialize(), ch, DELAY, true);
        }
    }
}
