// The task host stand-in as a console program:
//   dotnet run --project stubs/TaskHost -- [port=7002] [folder, default the current one]
// The folder holds tasks.xml (TORROZO task XML, as the sample tasks.xml here) and receives the results. Start the
// app with ANDROID_STUB_BT_PORT="7001;00:11:22:33:44:77=7002" ANDROID_STUB_BT_DEVICES="TaskHost=00:11:22:33:44:77"
// and set the Bluetooth task provider's BDN to TaskHost (see stubs/Android/Android/Bluetooth/BluetoothSocket.cs).
using System;
using System.IO;
using System.Threading;

namespace TaskHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 7002;
            using (var host = new TaskHostServer(args.Length > 1 ? args[1] : Directory.GetCurrentDirectory(), port))
            {
                host.Log += Console.WriteLine;
                Console.WriteLine($"Task host stand-in on 127.0.0.1:{host.Port}, folder {host.Folder} (Ctrl+C stops)");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
