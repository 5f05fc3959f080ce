// Stand-in for the cloud file server the PDUnit app talks to: hosts CloudClient's own server role
// (user register/login, file lists, file up- and download, pending tasks) on 127.0.0.1.
// Usage: dotnet run --project stubs/CloudServer -- [port=10010] [data folder, default cloud-data beside the program]
// Users are kept in <data>/users.xml, each user's files in <data>/users/<user>; a user's pending
// tasks are read from <data>/users/<user>/pendingusertasks.ptl. UDP port + 1 answers the app's server discovery.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PDUnit.Communication;

namespace CloudServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 10010;
            var data = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "cloud-data"));
            Directory.CreateDirectory(data);
            using (var host = new CloudHost(data, port))
            {
                Console.WriteLine($"Cloud server stand-in on 127.0.0.1:{host.Port}, data in {data} (Ctrl+C stops)");
                // the app's 'find server' (ServerLocator): a client heartbeat on UDP port + 1 gets a server heartbeat with the title
                var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, host.Port + 1));
                _ = Task.Run(async () =>
                {
                    while (true)
                    {
                        var r = await udp.ReceiveAsync();
                        foreach (var f in new FrameProcessor().Parse(r.Buffer))
                            if (f.Command == StackCommand.BroadcastClientHearbeat)
                            {
                                var answer = Frame.Wrap(Encoding.UTF8.GetBytes("Cloud server stand-in"), StackCommand.BroadcastServerHearbeat);
                                await udp.SendAsync(answer, answer.Length, r.RemoteEndPoint);
                            }
                    }
                });
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
