// Stand-in for the FTP server of the FTP task provider (TORROZOTaskProviderCaldario): a minimal
// FTP server on 127.0.0.1 serving one folder, with the commands FtpWebRequest sends for listing,
// download, upload and rename.
// Usage: dotnet run --project stubs/FtpServer -- [port=2121] [folder, default ftp-data beside the program] [user] [password]
// The provider's FTP setting then reads ftp://127.0.0.1:2121/ and CST names the task folder inside.
using System;
using System.IO;
using System.Threading;

namespace FtpServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 2121;
            var root = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "ftp-data"));
            Directory.CreateDirectory(root);
            using (var host = new FtpHost(root, port, args.Length > 2 ? args[2] : null, args.Length > 3 ? args[3] : null))
            {
                host.Log = Console.WriteLine;
                Console.WriteLine($"FTP server stand-in on 127.0.0.1:{host.Port}, folder {root} (Ctrl+C stops)");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
