/*
 * Moves a MultipurposeDataset to and from a Bluetooth LE device over one GATT service. It uses a
 * size characteristic, a data characteristic and a start characteristic. ConnectAsync only stores
 * the connection details. The link itself is opened lazily by CheckAndReconnectIfNeeded, which
 * calls Reconnect whenever Gatt is null or disconnected. A read writes a start byte and collects
 * notifications up to the announced size. A write sends the length and then the payload in
 * 128-byte chunks. Both run in a retry loop with one attempt counter: an exception disposes the
 * link so the next pass reconnects, and once the counter reaches 6 the error is passed to the
 * caller.
 */
using netExtensionLib.Dataset;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaRel.BLE.Gui.Droid
{
    public class UniversalSettingsControl : IUniversalSettingsControl, IDisposable
    {
        public static readonly TimeSpan DELAY = TimeSpan.FromSeconds(10);

        /// <summary>
        /// SIZE carries the payload length, START triggers the device's send, and SETUP carries the
        /// data; SIZE uses the same UUID as the setup characteristic in DB2Control.
        /// </summary>
        private static readonly Java.Util.UUID SERVICE
                       = Java.Util.UUID.FromString("577fff99-82d4-4a2f-a4f5-8d8f1361e41d");
        private static readonly Java.Util.UUID SETUP
                       = Java.Util.UUID.FromString("55a5947a-d036-4968-9284-27e2ca7e334a");
        private static readonly Java.Util.UUID SIZE
                       = Java.Util.UUID.FromString("995e1924-dba0-4f47-bfca-f9bae52a2c71");
        private static readonly Java.Util.UUID START
                       = Java.Util.UUID.FromString("9a738a00-e9e4-4551-aa46-974c3284806d");
        private static readonly Java.Util.UUID SCAN
                       = Java.Util.UUID.FromString("a64e49a6-aac9-4f5c-9e83-5758cfd87b14");
        private static readonly Java.Util.UUID ID
                       = Java.Util.UUID.FromString("5f862c84-fafb-45f0-8598-ed8523cad7bf");
        public bool IsConnected => GetConnected();
        public Plugin.Firmware.Android.GATTConetionTools Gatt { get; private set; }
        public bool LongFrame { get; private set; }
        public Plugin.Firmware.DeviceConnectionInfo CurrentConnectionInfo { get; private set; }
        public bool WaitBond { get; private set; }
        public Android.Bluetooth.BluetoothDevice Device { get; set; }
        /// <summary>
        /// Same adapter lookup as in DB2Control: it blocks the calling thread while polling every
        /// 10 ms for up to DELAY, and throws if the adapter is absent or still disabled.
        /// </summary>
        private static Android.Bluetooth.BluetoothAdapter GetAdapter()
        {
            var adapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
            if (adapter == null)
                throw new Exception("No Bluetooth adapter found.");
            if (!adapter.IsEnabled)
            {
                _ = adapter.Enable();
                for (int i = 0; i < DELAY.TotalMilliseconds / 10; i++)
                {
                    if (adapter.State == Android.Bluetooth.State.On)
                        break;
                    Thread.Sleep(10);
                }
            }
            if (!adapter.IsEnabled)
                throw new Exception("Bluetooth adapter is disabled.");
            return adapter;
        }

        /// <summary>
        /// Each dash-separated part is parsed as one hex byte, so "1B" becomes 0x1B; a non-hex part
        /// throws.
        /// </summary>
        private static Android.Bluetooth.BluetoothDevice FindBluetoothDevice(string deviceAddress)
        {
            Android.Bluetooth.BluetoothAdapter adapter = GetAdapter();
            byte[] bytes = deviceAddress.Trim().Split('-').Select(s => Convert.ToByte(s, 16)).ToArray();
            return adapter.GetRemoteDevice(bytes);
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
        /// Does no Bluetooth I/O and always returns true; the stored CurrentConnectionInfo is what
        /// the first read or write later uses to open the link.
        /// </summary>
        public async Task<bool> ConnectAsync(Plugin.Firmware.DeviceConnectionInfo connection, Plugin.Firmware.OperationToken token, bool waitBound)
        {
            try
            {
                WaitBond = waitBound;
                CurrentConnectionInfo = connection;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Dispose clears Gatt, so ??= always creates a fresh object. Device lookup runs off-thread
        /// because the adapter wait can sleep. There are up to five connect attempts of 10 s each,
        /// with exceptions swallowed. If the link is still down after the loop, it throws.
        /// </summary>
        private async Task<bool> Reconnect(Plugin.Firmware.DeviceConnectionInfo connection, Plugin.Firmware.OperationToken token, bool waitBound)
        {
            Dispose();
            var device = await Task.Run(() => FindBluetoothDevice(connection.Connection));
            Gatt ??= new Plugin.Firmware.Android.GATTConetionTools();
            for (int j = 0; j < 5; j++)
            {
                try
                {
                    // The token is checked only before each attempt, so an abort during a 10 s
                    // connect takes effect at the next pass.
                    if (token.IsAborted)
                        return false;
                    if (await Gatt.ConnectGattAsync(device, TimeSpan.FromSeconds(10), false))
                        break;
                }
                catch { }
            }
            LongFrame = false;
            if (!Gatt.IsGattConnected)
                throw new Exception("GATT connection error!");
            if (!await Gatt.DiscoverServicesAsync(TimeSpan.FromSeconds(10)))
                throw new Exception("Cant discover services!");
            return IsConnected;
        }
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
        /// Returns the parsed dataset or throws. Connection, lookup and transfer failures all land
        /// in the outer catch, which disposes and retries up to the shared limit.
        /// </summary>
        public async Task<MultipurposeDataset> ReadUniversalSettings(Plugin.Firmware.OperationToken token)
        {
            int attempt = 0;
            while (true)
            {
                try
                {
                    await CheckAndReconnectIfNeeded(token);
                    var service = Gatt.Gatt.GetService(SERVICE);
                    if (service == null)
                        throw new Exception("Service discover error!");
                    var chsize = service.GetCharacteristic(SIZE);
                    if (chsize == null)
                        throw new Exception("Cant find characteristics!");
                    var chstrart = service.GetCharacteristic(START);
                    if (chstrart == null)
                        throw new Exception("Cant find characteristics!");
                    if (!Gatt.Gatt.RequestConnectionPriority(Android.Bluetooth.GattConnectionPriority.High))
                        throw new Exception("Connection priority request failed!");
                    byte[] resultsize = null;
                    // An aborted token leaves resultsize null, which sends this pass down the
                    // retry path below.
                    if (!token.IsAborted)
                        resultsize = await Gatt.Read(chsize, TimeSpan.FromSeconds(20), false);
                    // A null or empty size reply retries on the same link without disposing it.
                    // Once attempts are used up, a null reply throws here. An empty array goes on
                    // to BitConverter, which throws, and the catch then rethrows.
                    if (resultsize == null || resultsize.Length == 0)
                        if (attempt < 6)
                        {
                            attempt++;
                            continue;
                        }
                    if (resultsize == null)
                        throw new Exception("Cant read setup size!");
                    // Reads the first four bytes in machine byte order; on a little-endian device
                    // the bytes 00-04-00-00 give 1024.
                    int bytesize = BitConverter.ToInt32(resultsize, 0);
                    var chsetup = service.GetCharacteristic(SETUP);
                    if (chsetup == null)
                        throw new Exception("Cant find characteristics!");
                    System.Threading.Tasks.Task<byte[]> readtask;
                    Exception ex = null;
                    MultipurposeDataset result = null;
                    int ok = 0;
                    try
                    {
                        // Notifications are enabled and the block read is started before the start
                        // byte is written, so data sent in response is already being collected.
                        // The read waits up to 30 s for bytesize bytes.
                        await Gatt.SubscribeAsync(chsetup, true, DELAY, true);
                        readtask = Gatt.ReadBlockWithNotificationAsync(SETUP, TimeSpan.FromSeconds(30), token, bytesize);
                        var writetask = Gatt.Write(new byte[] { 1 }, chstrart, TimeSpan.FromSeconds(2), true);
                        // If either task faults, WhenAll rethrows and the exception is held in ex.
                        await Task.WhenAll(readtask, writetask);
                        result = MultipurposeDataset.Parse(readtask.Result);
                        ok++;
                    }
                    catch (Exception e)
                    {
                        ex = e;
                    }
                    // Unsubscribing runs on both success and failure before any stored exception
                    // is rethrown, so a retry does not begin with notifications still on.
                    await Gatt.SubscribeAsync(chsetup, false, DELAY, true);
                    if (ex != null)
                        throw ex;
                    if (ok == 1)
                        return result;
                    break;
                }
                catch
                {
                    // Disposing clears Gatt, so CheckAndReconnectIfNeeded opens a new link on the
                    // next pass. Starting from 0, up to seven passes run before the exception
                    // propagates.
                    if (attempt < 6)
                    {
                        Dispose();
                        attempt++;
                        continue;
                    }
                    throw;
                }
            }
            return null;
        }

        /// <summary>
        /// Relies on ConnectAsync having stored CurrentConnectionInfo; a false from Reconnect
        /// becomes an exception that feeds the caller's retry loop.
        /// </summary>
        private async Task CheckAndReconnectIfNeeded(Plugin.Firmware.OperationToken token)
        {
            if ((Gatt == null) || (!Gatt.IsGattConnected))
            {
                if (!await Reconnect(CurrentConnectionInfo, token, WaitBond))
                    throw new Exception("GATT connection error!");
            }
        }

        public async Task WriteUniversalSettings(MultipurposeDataset dataset, Plugin.Firmware.OperationToken token)
        {

            int attempt = 0;
            while (true)
            {
                try
                {
                    await CheckAndReconnectIfNeeded(token);

                    var service = Gatt.Gatt.GetService(SERVICE);
                    if (service == null)
                        throw new Exception("Service discover error!");
                    var chSetup = service.GetCharacteristic(SETUP);
                    if (chSetup == null)
                        throw new Exception("Cant find characteristics!");
                    var chsize = service.GetCharacteristic(SIZE);
                    if (chsize == null)
                        throw new Exception("Cant find characteristics!");
                    var chstart = service.GetCharacteristic(START);
                    if (chstart == null)
                        throw new Exception("Cant find characteristics!");
                    if (!Gatt.Gatt.RequestConnectionPriority(Android.Bluetooth.GattConnectionPriority.High))
                        throw new Exception("Connection priority request failed!");
                    // The length goes first as a 4-byte BitConverter value; a 300-byte payload is
                    // announced as 2C-01-00-00 on a little-endian device.
                    var payload = dataset.ToByteArray();
                    var size = BitConverter.GetBytes(payload.Length);
                    // A failed write is retried on the same link while attempts remain. Once
                    // attempt reaches 6, a false result ends the call with an exception.
                    if (!await Gatt.Write(size, chsize, TimeSpan.FromSeconds(20), false))
                        if (attempt < 6)
                        {
                            attempt++;
                            continue;
                        }
                        else
                            throw new Exception("Write failed!");
                    // Sends 128-byte chunks, so 300 bytes go as 128, 128 and 44. A chunk that
                    // fails to write sets restart, which resends the size and the whole payload
                    // from offset 0 on the same link.
                    int offset = 0;
                    bool restart = false;
                    while (offset < payload.Length)
                    {
                        int sendsize = Math.Min(payload.Length - offset, 128);
                        var chunk = new byte[sendsize];
                        Buffer.BlockCopy(payload, offset, chunk, 0, chunk.Length);
                        if (!await Gatt.Write(chunk, chSetup, TimeSpan.FromSeconds(2), false))
                            if (attempt < 6)
                            {
                                attempt++;
                                restart = true;
                                break;
                            }
                            else
                                throw new Exception("Write failed!");
                        offset += sendsize;
                    }
                    if (restart)
                        continue;
                    if (offset != payload.Length)
                        throw new Exception("Write failed!");
                    break;
                }
                catch
                {
                    // Same recovery as in ReadUniversalSettings: dispose, count the attempt,
                    // reconnect on the next pass, and rethrow once attempt reaches 6.
                    if (attempt < 6)
                    {
                        Dispose();
                        attempt++;
                        continue;
                    }
                    throw;
                }
            }
        }
    }
}
