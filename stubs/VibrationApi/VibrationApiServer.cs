// Stand-in for the vibration monitoring web service that JalvaRel.Vibration.Data.Api.VApiClient
// talks to: GET api/health, POST api/tree, api/schematic, api/upload, api/calculate, each posted
// request carrying {"auth":{"user","hash"}} with hash = Base64(SHA-256(UTF-8 password)).
// Listens on 127.0.0.1 only.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using JalvaRel.Vibration.Data.Api;

namespace VibrationApi
{
    public class VibrationApiServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();

        public VibrationApiData Data { get; }

        /// <summary>Where each upload and calculation is written (none: not written).</summary>
        public TextWriter Log { get; set; }
        public int Port { get; }
        public string Address => $"http://127.0.0.1:{Port}/";

        /// <param name="port">0 picks a free port</param>
        public VibrationApiServer(VibrationApiData data, int port = 0)
        {
            Data = data;
            Port = port != 0 ? port : FreePort();
            _listener.Prefixes.Add(Address);
            _listener.Start();
            Task.Run(Loop);
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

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
            try
            {
                string path = ctx.Request.Url.AbsolutePath.Trim('/');
                object response;
                if (path == "api/health")
                    response = new { status = "UP" };
                else
                {
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    lock (_lock)
                        response = path switch
                        {
                            "api/tree" => Tree(JsonSerializer.Deserialize<VNodeRequestJson>(body)),
                            "api/schematic" => Schematic(JsonSerializer.Deserialize<VShematicrequestJson>(body)),
                            "api/upload" => Upload(JsonSerializer.Deserialize<VUploadRequestJson>(body)),
                            "api/calculate" => Calculate(JsonSerializer.Deserialize<IdRequestJson>(body)),
                            _ => null
                        };
                }
                if (response == null)
                {
                    ctx.Response.StatusCode = 404;
                    ctx.Response.Close();
                    return;
                }
                var bytes = JsonSerializer.SerializeToUtf8Bytes(response, response.GetType());
                ctx.Response.ContentType = "application/json";
                ctx.Response.Close(bytes, false);
            }
            catch (Exception exc)
            {
                var bytes = JsonSerializer.SerializeToUtf8Bytes(VBaseResponseJson.InternalServerError(exc));
                ctx.Response.ContentType = "application/json";
                ctx.Response.Close(bytes, false);
            }
        }

        public static string Hash(string password) =>
            Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(password)));

        private VibrationApiUser Authorize(VBaseRequestJson request)
        {
            var user = Data.Users.FirstOrDefault(u => u.User == request?.Auth?.User);
            return user != null && Hash(user.Password) == request.Auth.Hash ? user : null;
        }

        private VNodeJson FindFolder(long id) =>
            Data.Nodes.SelectMany(n => n.All()).FirstOrDefault(n => n.Id == id);

        private VBaseResponseJson Tree(VNodeRequestJson request)
        {
            var user = Authorize(request);
            if (user == null) return VBaseResponseJson.AuthError("Wrong user or password");

            var roots = request.Id.HasValue ? FindFolder(request.Id.Value)?.Children : Data.Nodes;
            if (roots == null) return VBaseResponseJson.NotFound;

            var result = new VNodeResponseJson { Role = user.Role };
            foreach (var node in roots)
            {
                var copy = Copy(node, request);
                if (copy != null) result.Nodes.Add(copy);
            }
            return result;
        }

        /// <summary>
        /// Copy of a folder as the request asks: data sources filtered by name, settings only when
        /// asked, children only when recursive; without "all", folders holding no data source
        /// anywhere below are left out.
        /// </summary>
        private static VNodeJson Copy(VNodeJson node, VNodeRequestJson request)
        {
            var copy = new VNodeJson { Id = node.Id, Name = node.Name };
            foreach (var ds in node.Datasources.Where(d => string.IsNullOrEmpty(request.SourceKeyFilter) || d.Name == request.SourceKeyFilter))
                copy.Datasources.Add(new VDatasourceJson
                {
                    Id = ds.Id, Name = ds.Name, TaskScheduled = ds.TaskScheduled, TaskCompleted = ds.TaskCompleted,
                    Settings = request.Loadsettings ? ds.Settings : new(),
                    Tags = ds.Tags.Select(t => new VTagJson { Id = t.Id, Key = t.Key, Settings = request.Loadsettings ? t.Settings : new() }).ToList()
                });
            if (request.Recursive)
                foreach (var child in node.Children)
                {
                    var c = Copy(child, request);
                    if (c != null) copy.Children.Add(c);
                }
            if (!request.All && copy.Datasources.Count == 0 && copy.Children.Count == 0)
                return null;
            return copy;
        }

        /// <summary>
        /// The stored schematic with its sensor positions scaled to the requested size.
        /// </summary>
        private VBaseResponseJson Schematic(VShematicrequestJson request)
        {
            if (Authorize(request) == null) return VBaseResponseJson.AuthError("Wrong user or password");
            var s = Data.Schematics.FirstOrDefault(x => x.FolderId == request.FolderId);
            if (s == null) return VBaseResponseJson.NotFound;

            double k = Math.Min((double)request.Width / s.Width, (double)request.Height / s.Height);
            return new VShematicJson
            {
                FolderId = s.FolderId, Width = request.Width, Height = request.Height, Bitmap = s.Bitmap,
                Sensors = s.Sensors.Select(x => new VSensorJson
                {
                    Id = x.Id, Ix = x.Ix, X = (int)(x.X * k), Y = (int)(x.Y * k), R = (int)(x.R * k), Parameters = x.Parameters
                }).ToList()
            };
        }

        /// <summary>
        /// Stores datasets whose folder holds the source and whose values name the source's tags;
        /// marks the source's task completed. Viewers may not upload.
        /// </summary>
        private VBaseResponseJson Upload(VUploadRequestJson request)
        {
            var user = Authorize(request);
            if (user == null) return VBaseResponseJson.AuthError("Wrong user or password");
            if (user.Role == "viewer") return VBaseResponseJson.Forbidden;

            foreach (var set in request.Datasets)
            {
                var ds = FindFolder(set.Folder)?.Datasources.FirstOrDefault(d => d.Id == set.Source);
                if (ds == null) return VBaseResponseJson.NotFound;
                if (set.Values.Any(v => ds.Tags.All(t => t.Id != v.TagId)))
                    return new VBaseResponseJson { Status = 400, Error = "Unknown tag" };
            }
            foreach (var set in request.Datasets)
            {
                Data.Uploaded.Add(set);
                Log?.WriteLine($"upload: folder {set.Folder}, source {set.Source}, tags {string.Join(" ", set.Values.Select(v => v.TagId))}");
                var ds = FindFolder(set.Folder).Datasources.First(d => d.Id == set.Source);
                if (!ds.TaskCompleted.HasValue || ds.TaskCompleted < set.Time)
                    ds.TaskCompleted = set.Time;
            }
            return VBaseResponseJson.Ok;
        }

        private VBaseResponseJson Calculate(IdRequestJson request)
        {
            var user = Authorize(request);
            if (user == null) return VBaseResponseJson.AuthError("Wrong user or password");
            if (!request.Id.HasValue || FindFolder(request.Id.Value) == null) return VBaseResponseJson.NotFound;

            Data.Calculated[request.Id.Value] = Data.Uploaded.Count(d => d.Folder == request.Id.Value);
            Log?.WriteLine($"calculate: folder {request.Id.Value}, {Data.Calculated[request.Id.Value]} datasets");
            return VBaseResponseJson.Ok;
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
