// Stand-in for a plain HTTP file server: GET /name answers the file of that name in the folder, or 404.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UpdateServer
{
    public sealed class FileHost : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _root;

        /// <summary>Serves root on 127.0.0.1:port (0 picks a free port).</summary>
        public FileHost(string root, int port = 0)
        {
            _root = Path.GetFullPath(root);
            if (port == 0)
            {
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
            }
            Address = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Address);
            _listener.Start();
            Task.Run(Loop);
        }

        public string Address { get; }

        private async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); }
                catch { return; }
                try
                {
                    var path = Path.GetFullPath(Path.Combine(_root, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/')));
                    if (ctx.Request.HttpMethod == "GET" && path.StartsWith(_root + Path.DirectorySeparatorChar) && File.Exists(path))
                    {
                        var data = File.ReadAllBytes(path);
                        ctx.Response.ContentLength64 = data.Length;
                        ctx.Response.OutputStream.Write(data, 0, data.Length);
                    }
                    else
                        ctx.Response.StatusCode = 404;
                }
                catch
                {
                    ctx.Response.StatusCode = 500;
                }
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
