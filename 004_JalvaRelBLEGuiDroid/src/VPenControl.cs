/*
 * Drives a BLE measuring pen through Android GATT: it connects by a dash-separated hex address,
 * then reads user data, sends control commands, runs a measurement and downloads a waveform block.
 * All operations share the single GATTConetionTools instance held in Gatt. ConnectAsync must run
 * first, because every other operation checks IsConnected and then looks up the service and
 * characteristic again on each call. Download raises IsDownloading while it runs, and
 * StartMeasurementAsync waits on that flag before sending Start. Disconnect and Dispose both clear
 * Gatt, so each new connection builds a fresh instance.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Content;
using JalvaRel.Data;
using Java.Util;
using Plugin.Firmware;
using Plugin.Firmware.Android;
using static JalvaRel.BLE.Gui.ViPenControl;

namespace JalvaRel.BLE.Gui.Droid
{
    public class VPenControl : IVPenControl, IDisposable
    {
        /// <summary>
        /// Command codes are written to C_CTRL through BitConverter.GetBytes as two bytes in the
        /// machine's byte order.
        /// </summary>
        private const ushort ViPen_Command_Start = 0x0001;
        private const ushort ViPen_Command_Stop = 0x0002;
        private const ushort ViPen_Command_Off = 0x0003;
        private const ushort ViPen_Command_Idle = 0x0004;
        /// <summary>
        /// These are state flags read back from C_CTRL as a UInt16. StartMeasurementAsync tests
        /// only the ViPen_State_Data bit as a mask.
        /// </summary>
        private const ushort ViPen_State_Stoped = 0x0000;
        private const ushort ViPen_State_Started = 0x0001;
        private const ushort ViPen_State_NoData = 0x0000;
        private const ushort ViPen_State_Data = 0x0002;
        /// <summary>
        /// This selector is the first byte of the two-byte command written to C_WAV_CTRL in
        /// Download.
        /// </summary>
        private const byte ViPen_Get_Data_Vel = 0x10;
        private const byte ViPen_Get_Data_Acc = 0x11;

        #region SERVICES

        /// <summary>
        /// Every lookup in this class goes through SERVICE, except CustomCommand, which takes
        /// caller-supplied UUID strings.
        /// </summary>
        private static readonly UUID SERVICE = UUID.FromString("378b4074-c2b8-45ff-894c-418739e60000");
        private static readonly UUID C_READING = UUID.FromString("3890be9f-3a5e-459d-b799-102365770001"); //User data
        private static readonly UUID C_CTRL = UUID.FromString("3890be9f-3a5e-459d-b799-102365770002");
        private static readonly UUID C_WAV_CTRL = UUID.FromString("3890be9f-3a5e-459d-b799-102365770003");
        private static readonly UUID C_WAV_READ = UUID.FromString("3890be9f-3a5e-459d-b799-102365770004");

        #endregion

        #region CONNECT AND DISCONNECT

        /// <summary>
        /// Returns the default adapter, switching it on if needed. It throws when no adapter exists
        /// or the adapter is still disabled after the wait. Because the wait blocks the calling
        /// thread, ConnectAsync runs this path through Task.Run.
        /// </summary>
        private static BluetoothAdapter GetAdapter()
        {
            var adapter = BluetoothAdapter.DefaultAdapter;
            if (adapter == null)
            {
                throw new Exception("No Bluetooth adapter found.");
            }

            if (!adapter.IsEnabled)
            {
                adapter.Enable();
                // This waits at most 500 × 10 ms = 5 s for the adapter to report On. The
                // IsEnabled check below decides the outcome.
                for (int i = 0; i < 500; i++)
                {
                    if (adapter.State == State.On)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(10);
                }     
            }
            if (!adapter.IsEnabled)
            {
                throw new Exception("Bluetooth adapter is disabled.");
            }

            return adapter;
        }
        /// <summary>
        /// The address must be dash-separated hex groups; each group becomes one byte. Six groups
        /// give the six bytes that GetRemoteDevice expects. A non-hex group makes Convert.ToByte
        /// throw.
        /// </summary>
        private static BluetoothDevice FindBluetoothDevice(string deviceAddress)
        {
            var adapter = GetAdapter();

            var bytes = deviceAddress.Trim().Split('-').Select(s => Convert.ToByte(s, 16)).ToArray();
            return adapter.GetRemoteDevice(bytes);
        }

        public GATTConetionTools Gatt { get; private set; }

        /// <summary>
        /// Any exception while querying the connection is reported as false, so IsConnected never
        /// throws.
        /// </summary>
        private bool GetConnected()
        {
            try
            {
                return Gatt != null && this.Gatt.IsGattConnected == true;
            }
            catch
            {
                return false;
            }
        }
        public bool IsConnected => GetConnected();

        /// <summary>
        /// Earlier connection state is torn down first, so Gatt is null and a new GATTConetionTools
        /// is created. Every failure is caught at the end, logged as a stack trace and returned as
        /// false rather than thrown.
        /// </summary>
        public async Task<bool> ConnectAsync(DeviceConnectionInfo connection, OperationToken token)
        {
            try
            {
                await Disconnect();
                Dispose();

                if (Gatt == null)
                {
                    Gatt = new GATTConetionTools();
                }

                BluetoothDevice device = await Task.Run(() => { return FindBluetoothDevice(connection.Connection); });
                // Makes up to four connect attempts of 10 s each, and exceptions from an attempt
                // are swallowed. If all attempts fail, the following MTU, discovery or final
                // IsConnected steps decide the result.
                for (var i = 0; i < 4; i++)
                {
                    try
                    {
                        if (await this.Gatt.ConnectGattAsync(device, TimeSpan.FromSeconds(10), false) == true)
                        {
                            break;
                        }
                    }
                    catch { }
                }

                // An MTU of 512 is requested. LongFrame becomes true only when the negotiated
                // value is above 100.
                LongFrame = false;
                if (await Gatt.ChangeMtuAsync(TimeSpan.FromSeconds(5), 512) > 100)
                {
                    LongFrame = true;
                }

                if (!await Gatt.DiscoverServicesAsync(TimeSpan.FromSeconds(10)))
                {
                    throw new Exception("Cant discover services!");
                }

                // High connection priority is requested only when the link is up, which shortens
                // the connection interval for the transfers that follow.
                if (IsConnected)
                {
                    Gatt.Gatt.RequestConnectionPriority(GattConnectionPriority.High);
                }
                
                return IsConnected;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return false;
            }
            
        }
        /// <summary>
        /// Performs one read of C_READING with a 3 s timeout and deserializes the bytes into
        /// stUser_DataViPen. It throws if not connected or if the service or characteristic is
        /// missing.
        /// </summary>
        public async Task<stUser_DataViPen> ReadUserData(DeviceConnectionInfo connection, OperationToken token)
        {
            if (!IsConnected)
            {
                throw new Exception("GATT is not connected!");
            }

            BluetoothGattService service = Gatt.Gatt.GetService(VPenControl.SERVICE);
            if (service == null)
            {
                throw new Exception("Service discover error!");
            }

            BluetoothGattCharacteristic cReading = service.GetCharacteristic(VPenControl.C_READING);
            if (cReading == null)
            {
                throw new Exception("Cant find characteristics!");
            }

            var data = await Gatt.Read(cReading, TimeSpan.FromSeconds(3), true);
            return data.Deserialize<stUser_DataViPen>();
        }
        /// <summary>
        /// Writes the Idle command without a write response. Every error, including not being
        /// connected, is swallowed, so the caller cannot tell whether the device received it.
        /// </summary>
        public async Task Idle(DeviceConnectionInfo connection)
        {
            try
            {
                if (!IsConnected)
                {
                    throw new Exception("GATT is not connected!");
                }

                BluetoothGattService service = Gatt.Gatt.GetService(VPenControl.SERVICE);
                if (service == null)
                {
                    throw new Exception("Service discover error!");
                }

                BluetoothGattCharacteristic cControl = service.GetCharacteristic(VPenControl.C_CTRL);
                if (cControl == null)
                {
                    throw new Exception("Cant find characteristics!");
                }

                if (!await Gatt.Write(BitConverter.GetBytes(ViPen_Command_Idle), cControl, TimeSpan.FromSeconds(3), false))
                {
                    throw new Exception("Characteristics set error!");
                }
            }
            catch { }
        }
        /// <summary>
        /// Gatt ends up null on every path. When Gatt is already null, the awaited expression is
        /// null and throws, and the empty catch absorbs that.
        /// </summary>
        public async Task Disconnect()
        {
            try
            {
                await (Gatt?.DisconnectGattAsync(TimeSpan.FromSeconds(5)));

                Gatt?.Gatt?.Close();
            }
            catch { }
            finally
            {
                Gatt = null;
            }
        }
        /// <summary>
        /// Releases the GATT helper and clears the reference, ignoring any error raised during
        /// disposal.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Gatt?.Dispose();
            }
            catch { }
            finally
            {
                Gatt = null;
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Writes Start to C_CTRL, then polls the state until the data bit appears or about 5 s
        /// pass. The finally block always follows with Stop.
        /// </summary>
        public async Task<bool> StartMeasurementAsync(DeviceConnectionInfo connection, OperationToken token)
        {
            if (!IsConnected)
            {
                throw new Exception("GATT is not connected!");
            }

            BluetoothGattService service = Gatt.Gatt.GetService(VPenControl.SERVICE);
            if (service == null)
            {
                throw new Exception("Service discover error!");
            }

            BluetoothGattCharacteristic cControl = service.GetCharacteristic(VPenControl.C_CTRL);
            if (cControl == null)
            {
                throw new Exception("Cant find characteristics!");
            }

            try
            {
                // While a download is running, an aborted token returns false at once. Otherwise
                // it checks IsDownloading every 100 ms up to 40 times, about 4 s, and then
                // continues whether or not the download has ended.
                if (IsDownloading == true)
                {
                    if (token.IsAborted == true) { return false; }
                    for (int i = 0; i < 40; i++)
                    {
                        if (IsDownloading == false) { break; }
                        await Task.Delay(100);
                    }
                }

                if (!await Gatt.Write(BitConverter.GetBytes(ViPen_Command_Start), cControl, TimeSpan.FromSeconds(3), false))
                {
                    throw new Exception("Characteristics set error!");
                }
                Stopwatch watch = new Stopwatch();
                watch.Start();
                // There is no delay between reads, and each read may take up to its 2 s timeout.
                // For example, a state of 0x0003 gives 0x0003 & 0x0002 = 2, which is greater than
                // 0, so the method returns true.
                while (watch.ElapsedMilliseconds < 5000)
                {
                    var state = BitConverter.ToUInt16(await Gatt.Read(cControl, TimeSpan.FromSeconds(2), false), 0);
                    if ((state & ViPen_State_Data) > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
            finally
            {
                // This runs after true, false and exception outcomes alike, giving the device 600
                // ms before Stop. A failed Stop write throws here and replaces the result or
                // exception from the try block.
                await Task.Delay(600);
                if (!await Gatt.Write(BitConverter.GetBytes(ViPen_Command_Stop), cControl, TimeSpan.FromSeconds(2), false))
                {
                    throw new Exception("Characteristics set error!");
                }
            }
        }

        /// <summary>
        /// Writes an arbitrary payload, with write response, to any characteristic named by UUID
        /// strings. A missing service or characteristic throws, while a failed write returns false.
        /// UUID.FromString throws on a malformed string.
        /// </summary>
        public async Task<bool> CustomCommand(DeviceConnectionInfo connection, string serviceId, string charId, byte[] payload)
        {
            if (!IsConnected)
            {
                throw new Exception("GATT is not connected!");
            }

            // The UUID wrappers are Java objects, disposed here once the lookup and write are
            // finished.
            using (UUID SID = UUID.FromString(serviceId))
            using (UUID CID = UUID.FromString(charId))
            {
                BluetoothGattService service = Gatt.Gatt.GetService(SID);
                if (service == null)
                {
                    throw new Exception("Service discover error!");
                }

                BluetoothGattCharacteristic cControl = service.GetCharacteristic(CID);
                if (cControl == null)
                {
                    throw new Exception("Cant find characteristics!");
                }

                if (!await Gatt.Write(payload, cControl, TimeSpan.FromSeconds(2), wResp:true))
                {
                    return false;
                }

                return true;
            }
        }

        #endregion


        #region DOWNLOAD

        public bool IsDownloading { get; private set; }
        /// <summary>
        /// Subscribes to C_WAV_READ notifications, sends the velocity request to C_WAV_CTRL and
        /// collects the notified block. Only the block's header is deserialized into the result.
        /// </summary>
        public async Task<VPenData> Download(DeviceConnectionInfo connection, OperationToken token)
        {
            IsDownloading = true;

            if (!IsConnected)
            {
                throw new Exception("GATT is not connected!");
            }

            BluetoothGattService service = Gatt.Gatt.GetService(VPenControl.SERVICE);
            if (service == null)
            {
                throw new Exception("Service discover error!");
            }

            BluetoothGattCharacteristic cControl = service.GetCharacteristic(VPenControl.C_WAV_CTRL);
            if (cControl == null)
            {
                throw new Exception("Cant find characteristics!");
            }

            BluetoothGattCharacteristic cRead = service.GetCharacteristic(VPenControl.C_WAV_READ);
            if (cRead == null)
            {
                throw new Exception("Cant find characteristics!");
            }
            
            try
            {
                // Notifications are enabled before the command is sent so the first notified
                // packets are not lost.
                if (!await Gatt.SubscribeAsync(cRead, true, TimeSpan.FromSeconds(5), true))
                {
                    throw new Exception("Subscription error!");
                }

                var result = new VPenData();

                var cmd = new byte[] { VPenControl.ViPen_Get_Data_Vel, 00 };
                // The write and the notification reader start together and are awaited as a pair.
                // The reader waits up to 30 s and is given the token and 0x0D7A.
                var writeTask = Gatt.Write(cmd, cControl, TimeSpan.FromSeconds(2), false);
                var readTask = Gatt.ReadBlockWithNotificationAsync(VPenControl.C_WAV_READ, TimeSpan.FromSeconds(30), token, 0x0D7A);
                await Task.WhenAll(writeTask, readTask);

                if(writeTask.Result == false)
                {
                    throw new Exception("Characteristics set error!");
                }
                // A null block from the reader means the read failed, so the download throws.
                if(readTask.Result == null)
                {
                    throw new Exception("Blocks read error!");
                }

                var bin = readTask.Result;
                result.Header = bin.Deserialize<stVPenData>();

                return result;
            }
            catch 
            {
                if (token.IsAborted == true)
                {
                    return null;
                }

                throw;
            }
            finally
            {
                await Unsubscribe(cRead);
                IsDownloading = false;
            }
        }

        /// <summary>
        /// Errors are swallowed so that the finally block in Download can always go on to clear
        /// IsDownloading.
        /// </summary>
        private async Task Unsubscribe(BluetoothGattCharacteristic cRead)
        {
            try
            {
                await Gatt.SubscribeAsync(cRead, false, TimeSpan.FromSeconds(5), true);
            }
            catch { }
        }

        /// <summary>
        /// ConnectAsync sets this after MTU negotiation; it stays false until then.
        /// </summary>
        public bool LongFrame { get; private set; }

        #endregion
    }
}
