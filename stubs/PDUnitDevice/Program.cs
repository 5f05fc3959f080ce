// The PD unit stand-in as a console program:
//   dotnet run --project stubs/PDUnitDevice -- <measurement file> [port]
// Listens on 127.0.0.1 (port 0 = any free port), prints the port, then serves until Ctrl+C.
// Start the app with ANDROID_STUB_BT_PORT=<port> and ANDROID_STUB_BT_DEVICES="PDU-1234=00:11:22:33:44:55"
// (see stubs/Android/HostSettings.cs) so the app's Bluetooth socket reaches it.
using System;

namespace PDUnitDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: PDUnitDevice <measurement file> [port]");
                return 2;
            }
            var file = MeasurementFile.Load(args[0]);
            var port = args.Length > 1 ? int.Parse(args[1]) : 0;
            using (var server = new PDUnitDeviceServer(file, port))
            {
                server.Log += m => Console.WriteLine(m);
                server.Start();
                Console.WriteLine($"{file.Device} stand-in listening on 127.0.0.1:{server.Port}");
                var stop = new System.Threading.ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
            return 0;
        }
    }
}
