/*
 * Connects to a BLE device by its dash-separated address and exchanges fixed-layout structures
 * with one GATT service through the wrapper held in Gatt. ConnectAsync ends any earlier session,
 * opens GATT with retries, asks for a 512-byte MTU and discovers services. Each read or write
 * method then repeats the same preparation (discovery if needed, MTU request, service and
 * characteristic lookup, high connection priority) before a single read, write or notified block
 * transfer. Every operation method dereferences Gatt, which only ConnectAsync assigns, so it must
 * be called first; Disconnect and Dispose reset Gatt to null.
 */
using System;
using Android.Bluetooth;
using Android.Content;
using Plugin.Firmware;
using Plugin.Firmware.Android;
using System.Threading.Tasks;
using Java.Util;
using JalvaRel.BLE;
using JalvaRel.Data;
using System.Linq;
using Application = Android.App.Application;

namespace JalvaRel.BLE.Gui.Droid
{
    /// <summary>
    /// Инициализация связи с вибробаком 
    /// </summary>
    public class ViBlockControl : IViBlockControl, IDisposable
    {
        // Команды запроса данных
        public const byte DATA_CMD_SIGNAL = 1;
        /// <summary>
        /// ReadBlock writes one of these commands as the only byte of its request, and ReadMeasure
        /// sends DATA_CMD_HARMONICS.
        /// </summary>
        public const byte DATA_CMD_HARMONICS = 2;

        /// <summary>
        /// This is the timeout for each GATT step in the operation methods. GetAdapter also uses it
        /// as its polling limit: 5 s at 10 ms per check gives at most 500 checks.
        /// </summary>
        public static readonly TimeSpan DELAY = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Every characteristic below is looked up inside this service. DATA carries notified
        /// blocks, SETUP holds the setup structure, TIME holds the clock, and DEFAULT takes the
        /// reset byte.
        /// </summary>
        static readonly UUID SERVICE = UUID.FromString("0000FFF0-0000-1000-8000-00805F9B34fB");
        static readonly UUID DATA = UUID.FromString("0000fff1-0000-1000-8000-00805f9b34fb");
        static readonly UUID SETUP = UUID.FromString("0000fff2-0000-1000-8000-00805f9b34fb");
        static readonly UUID TIME = UUID.FromString("0000fff3-0000-1000-8000-00805f9b34fb");
        static readonly UUID COUNTER = UUID.FromString("0000fff4-0000-1000-8000-00805f9b34fb");
        static readonly UUID DEFAULT = UUID.FromString("0000fff5-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// Состояние включения блоютуз
        /// </summary>
        /// <returns></returns>
        private static BluetoothAdapter GetAdapter()
        {
            // A null default adapter means the device has no Bluetooth hardware.
            BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter;

            if (adapter == null)
            {
                throw new Exception("No Bluetooth adapter found.");
            }

            if (!adapter.IsEnabled)
            {
                //Если выключен - включаем
                adapter.Enable();

                //Ждем перевода в режим "12=ON"
                for (var i = 0; i < DELAY.TotalMilliseconds / 10; i++)
                {
                    // Enable() returns before the radio is up, so this polls every 10 ms for up
                    // to DELAY. If the adapter is still off after that, the check below
                    // throws.
                    if (adapter.State == State.On) break;
                    System.Threading.Thread.Sleep(10);
                }
            }

            //Проверяем
            if (!adapter.IsEnabled)
            {
                throw new Exception("Bluetooth adapter is disabled.");
            }

            return adapter;
        }

        /// <summary>
        /// Поиск устройства с данным мак адресом
        /// </summary>
        /// <param name="deviceAddress"></param>
        /// <returns></returns>
        private static BluetoothDevice FindBluetoothDevice(string deviceAddress)
        {
            BluetoothAdapter adapter = GetAdapter();

            // Each dash-separated hex part becomes one byte, so the part "1F" yields 0x1F. A part
            // that is not hex makes Convert.ToByte throw. An address with other separators, such
            // as colons, stays one part and also throws.
            byte[] addr = deviceAddress.Trim().Split('-').Select(s => Convert.ToByte(s,16)).ToArray();

            // Android returns a device object for any valid six-byte address without contacting
            // it, so reachability is only tested by the GATT connect later.
            return adapter.GetRemoteDevice(addr);

        }

        /// <summary>
        /// Gatt is null whenever no session is open, and ConnectAsync is the only place that
        /// creates it.
        /// </summary>
        public Plugin.Firmware.Android.GATTConetionTools Gatt
        {
            get;
            private set;
        }

        private bool GetConnected()
        {
            try
            {
                // Any exception from the wrapper counts as disconnected, so IsConnected never
                // throws.
                return Gatt != null && Gatt.IsGattConnected;
            }
            catch
            {
                return false;
            }
        }

        public bool IsConnected => GetConnected();

        /// <summary>
        /// Большая посылка
        /// </summary>
        public bool LongFrame { get; private set; }

        /// <summary>
        /// Установить соединение
        /// </summary>
        /// <param name="connection">адрес устройства для подключения</param>
        /// <param name="token">токен операции</param>
        /// <returns></returns>
        public async Task<bool> ConnectAsync(DeviceConnectionInfo connection, OperationToken token)
        {
            try
            {
                // Tearing down the previous session leaves Gatt null, so a new wrapper is always
                // created below.
                await Disconnect();

                Dispose();

                if (Gatt == null)
                    Gatt = new GATTConetionTools();
                 

                // FindBluetoothDevice runs on the thread pool because GetAdapter can block,
                // sleeping for up to DELAY while the radio turns on.
                BluetoothDevice device = await Task.Run(() => FindBluetoothDevice(connection.Connection));

                // There are up to four attempts of 10 s each, and exceptions are swallowed so the
                // loop keeps going. If every attempt fails, the following MTU, discovery and
                // IsConnected steps decide the result.
                for (int i = 0; i < 4; i++)
                {
                    try
                    {
                        if (await Gatt.ConnectGattAsync(device, TimeSpan.FromSeconds(10), false)) break;
                    }
                    catch
                    {

                    }
                }


                // LongFrame turns true only when the value returned for the 512 request is above
                // 100. For example, 247 sets it and 23 leaves it false.
                LongFrame = false;
                //Запрос на изменение размера посылки
                if (await Gatt.ChangeMtuAsync(TimeSpan.FromSeconds(5), 512) > 100) LongFrame = true;

                //Запрос на обнаружение сервиса
                if (!await Gatt.DiscoverServicesAsync(TimeSpan.FromSeconds(10))) throw new Exception("Cant discover services!");

                // High priority is requested only if the link is still up after discovery.
                if (IsConnected)
                {
                    //Запрос на обмен данными
                    Gatt.Gatt.RequestConnectionPriority(GattConnectionPriority.High);
                }

                return IsConnected;
            }
            catch (Exception ex)
            {
                // Any failure is logged and returns false. Gatt is not reset here, so the next
                // ConnectAsync clears it.
                Console.WriteLine(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Отключение
        /// </summary>
        /// <returns></returns>
        public async Task Disconnect()
        {
            try
            {
                // When Gatt is null, awaiting the null task throws, and the empty catch absorbs
                // it. Either way, Gatt ends up null below.
                await Gatt?.DisconnectGattAsync(TimeSpan.FromSeconds(5));
                Dispose();
            }
            catch
            {

            }
            Gatt = null;
        }

        /// <summary>
        /// Освобождение ресурса
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Errors from Deinit are ignored so that Dispose can always be called, including
                // twice in a row by ConnectAsync.
                Gatt?.Deinit();
            }
            catch
            {

            }
            Gatt = null;
        }

        /// <summary>
        /// Чтение установок с вибробака
        /// </summary>
        /// <returns></returns>
        public async Task<stSetupViblock> ReadSetup()
        {
            Console.WriteLine(System.Runtime.InteropServices.Marshal.SizeOf<stSetupViblock>());
            //Обнаруживаем сервис
            if (!Gatt.IsServicesDiscovered)
                if (!await Gatt.DiscoverServicesAsync(DELAY)) throw new Exception("Discover error!");

            //Изменяем размер MTU
            await Gatt.ChangeMtuAsync(DELAY, 512);

            //Ишем сервис
            BluetoothGattService service = Gatt.Gatt.GetService(SERVICE);
            // GetService returns null when the connected device does not expose SERVICE.
            if (service == null) throw new Exception("Service discover error!");

            //Ищем характеристику
            BluetoothGattCharacteristic characteristic = service.GetCharacteristic(SETUP);
            if (characteristic == null) throw new Exception("Cant find characteristics!");

            //Высокий приоритет при записи блоком
            if (!Gatt.Gatt.RequestConnectionPriority(GattConnectionPriority.High)) throw new Exception("Connection priority request failed!");

            //Чтение установок
            byte[] buf = await Gatt.Read(characteristic, DELAY, true);
            if (buf == null) throw new Exception("Empry respponse!");

            // The raw bytes read from SETUP are converted into the setup structure by the
            // Deserialize extension.
            return buf.Deserialize<stSetupViblock>();
        }


        /// <summary>
        /// Запись установок
        /// </summary>
        /// <param name="setup"></param>
        /// <returns></returns>
        public async Task WriteSetup(stSetupViblock setup)
        {
            //Обнаруживаем сервис
            if (!Gatt.IsServicesDiscovered)
                if (!await Gatt.DiscoverServicesAsync(DELAY)) throw new Exception("Discover error!");

            //Изменяем размер MTU
            await Gatt.ChangeMtuAsync(DELAY, 512);

            //Ишем сервис
            BluetoothGattService service = Gatt.Gatt.GetService(SERVICE);
            if (service == null) throw new Exception("Service discover error!");

            //Ищем характеристику
            BluetoothGattCharacteristic characteristic = service.GetCharacteristic(SETUP);
            if (characteristic == null) throw new Exception("Cant find characteristics!");

            //Высокий приоритет при записи блоком
            if (!Gatt.Gatt.RequestConnectionPriority(GattConnectionPriority.High)) throw new Exception("Connection priority request failed!");

            //Запись установок
            await Gatt.Write(setup.Serialize(), characteristic, DELAY, true);
        }

        /// <summary>
        /// Читает время
        /// </summary>
        /// <returns></returns>
        public async Task<DateTime> ReadTime()
        {
            //Обнаруживаем сервис
            if (!Gatt.IsServicesDiscovered)
                if (!await Gatt.DiscoverServicesAsync(DELAY)) throw new Exception("Discover error!");

            //Изменяем размер MTU
            await Gatt.ChangeMtuAsync(DELAY, 512);

            //Ишем сервис
            BluetoothGattService service = Gatt.Gatt.GetService(SERVICE);
            if (service == null) throw new Exception("Service discover error!");

            //Ищем характеристику
            BluetoothGattCharacteristic characteristic = service.GetCharacteristic(TIME);
            if (characteristic == null) throw new Exception("Cant find characteristics!");

            //Высокий приоритет при записи блоком
            if (!Gatt.Gatt.RequestConnectionPriority(GattConnectionPriority.High)) throw new Exception("Connection priority request failed!");

            //Чтение времени
            byte[] buf = await Gatt.Read(characteristic, DELAY, true);
            if (buf == null) throw new Exception("Empry respponse!");

            stDateTimeViblock bs = buf.Deserialize<stDateTimeViblock>();
            // A year below 2000 is treated as an unset device clock. For example, Year 0 returns
            // DateTime.MinValue instead of a converted date, so callers should compare against
            // MinValue.
            if (bs.Year < 2000) return DateTime.MinValue;

            return bs.Convert();
        }

        /// <summary>
        /// Настройки по умолчанию
        /// </summary>
        /// <returns></returns>
        public async Task Default()
        {
            //Обнаруживаем сервис
            if (!Gatt.IsServicesDiscovered)
                if (!await Gatt.DiscoverServicesAsync(DELAY)) throw new Exception("Discover error!");

            //Изменяем размер MTU
            await Gatt.ChangeMtuAsync(DELAY, 512);

            //Ишем сервис
            BluetoothGattService service = Gatt.Gatt.GetService(SERVICE);
            // The lookup is the same as in the other methods, but it targets DEFAULT, where the
            // write below sends a single fixed command byte.
            if (service == null) throw new Exception("Service discover error!");

            //Ищем характеристику
            BluetoothGattCharacteristic characteristic = service.GetCharacteristic(DEFAULT);
            if (characteristic == null) throw new Exception("Cant find characteristics!");

            //Высокий приоритет при записи блоком
            if (!Gatt.Gatt.RequestConnectionPriority(GattConnectionPriority.High)) throw new Exception("Connection priority request failed!");

            //Сброс установок
            await Gatt.Write(new byte[] {0xAA }, characteristic, DELAY, true);
        }



        /// <summary>
        /// Запись времени
        /// </summary>
        /// <returns></returns>
        public async Task WriteTime(DateTime time)
        {
            //Обнаруживаем сервис
            if (!Gatt.IsServicesDiscovered)
                if (!await Gatt.DiscoverServicesAsync(DELAY)) throw new Exception("Discover error!");

            //Изменяем размер MTU
            await Gatt.ChangeMtuAsync(DELAY, 512);

            //Ишем сервис
            BluetoothGattService service = Gatt.Gatt.GetService(SERVICE);
            if (service == null) throw new Exception("Service discover error!");

            //Ищем характеристику
            BluetoothGattCharacteristic characteristic = service.GetCharacteristic(TIME);
            // This is the same TIME characteristic that ReadTime reads. Here
            // stDateTimeViblock.Parse converts the DateTime before it is serialized.
            if (characteristic == null) throw new Exception("Cant find characteristics!");

            //Высокий приоритет при записи блоком
            if (!Gatt.Gatt.RequestConnectionPriority(GattConnectionPriority.High)) throw new Exception("Connection priority request failed!");

            //Запись времени
            await Gatt.Write(stDateTimeViblock.Parse(time).Serialize(), characteristic, DELAY, true);
        }

        /// <summary>
        /// Чтение посылки
        /// </summary>
        /// <param name="token">Токен операции</param>
        /// <returns></returns>
        public async Task<stMeasureViBlock> ReadMeasure(OperationToken token)
        {
            // The marshaled size of stMeasureViBlock is the number of bytes ReadBlock is asked to
            // collect before deserializing.
            int len = System.Runtime.InteropServices.Marshal.SizeOf<stMeasureViBlock>();

            byte[] buf = await ReadBlock(token, len, DATA_CMD_HARMONICS);
            return buf.Deserialize<stMeasureViBlock>();
        }

        /// <summary>
        /// Запрос и получение данных 
        /// </summary>
        /// <returns></returns>
        public async Task<byte[]> ReadBlock(OperationToken token, int size, byte command)
        {
            //Обнаруживаем сервис
            if (!Gatt.IsServicesDiscovered)
                if (!await Gatt.DiscoverServicesAsync(DELAY)) throw new Exception("Discover error!");

            //Изменяем размер MTU
            await Gatt.ChangeMtuAsync(DELAY, 512);

            //Ишем сервис
            BluetoothGattService service = Gatt.Gatt.GetService(SERVICE);
            if (service == null) throw new Exception("Service discover error!");

            //Ищем характеристику
            BluetoothGattCharacteristic ch = service.GetCharacteristic(DATA);
            if (ch == null) throw new Exception("Cant find characteristics!");

            //Высокий приоритет при записи блоком
            if (!Gatt.Gatt.RequestConnectionPriority(GattConnectionPriority.High)) throw new Exception("Connection priority request failed!");

            // The notification reader is started before subscribing and writing the command, so it
            // is already waiting for DATA when the device replies. It has its own 30 s limit and
            // watches the operation token.
            Task<byte[]> result = Gatt.ReadBlockWithNotificationAsync(DATA, TimeSpan.FromSeconds(30), token, size);

            //Подписка на получение данных
            await Gatt.SubscribeAsync(ch, true, DELAY, true);

            //Запрос на передачу данных
            await Task.WhenAll(
                result,
                Gatt.Write(new byte[] { command }, ch, DELAY, true)
                );

            // Reading Result does not block here because WhenAll has finished. If the read or the
            // write faulted, WhenAll would already have thrown.
            return result.Result;
        }

    }
}
