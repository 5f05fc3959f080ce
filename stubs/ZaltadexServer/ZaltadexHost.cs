// Stand-in for the REST task service: login gives a token; api/tasks sends the task tree from
// tasks.json; api/upload takes a main task (multipart field "task", JSON) and its zip of DAT
// files (field "file"), keeps the zip and answers with the main task in which every test point
// whose DAT file is in the zip is marked received (diagResult 0) with the diagnosis its DAT
// carries: one detail per PD type whose probability in the PRPD header is not zero (read with
// 021's DatFileParser); points whose file is missing come back without details.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TORROZO.Conversion;
using TORROZO.Conversion.Zaltadex;

namespace ZaltadexServer
{
    public sealed class ZaltadexHost : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _data;
        private readonly string _user;
        private readonly string _password;
        private readonly HashSet<string> _tokens = new HashSet<string>();

        public ZaltadexHost(string dataFolder, int port, string user, string password)
        {
            _data = dataFolder;
            _user = user;
            _password = password;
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

        public Action<string> Log { get; set; }

        private async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); }
                catch { return; }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            object reply;
            try
            {
                Log?.Invoke($"{ctx.Request.HttpMethod} {ctx.Request.Url.AbsolutePath}");
                reply = Route(ctx.Request);
            }
            catch (Exception ex)
            {
                reply = new ResponseBaseZaltadex { Code = 500, Message = ex.Message };
            }
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private object Route(HttpListenerRequest req)
        {
            var path = req.Url.AbsolutePath.TrimEnd('/');
            if (req.HttpMethod == "POST" && path == "/api/login")
            {
                var auth = JsonConvert.DeserializeObject<AuthRequestZaltadex>(new StreamReader(req.InputStream).ReadToEnd());
                if (auth == null || auth.UserAccount != _user || auth.Password != _password)
                    return new ResponseBaseZaltadex { Code = 401, Message = "Wrong user name or password" };
                var token = Guid.NewGuid().ToString("N");
                lock (_tokens) _tokens.Add(token);
                return new { code = 0, msg = "ok", data = new { token } };
            }
            var header = req.Headers["Authorization"] ?? string.Empty;
            bool known;
            lock (_tokens) known = header.StartsWith("Bearer ") && _tokens.Contains(header.Substring(7));
            if (!known)
                return new ResponseBaseZaltadex { Code = 401, Message = "Not logged in" };

            if (req.HttpMethod == "GET" && path == "/api/tasks")
            {
                var file = Path.Combine(_data, "tasks.json");
                var tasks = File.Exists(file) ? JsonConvert.DeserializeObject<List<MainTaskPDUZaltadex>>(File.ReadAllText(file)) : new List<MainTaskPDUZaltadex>();
                return new { code = 0, msg = "ok", data = new { mainTasks = tasks } };
            }
            if (req.HttpMethod == "POST" && path == "/api/upload")
            {
                var parts = ReadMultipart(req);
                if (!parts.TryGetValue("task", out var taskJson) || !parts.TryGetValue("file", out var zip))
                    return new ResponseBaseZaltadex { Code = 400, Message = "task and file expected" };
                var main = JsonConvert.DeserializeObject<MainTaskPDUZaltadex>(Encoding.UTF8.GetString(taskJson.Data));
                var uploads = Directory.CreateDirectory(Path.Combine(_data, "uploads")).FullName;
                File.WriteAllBytes(Path.Combine(uploads, Path.GetFileName(zip.FileName ?? main.Id + ".zip")), zip.Data);
                using (var archive = new ZipArchive(new MemoryStream(zip.Data)))
                {
                    foreach (var point in main.SubTasks.SelectMany(s => s.Clearances).SelectMany(c => c.TestPoints))
                    {
                        var entry = string.IsNullOrEmpty(point.TestFileName) ? null : archive.GetEntry(point.TestFileName);
                        if (entry == null)
                            continue;
                        point.DiagResult = 0;
                        point.Details = new List<TestPoingResutZaltadex>();
                        using (var dat = entry.Open())
                        {
                            var prpd = DatFileParser.Parse(dat, false)?.Blocks.Select(b => b.Header).OfType<PRPD_PRPS>().FirstOrDefault();
                            var probabilities = prpd?.PDTypeProbability ?? new byte[0];
                            for (var type = 0; type < probabilities.Length; type++)
                                if (probabilities[type] != 0)
                                    point.Details.Add(new TestPoingResutZaltadex { Type = type, Prob = probabilities[type] });
                        }
                    }
                }
                return new { code = 0, msg = "ok", data = main };
            }
            return new ResponseBaseZaltadex { Code = 404, Message = "Unknown request" };
        }

        private sealed class Part
        {
            public string FileName;
            public byte[] Data;
        }

        /// <summary>The fields of a multipart/form-data body by name.</summary>
        private static Dictionary<string, Part> ReadMultipart(HttpListenerRequest req)
        {
            var boundary = req.ContentType.Split(';').Select(s => s.Trim()).First(s => s.StartsWith("boundary=")).Substring(9).Trim('"');
            var body = new MemoryStream();
            req.InputStream.CopyTo(body);
            var data = body.ToArray();
            var marker = Encoding.ASCII.GetBytes("--" + boundary);
            var result = new Dictionary<string, Part>();
            var pos = IndexOf(data, marker, 0);
            while (pos >= 0)
            {
                var start = pos + marker.Length;
                if (start + 2 <= data.Length && data[start] == '-' && data[start + 1] == '-')
                    break;
                start += 2; // CRLF after the boundary
                var headerEnd = IndexOf(data, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                var next = IndexOf(data, marker, headerEnd);
                if (headerEnd < 0 || next < 0)
                    break;
                var headers = Encoding.UTF8.GetString(data, start, headerEnd - start);
                var content = new byte[next - 2 - (headerEnd + 4)];
                Buffer.BlockCopy(data, headerEnd + 4, content, 0, content.Length);
                string Attr(string name)
                {
                    var i = headers.IndexOf(name + "=", StringComparison.OrdinalIgnoreCase);
                    if (i < 0) return null;
                    var v = headers.Substring(i + name.Length + 1);
                    v = v.StartsWith("\"") ? v.Substring(1, v.IndexOf('"', 1) - 1) : v.Split(';', '\r')[0];
                    return v;
                }
                var field = Attr("name");
                if (field != null)
                    result[field] = new Part { FileName = Attr("filename"), Data = content };
                pos = next;
            }
            return result;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (var i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
