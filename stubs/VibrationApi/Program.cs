// Stand-in host for the vibration monitoring web service: serves a data file on 127.0.0.1.
// Usage: dotnet run --project stubs/VibrationApi -- data.json [port]
using System;
using System.Threading;

namespace VibrationApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: VibrationApi <data.json> [port]");
                return;
            }
            var data = VibrationApiData.Load(args[0]);
            using (var server = new VibrationApiServer(data, args.Length > 1 ? int.Parse(args[1]) : 5080) { Log = Console.Out })
            {
                Console.WriteLine($"Vibration API stand-in on {server.Address} (Ctrl+C stops)");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
