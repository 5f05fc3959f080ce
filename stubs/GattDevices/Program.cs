// The GATT device stand-in as a program: `dotnet run --project stubs/GattDevices -- [--port N] KIND=ADDRESS...`
// (KIND: ViPen, GTI7, ViPen2, ViBlock, Universal, DB2, FDM), e.g.
//   dotnet run --project stubs/GattDevices -- --port 5700 ViPen=00:1A:7D:DA:71:13 ViBlock=00:1A:7D:DA:71:14
// and point the app at it with ANDROID_STUB_GATT_PORT=5700 (the addresses are those of the advertisement file).
// Without devices named it serves those of sample-ads.txt (the BLE scanner's file, ANDROID_STUB_BLE_ADS).
using System;
using System.Threading;

namespace GattDevices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using var server = new GattDeviceServer(ReadPort(args, 5700)) { Log = Console.Out };
            var named = Array.FindAll(args, a => a.Contains('='));
            if (named.Length == 0)
                named = Defaults;
            foreach (var arg in named)
            {
                var pair = arg.Split('=', 2);
                if (pair.Length != 2)
                    continue;
                var device = Create(pair[0], pair[1]);
                if (device == null)
                {
                    Console.Error.WriteLine("unknown device kind " + pair[0]);
                    return 2;
                }
                server.Add(device);
                Console.WriteLine($"{pair[0]} at {device.Address}");
            }
            Console.WriteLine($"GATT device stand-in on 127.0.0.1:{server.Port} (Ctrl+C stops)");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            return 0;
        }

        /// <summary>The GATT devices of sample-ads.txt.</summary>
        static readonly string[] Defaults =
        {
            "ViPen=00:1A:7D:DA:71:01", "ViPen2=00:1A:7D:DA:71:02", "GTI7=00:1A:7D:DA:71:03", "ViBlock=00:1A:7D:DA:71:04",
            "Universal=00:1A:7D:DA:71:05", "DB2=00:1A:7D:DA:71:06", "Universal=00:1A:7D:DA:71:07",
            "FDM=00:1A:7D:DA:71:0A", "Universal=00:1A:7D:DA:71:0C", "Universal=00:1A:7D:DA:71:0D"
        };

        static int ReadPort(string[] args, int defaultPort)
        {
            var i = Array.IndexOf(args, "--port");
            return i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : defaultPort;
        }

        public static GattDevice Create(string kind, string address) => kind.ToLowerInvariant() switch
        {
            "vipen" => new ViPenDevice(address),
            "gti7" => new Gti7Device(address),
            "vipen2" => new ViPen2Device(address),
            "viblock" => new ViBlockDevice(address),
            "fdm" => new FdmDevice(address),
            "universal" => new UniversalDevice(address),
            "db2" => new DB2Device(address),
            _ => null
        };
    }
}
