using System;
using System.IO;
using File = System.IO.File;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PDUnit.Communication;
using PDUnit.Communication.Auth;
using PDUnit.Communication.Data;
using Xunit;

namespace EmbeddedRobotics.Tests.PDUnitCommunication
{
    public class CloudClientTests
    {
        private static readonly TimeSpan Span = TimeSpan.FromSeconds(5);

        [Fact]
        public async Task RegisteredUserLogsInAndAWrongPasswordIsRefused()
        {
            var root = CloudHost.TempDir();
            var source = new UserDirectoryDatabase(Path.Combine(root, "users.xml"), Path.Combine(root, "users"));
            using var host = new CloudHost(source);

            using (var client = host.NewClient())
                await client.Register(new UserInfo("anna", "secret"));
            Assert.NotEqual("secret", source.Controller.Users.Single().Password);

            using (var client = host.NewClient())
            {
                client.ClientUser = new UserInfo("anna", "secret");
                Assert.Empty((await client.RequestAsync(null)).Items);
                Assert.Equal(AuthError.None, client.AuthError);
            }

            using (var client = host.NewClient())
            {
                client.ClientUser = new UserInfo("anna", "wrong");
                var ex = await Assert.ThrowsAsync<AuthException>(() => client.RequestAsync(null));
                Assert.Equal(AuthError.WrongPassword, ex.Error);
            }
        }

        [Fact]
        public async Task FilesTasksAndServerInfoMoveBetweenClientAndServer()
        {
            var root = CloudHost.TempDir();
            var source = new UserDirectoryDatabase(Path.Combine(root, "users.xml"), Path.Combine(root, "users"));
            using var host = new CloudHost(source);
            using var client = host.NewClient();
            await client.Register(new UserInfo("anna", "secret"));
            client.ClientUser = new UserInfo("anna", "secret");

            // larger than one TCP read, so the frame arrives in pieces
            var data = Enumerable.Range(0, 300_000).Select(i => (byte)(i * 7)).ToArray();
            var file = Path.Combine(root, "measure.zip");
            File.WriteAllBytes(file, data);
            await client.PushAsync(file, FileList.Auto(file), Span);
            Assert.True(host.Pushed.TryTake(out var push, 3000));
            Assert.Equal("anna", push.User.UserID);
            Assert.Equal(FileListType.Task, push.File.Type);
            Assert.Equal(data, push.Data);

            File.WriteAllBytes(source.GetAbsolutePath(push.User, push.File.Items[0].Path), push.Data);
            File.WriteAllText(Path.Combine(source.UserRoot(push.User), CloudClient.PENDINGTASKFILE), "<tasks/>");
            var list = await client.RequestAsync(null);
            Assert.Equal(new[] { "measure.zip", CloudClient.PENDINGTASKFILE }, list.Items.Select(i => i.Path).OrderBy(p => p.Length));
            Assert.Equal(data, await client.RequestFileAsync(FileList.FromPath("measure.zip", FileType.File)));
            Assert.Equal("<tasks/>", await client.GetPendingTaskXmlAsync(Span));
            Assert.Equal("rtmp://127.0.0.1/live", (await client.GetServerInfo(Span)).Rtmp);
        }

        [Fact]
        public async Task DirectoryRequestsStayInsideTheRootAndListRelativeNames()
        {
            var parent = CloudHost.TempDir();
            var root = Directory.CreateDirectory(Path.Combine(parent, "data")).FullName;
            var sibling = Directory.CreateDirectory(Path.Combine(parent, "DATA")).FullName;
            File.WriteAllText(Path.Combine(sibling, "secret.txt"), "s");
            var source = new DirectoryDatabase(root);
            var user = new UserInfo();

            await Assert.ThrowsAsync<ErrorResponseException>(() => source.GetFile(FileList.FromPath("../DATA/secret.txt", FileType.File), user));
            await Assert.ThrowsAsync<ErrorResponseException>(() => source.RemoveFile(FileList.FromPath(".", FileType.Directory), user));
            Assert.True(Directory.Exists(root));
            // The working folder as root: names keep their dots.
            Assert.Contains("EmbeddedRobotics.Tests.dll", (await new DirectoryDatabase(".").GetFileStructure(new FileList(), user)).Items.Select(i => i.Path));
        }

        [Fact]
        public async Task HeartbeatKeepsTheSessionAliveAndTheClientReconnectsToAServerThatCameBack()
        {
            var root = CloudHost.TempDir();
            File.WriteAllText(Path.Combine(root, "a.txt"), "a");
            var source = new DirectoryDatabase(root);
            CloudClient client;
            int port;
            using (var host = new CloudHost(source))
            {
                port = host.Port;
                client = host.NewClient();
                Assert.Single((await client.RequestAsync(null)).Items);
                Assert.True(host.Sessions.TryPeek(out var session));
                await Task.Delay(150);
                client.Write(Frame.GetCommand(StackCommand.Heartbeat));
                Assert.True(SpinWait.SpinUntil(() => session.FrameWatch.ElapsedMilliseconds < 100, 3000));
            }
            Assert.True(SpinWait.SpinUntil(() => !client.CommunicationInterface.Connected, 3000));

            using (new CloudHost(source, port))
            using (client)
                Assert.Equal("a.txt", (await client.RequestAsync(null)).Items.Single().Path);
        }
    }
}
