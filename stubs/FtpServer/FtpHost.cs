// Stand-in for an FTP server: passive mode only, binary transfers, one folder as the root.
// Commands: USER PASS SYST FEAT OPTS PWD CWD CDUP TYPE PASV EPSV NLST LIST RETR STOR DELE RNFR RNTO NOOP QUIT.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace FtpServer
{
    public sealed class FtpHost : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly string _root;
        private readonly string _user;
        private readonly string _password;

        /// <summary>Serves root on 127.0.0.1:port (0 picks a free port); with a user set, only that login is let in.</summary>
        public FtpHost(string root, int port = 0, string user = null, string password = null)
        {
            _root = Path.GetFullPath(root);
            _user = user;
            _password = password;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        public int Port { get; }

        public Action<string> Log { get; set; }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch { return; }
                _ = Task.Run(() => Session(client));
            }
        }

        private async Task Session(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true })
            {
                var cwd = "/";
                string user = null, renameFrom = null;
                var loggedIn = false;
                TcpListener pasv = null;
                try
                {
                    await writer.WriteLineAsync("220 FTP stand-in ready");
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        var sp = line.IndexOf(' ');
                        var cmd = (sp < 0 ? line : line.Substring(0, sp)).ToUpperInvariant();
                        var arg = sp < 0 ? string.Empty : line.Substring(sp + 1);
                        Log?.Invoke(cmd == "PASS" ? "PASS ***" : line);
                        if (!loggedIn && cmd != "USER" && cmd != "PASS" && cmd != "QUIT")
                        {
                            await writer.WriteLineAsync("530 Not logged in");
                            continue;
                        }
                        switch (cmd)
                        {
                            case "USER":
                                user = arg;
                                await writer.WriteLineAsync("331 Password required");
                                break;
                            case "PASS":
                                loggedIn = _user == null || (user == _user && arg == _password);
                                await writer.WriteLineAsync(loggedIn ? "230 Logged in" : "530 Login incorrect");
                                break;
                            case "SYST":
                                await writer.WriteLineAsync("215 UNIX Type: L8");
                                break;
                            case "FEAT":
                                await writer.WriteLineAsync("211 No features");
                                break;
                            case "OPTS":
                            case "TYPE":
                            case "NOOP":
                                await writer.WriteLineAsync("200 OK");
                                break;
                            case "PWD":
                                await writer.WriteLineAsync($"257 \"{cwd}\"");
                                break;
                            case "CWD":
                            case "CDUP":
                                var target = Combine(cwd, cmd == "CDUP" ? ".." : arg);
                                if (target != null && Directory.Exists(Local(target)))
                                {
                                    cwd = target;
                                    await writer.WriteLineAsync("250 OK");
                                }
                                else
                                    await writer.WriteLineAsync("550 No such folder");
                                break;
                            case "PASV":
                            case "EPSV":
                                pasv?.Stop();
                                pasv = new TcpListener(IPAddress.Loopback, 0);
                                pasv.Start();
                                var p = ((IPEndPoint)pasv.LocalEndpoint).Port;
                                await writer.WriteLineAsync(cmd == "PASV"
                                    ? $"227 Entering Passive Mode (127,0,0,1,{p >> 8},{p & 0xff})"
                                    : $"229 Entering Extended Passive Mode (|||{p}|)");
                                break;
                            case "NLST":
                            case "LIST":
                                {
                                    var dir = Local(Combine(cwd, arg.StartsWith("-") ? string.Empty : arg));
                                    if (dir == null || !Directory.Exists(dir))
                                    {
                                        await writer.WriteLineAsync("550 No such folder");
                                        break;
                                    }
                                    var names = Directory.EnumerateFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal);
                                    await Transfer(writer, pasv, s => { var b = Encoding.UTF8.GetBytes(string.Concat(names.Select(n => n + "\r\n"))); s.Write(b, 0, b.Length); });
                                    pasv = null;
                                }
                                break;
                            case "RETR":
                                {
                                    var file = Local(Combine(cwd, arg));
                                    if (file == null || !File.Exists(file))
                                    {
                                        await writer.WriteLineAsync("550 No such file");
                                        break;
                                    }
                                    await Transfer(writer, pasv, s => { using (var f = File.OpenRead(file)) f.CopyTo(s); });
                                    pasv = null;
                                }
                                break;
                            case "STOR":
                                {
                                    var file = Local(Combine(cwd, arg));
                                    if (file == null || !Directory.Exists(Path.GetDirectoryName(file)))
                                    {
                                        await writer.WriteLineAsync("553 Bad file name");
                                        break;
                                    }
                                    await Transfer(writer, pasv, s => { using (var f = File.Create(file)) s.CopyTo(f); });
                                    pasv = null;
                                }
                                break;
                            case "DELE":
                                {
                                    var file = Local(Combine(cwd, arg));
                                    if (file != null && File.Exists(file))
                                    {
                                        File.Delete(file);
                                        await writer.WriteLineAsync("250 Deleted");
                                    }
                                    else
                                        await writer.WriteLineAsync("550 No such file");
                                }
                                break;
                            case "RNFR":
                                renameFrom = Local(Combine(cwd, arg));
                                await writer.WriteLineAsync(renameFrom != null && File.Exists(renameFrom) ? "350 Ready for RNTO" : "550 No such file");
                                break;
                            case "RNTO":
                                {
                                    var to = Local(Combine(cwd, arg));
                                    if (renameFrom == null || to == null || !File.Exists(renameFrom))
                                    {
                                        await writer.WriteLineAsync("550 Rename failed");
                                        break;
                                    }
                                    if (File.Exists(to))
                                        File.Delete(to);
                                    File.Move(renameFrom, to);
                                    renameFrom = null;
                                    await writer.WriteLineAsync("250 Renamed");
                                }
                                break;
                            case "QUIT":
                                await writer.WriteLineAsync("221 Bye");
                                return;
                            default:
                                await writer.WriteLineAsync("502 Not implemented");
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log?.Invoke("session ended: " + ex.Message);
                }
                finally
                {
                    pasv?.Stop();
                }
            }
        }

        private static async Task Transfer(StreamWriter control, TcpListener pasv, Action<Stream> work)
        {
            if (pasv == null)
            {
                await control.WriteLineAsync("425 Use PASV first");
                return;
            }
            try
            {
                await control.WriteLineAsync("150 Opening data connection");
                using (var data = await pasv.AcceptTcpClientAsync())
                using (var s = data.GetStream())
                {
                    work(s);
                }
                await control.WriteLineAsync("226 Transfer complete");
            }
            catch (Exception)
            {
                await control.WriteLineAsync("451 Transfer failed");
            }
            finally
            {
                pasv.Stop();
            }
        }

        /// <summary>The server path of arg seen from cwd, or null when it leaves the root.</summary>
        private static string Combine(string cwd, string arg)
        {
            var parts = (arg.StartsWith("/") ? arg : cwd.TrimEnd('/') + "/" + arg).Split('/', StringSplitOptions.RemoveEmptyEntries);
            var stack = new System.Collections.Generic.List<string>();
            foreach (var part in parts)
            {
                if (part == ".")
                    continue;
                if (part == "..")
                {
                    if (stack.Count == 0)
                        return null;
                    stack.RemoveAt(stack.Count - 1);
                }
                else
                    stack.Add(part);
            }
            return "/" + string.Join("/", stack);
        }

        private string Local(string serverPath)
        {
            return serverPath == null ? null : Path.Combine(_root, serverPath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
