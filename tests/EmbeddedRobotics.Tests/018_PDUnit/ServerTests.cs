using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using PDUnit;
using PDUnit.Communication.Auth;
using PDUnit.Communication.Data;
using PDUnit.Communication.IO;
using PDUnit.Communication.TORROZO;
using PDUnit.DataModel;
using PDUnit.ViewModels;
using PDUnit.Views;
using Xamarin.Forms;
using Xunit;
using File = System.IO.File;
using static EmbeddedRobotics.Tests.Headless;
using static EmbeddedRobotics.Tests.PDUnitHeadless;

namespace EmbeddedRobotics.Tests.PDUnitApp
{
    /// <summary>
    /// The file server pages against the cloud server stand-in (stubs/CloudServer) on
    /// 127.0.0.1:10010, the port the app uses.
    /// </summary>
    public class ServerTests
    {
        private static readonly object Sync = new object();
        private static string _cloudData;

        /// <summary>
        /// Starts the cloud server stand-in once (the app's port is fixed, and a port just closed is
        /// not always free again at once); each test uses its own user. Returns its data folder.
        /// </summary>
        internal static string Cloud()
        {
            Start();
            AppSettings.Default.FileServer = "127.0.0.1";
            lock (Sync)
            {
                if (_cloudData == null)
                {
                    var data = Directory.CreateTempSubdirectory("pdunit-cloud").FullName;
                    new CloudServer.CloudHost(data, 10010);
                    _cloudData = data;
                }
                return _cloudData;
            }
        }

        internal static string UserRoot(string user) => Directory.GetDirectories(_cloudData, user, SearchOption.AllDirectories).Single();

        private static Button ButtonOf(Element root, string key) => Find<Button>(root, b => b.Text == Translate.Get(key));

        private static async Task<bool> CanLogIn(string user, string password)
        {
            using (var client = new CloudClient(new ClientInterface("127.0.0.1", 10010)) { ClientUser = new UserInfo(user, password) })
            {
                try { await client.RequestAsync(null); return true; }
                catch (AuthException) { return false; }
            }
        }

        [Fact]
        public async Task ServerAddress_RegisterTestChangePasswordAndLogInOut()
        {
            Cloud();
            var page = new ServerAddressPage();
            var nav = new NavigationPage(page);
            Xamarin.Forms.Forms.Render(nav);
            var view = page.FindByName<ServerAddressView>("serverAddressView");

            // register: the modal page creates the user on the server
            Click(ButtonOf(view, "Register"));
            await Until(() => nav.Navigation.ModalStack.Count == 1);
            var add = (AddUserPage)nav.Navigation.ModalStack[0];
            add.FindByName<Entry>("user").Text = "anna";
            add.FindByName<Entry>("password").Text = "secret";
            Click(ButtonOf(add, "Register"));
            await Until(() => add.User == "anna");
            Assert.True(await CanLogIn("anna", "secret"));

            // test the connection with the login typed in
            view.FindByName<Entry>("user").Text = "anna";
            view.FindByName<Entry>("password").Text = "secret";
            Click(ButtonOf(view, "TestConnection"));
            await Until(() => Xamarin.Forms.Forms.Dialogs.Count > 0);
            Assert.Equal(Translate.Get("ConnectionSuccess"), Xamarin.Forms.Forms.Dialogs.Single().Message);
            await Accept();

            // log in: leaving the page stores the login
            await view.Save();
            Assert.Equal("anna", LoginStoreService.Service.GetUserName());

            // change the password: stored and accepted by the server
            Click(ButtonOf(view, "ChangePassword"));
            await Until(() => nav.CurrentPage is ChangePasswordPage);
            var change = (ChangePasswordPage)nav.CurrentPage;
            change.FindByName<Entry>("newPassword").Text = "better";
            Click(ButtonOf(change, "ChangePassword"));
            await Until(() => nav.CurrentPage == page);
            Assert.Equal("better", LoginStoreService.Service.GetPassword());
            Assert.Equal("better", view.FindByName<Entry>("password").Text);
            Assert.True(await CanLogIn("anna", "better"));
            Assert.False(await CanLogIn("anna", "secret"));

            // log out: an empty login is stored
            view.FindByName<Entry>("user").Text = string.Empty;
            view.FindByName<Entry>("password").Text = string.Empty;
            await view.Save();
            Assert.False(LoginStoreService.Service.LoginExists());
        }

        [Fact]
        public async Task FindServer_ListsTheServerThatAnswersAndTakesItsAddress()
        {
            Start();
            using (var probe = new UdpClient(0))
                ServerLocator.Port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            ServerLocator.Address = "127.0.0.1";
            var control = new CommCancellationToken();
            using var server = new ServerLocator { CanResponse = true, Title = "cloud stand-in" };
            var answering = server.FindServer(TimeSpan.FromSeconds(10), control);

            string chosen = null;
            var page = new FindServerPage(a => chosen = a);
            var nav = new NavigationPage(new ContentPage());
            Xamarin.Forms.Forms.Render(nav);
            await nav.PushAsync(page);
            var list = page.FindByName<ListView>("serverList");
            await Until(() => list.ItemsSource.Cast<PDUnit.Communication.ServerInfo>().Any());
            var info = list.ItemsSource.Cast<PDUnit.Communication.ServerInfo>().Single();
            Assert.Equal("cloud stand-in", info.Title);

            list.SelectedItem = info;
            await Until(() => chosen != null);
            Assert.Equal("127.0.0.1", chosen);
            control.Abort = true;
            await answering;
        }

        [Fact]
        public async Task ServerBrowser_UploadsAStoredMeasurementWithCommentListsAndDownloadsIt()
        {
            Cloud();
            using (var client = new CloudClient(new ClientInterface("127.0.0.1", 10010)))
                await client.Register(new UserInfo("bert", "secret"));
            LoginStoreService.Service.SaveLogin("bert", "secret");

            var folder = Directory.CreateDirectory(Path.Combine(FileService.Path, "Station")).FullName;
            var dataset = Path.Combine(folder, new DateTime(2024, 5, 1, 12, 0, 0).Ticks + ".msrt");
            File.WriteAllBytes(dataset, new byte[] { 1, 2, 3 });
            var root = new StorageEntry(null, folder, StorageEntryType.Folder);
            var entry = new StorageEntry(root, dataset, StorageEntryType.File);

            var page = new ServerBrowserPage(root, new System.Collections.Generic.List<StorageEntry> { entry });
            var nav = new NavigationPage(new ContentPage());
            Xamarin.Forms.Forms.Render(nav);
            await nav.PushAsync(page);
            var vm = (ServerBrowserViewModel)page.BindingContext;
            await Until(() => !vm.IsBusy);
            Assert.True(vm.IsEmpty);

            AppSettings.Default.PopupCommentBox = true;
            page.SaveHere_Clicked(null, EventArgs.Empty);
            await Until(() => Xamarin.Forms.Forms.Dialogs.Any(d => d.IsPrompt));
            Xamarin.Forms.Forms.Dialogs.Single(d => d.IsPrompt).Answer("OK", "bushing B");
            await Until(() => nav.CurrentPage != page);
            AppSettings.Default.PopupCommentBox = false;
            var stored = Directory.EnumerateFiles(UserRoot("bert"), "*.zip", SearchOption.AllDirectories).Single();
            using (var zip = ZipFile.OpenRead(stored))
            {
                Assert.Contains(zip.Entries, e => e.Name == Path.GetFileName(dataset));
                using (var description = zip.Entries.Single(e => e.Name.EndsWith("." + ContentDescriptionList.EXTENSION)).Open())
                    Assert.Contains("bushing B", new StreamReader(description).ReadToEnd());
            }

            await vm.LoadEntries(vm.Root);
            var remote = Assert.Single(vm.Items);
            var download = await vm.DownloadAsync(vm.Items);
            Assert.Equal(new byte[] { 1, 2, 3 }, ProviderTests.Entry(File.ReadAllBytes(download), n => n == Path.GetFileName(dataset)));
        }
    }
}
