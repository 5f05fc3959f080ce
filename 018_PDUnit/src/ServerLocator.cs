using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using PDUnit.Communication;
using PDUnit.Communication.TORROZO;

namespace PDUnit
{
    /// <summary>
    /// Finds file servers on the network over UDP: the finder sends a client heartbeat frame to
    /// Address:Port every second, and a server (CanResponse) answers with a server heartbeat frame
    /// holding its title. Each answer is raised through ServerInfo.
    /// </summary>
    public class ServerLocator : IDisposable
    {
        /// <summary>Discovery port (a setting).</summary>
        public static int Port { get; set; } = 10011;

        /// <summary>Where the client heartbeat goes: the broadcast address, or the setting PDUNIT_SERVER_LOCATOR.</summary>
        public static string Address { get; set; } = Environment.GetEnvironmentVariable("PDUNIT_SERVER_LOCATOR") ?? IPAddress.Broadcast.ToString();

        private UdpClient _udp;

        /// <summary>When true the locator answers client heartbeats on Port as a server.</summary>
        public bool CanResponse { get; set; }

        /// <summary>Title sent in the answers.</summary>
        public string Title { get; set; } = Environment.MachineName;

        public event ServerInfoEventHandler ServerInfo;

        /// <summary>
        /// Looks for servers until the timeout passes or control.Abort is set.
        /// </summary>
        public async Task FindServer(TimeSpan timeout, CommCancellationToken control)
        {
            _udp = CanResponse ? new UdpClient(Port) : new UdpClient(0);
            _udp.EnableBroadcast = true;
            var end = DateTime.UtcNow + timeout;
            var target = new IPEndPoint(IPAddress.Parse(Address), Port);
            var hello = Frame.GetCommand(StackCommand.BroadcastClientHearbeat);
            var next = DateTime.MinValue;
            Task<UdpReceiveResult> receive = null;
            while (DateTime.UtcNow < end && !control.Abort)
            {
                if (!CanResponse && DateTime.UtcNow >= next)
                {
                    await _udp.SendAsync(hello, hello.Length, target);
                    next = DateTime.UtcNow.AddSeconds(1);
                }
                // a receive still pending is taken up by the next pass
                receive = receive ?? _udp.ReceiveAsync();
                if (await Task.WhenAny(receive, Task.Delay(100)) != receive)
                    continue;
                UdpReceiveResult r;
                try { r = await receive; } catch (SocketException) { continue; } finally { receive = null; }
                foreach (var f in new FrameProcessor().Parse(r.Buffer))
                {
                    if (f.Command == StackCommand.BroadcastClientHearbeat && CanResponse)
                    {
                        var answer = Frame.Wrap(Encoding.UTF8.GetBytes(Title ?? string.Empty), StackCommand.BroadcastServerHearbeat);
                        await _udp.SendAsync(answer, answer.Length, r.RemoteEndPoint);
                    }
                    else if (f.Command == StackCommand.BroadcastServerHearbeat && !CanResponse)
                    {
                        ServerInfo?.Invoke(this, new ServerInfoEventArgs(new ServerInfo
                        {
                            Title = Encoding.UTF8.GetString(f.Payload),
                            IP = r.RemoteEndPoint
                        }));
                    }
                }
            }
        }

        public void Dispose()
        {
            _udp?.Dispose();
            _udp = null;
        }
    }
}
