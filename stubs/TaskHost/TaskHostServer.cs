// Stands in for the TORROZO task host that PDUnit's Bluetooth task provider (TORROZOTaskProvider) talks to over
// its SPP link: a TCP server on 127.0.0.1 speaking the stack's frames (PDUnit.Communication.Frame). On each
// connection it sends the folder's tasks.xml (read anew) in a TaskResponse frame, half a second after the link opens;
// a FilePushPrepare (FileList: Items[0].Path the file name, Param the task XML) followed by FilePush (the file) is
// stored in the folder as NAME and NAME.xml (tasks.zip, tasks.zip.xml) and answered with Confirmation (Error when
// the file list names no file).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using PDUnit.Communication;
using PDUnit.Communication.Data;
using File = System.IO.File;

namespace TaskHost
{
    public sealed class TaskHostServer : IDisposable
    {
        private readonly TcpListener _listener;

        /// <summary>Serves folder on 127.0.0.1:port (0 picks a free port).</summary>
        public TaskHostServer(string folder, int port = 0)
        {
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public string Folder { get; }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public event Action<string> Log;

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        private async Task Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    // the app listens for the tasks only once its link is up
                    await Task.Delay(500);
                    var tasks = Path.Combine(Folder, "tasks.xml");
                    if (File.Exists(tasks))
                    {
                        await stream.WriteAsync(Frame.Wrap(Encoding.UTF8.GetBytes(File.ReadAllText(tasks)), StackCommand.TaskResponse));
                        Log?.Invoke("sent " + tasks);
                    }
                    var frames = new FrameProcessor();
                    var buffer = new byte[65536];
                    FileList prepared = null;
                    int n;
                    while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        foreach (var f in frames.Parse(buffer.Take(n).ToArray()))
                        {
                            if (f.Command == StackCommand.FilePushPrepare)
                                prepared = FileList.FromXml(Encoding.UTF8.GetString(f.Payload));
                            else if (f.Command == StackCommand.FilePush)
                                await stream.WriteAsync(Frame.GetCommand(Store(prepared, f.Payload) ? StackCommand.Confirmation : StackCommand.Error));
                        }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        private bool Store(FileList list, byte[] data)
        {
            var name = Path.GetFileName(list?.Items.FirstOrDefault()?.Path ?? "");
            if (name == "")
                return false;
            File.WriteAllBytes(Path.Combine(Folder, name), data);
            File.WriteAllText(Path.Combine(Folder, name + ".xml"), list.Param ?? "");
            Log?.Invoke($"received {name} ({list.Action}, {data.Length} bytes)");
            return true;
        }

        public void Dispose() => _listener.Stop();
    }
}
