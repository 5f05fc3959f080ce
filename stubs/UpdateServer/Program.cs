// Stand-in for the application update server PDUnit's ApplicationUpdater asks: serves the files of
// one folder (productinfo.xml and the packages it names) over HTTP GET on 127.0.0.1.
// Usage: dotnet run --project stubs/UpdateServer -- [port=8089] [folder, default update-data beside the program]
// ApplicationUpdater.UPDATE_URI then names http://127.0.0.1:8089/productinfo.xml.
using System;
using System.IO;
using System.Threading;

namespace UpdateServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8089;
            var root = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "update-data"));
            Directory.CreateDirectory(root);
            using (var host = new FileHost(root, port))
            {
                Console.WriteLine($"Update server stand-in on {host.Address}, folder {root} (Ctrl+C stops)");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
