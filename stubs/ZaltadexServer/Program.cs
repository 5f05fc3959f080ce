// Stand-in for the REST task service of the REST task provider (TORROZOTaskProviderZaltadex):
// api/login, api/tasks and api/upload over HTTP JSON on 127.0.0.1.
// Usage: dotnet run --project stubs/ZaltadexServer -- [port=8088] [data folder, default zaltadex-data beside the program] [user=user] [password=pass]
// The task tree is read from <data>/tasks.json (a list of main tasks); uploads are kept in <data>/uploads.
// The provider's REST setting then reads http://127.0.0.1:8088/, RESTU and RESTP the login.
using System;
using System.IO;
using System.Threading;

namespace ZaltadexServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8088;
            var data = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "zaltadex-data"));
            Directory.CreateDirectory(data);
            using (var host = new ZaltadexHost(data, port, args.Length > 2 ? args[2] : "user", args.Length > 3 ? args[3] : "pass"))
            {
                host.Log = Console.WriteLine;
                Console.WriteLine($"REST task service stand-in on {host.Address}, data in {data} (Ctrl+C stops)");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
