using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.Vibration.Client;
using JalvaRel.Vibration.Client.ViewModels;
using JalvaRel.Vibration.Client.Views;
using JalvaRel.Vibration.Data.Api;
using SkiaSharp;
using VibrationApi;
using Xamarin.Forms;
using Xunit;
using static EmbeddedRobotics.Tests.Headless;

namespace EmbeddedRobotics.Tests.VibrationClient
{
    /// <summary>
    /// The vibration client's jobs against the web API stand-in. ApiController.Current is one per
    /// process, so these run one after another.
    /// </summary>
    [Collection("VibrationClient")]
    public class VibrationClientTests : IDisposable
    {
        readonly VibrationApiServer server;

        static VibrationClientTests()
        {
            // The client keeps its files in MyDocuments (Android: the app's own folder), under HOME.
            var home = Directory.CreateTempSubdirectory("vibclient").FullName;
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            Init();
            // as the Android head registers its own
            DependencyService.Register<ILocalize, Localize>();
        }

        class Localize : ILocalize
        {
            public System.Globalization.CultureInfo GetCurrentCultureInfo() => System.Globalization.CultureInfo.InvariantCulture;
            public void SetLocale(System.Globalization.CultureInfo ci) { }
            public string ThaiBuddhistCalendar(DateTime time) => null;
        }

        public VibrationClientTests()
        {
            Init();
            server = new VibrationApiServer(Data());
            Application.Current = new App();
            Xamarin.Forms.Forms.Render(Application.Current);
            Application.Current.MainPage.Layout(new Rectangle(0, 0, 800, 480));
            ApiController.Current.SaveUser(new UserInfo());
            ApiController.Current.Settings.SchematicCallerNodeId = null;
        }

        public void Dispose() => server.Dispose();

        static VibrationApiData Data()
        {
            VDatasourceJson Source(long id, params string[] keys) => new VDatasourceJson
            {
                Id = id, Name = "api-data-source",
                Tags = keys.Select((k, i) => new VTagJson { Id = id * 10 + i, Key = k, Settings = { new VSettingJson { Key = "name", Value = k + " name" } } }).ToList()
            };
            var pump = new VNodeJson { Id = 2, Name = "Pump", Datasources = { Source(20, "V_V_RMS", "V_A_RMS") } };
            var fan = new VNodeJson { Id = 3, Name = "Fan", Datasources = { Source(30, "T_X") } };
            using var bitmap = new SKBitmap(100, 50);
            var png = Convert.ToBase64String(SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray());
            VShematicJson Schematic(long folder, params VSensorJson[] sensors) => new VShematicJson { FolderId = folder, Width = 100, Height = 50, Bitmap = png, Sensors = sensors.ToList() };
            return new VibrationApiData
            {
                Users = { new VibrationApiUser { User = "ivan", Password = "pw", Role = "user" } },
                Nodes = { new VNodeJson { Id = 1, Name = "Plant", Children = { pump, fan } } },
                Schematics =
                {
                    Schematic(2, new VSensorJson { Id = 7, X = 50, Y = 25, R = 5, Parameters = { new VSensorParameterJson { Key = "V_V_RMS" }, new VSensorParameterJson { Key = "V_A_RMS" } } }),
                    Schematic(3)
                }
            };
        }

        static NavigationPage Nav => (NavigationPage)Application.Current.MainPage;

        void SignIn() => ApiController.Current.SaveUser(new UserInfo("ivan", "pw") { Server = server.Address, Role = "user" });

        static void Tap(Page page, string text) =>
            Click(Find<Button>(page, b => text == null || b.Text == text));

        [Fact]
        public async Task LogIn_SavesTheUserWithTheServersRole_AndAWrongPasswordIsRefused()
        {
            Tap(Nav.CurrentPage, "Login");
            await Until(() => Nav.CurrentPage is LoginPage);
            var login = Nav.CurrentPage;
            var entries = Descendants(login).OfType<Entry>().ToList();
            entries[0].Text = server.Address;
            entries[1].Text = "ivan";
            entries[2].Text = "wrong";
            Tap(login, null);
            await Accept("Wrong user or password");
            Assert.Same(login, Nav.CurrentPage);
            Assert.True(ApiController.Current.UserOrDefault().IsEmpty);

            entries[2].Text = "pw";
            Tap(login, null);
            await Until(() => Nav.CurrentPage is MainPage);
            Assert.Equal("user", ApiController.Current.User.Role);
            Assert.Equal("ivan", ApiController.Current.Settings.User.UserID);
        }

        [Fact]
        public async Task Sync_StoresTheTreeAndEachFoldersSchematic_AndDropsPendingUploads()
        {
            SignIn();
            var files = ApiController.Current.FileService;
            await files.ClearSchematicAsync();
            var pending = new VUploadRequestJson();
            pending.AddDataset(DateTime.Now, 20, 2);
            await files.SaveRequestAsync(pending, 2);
            Tap(Nav.CurrentPage, "Sync");
            // A schematic not stored yet fails to load.
            await Until(() => ApiController.Current.LoadLocalSchematic(3).ContinueWith(t => t.IsCompletedSuccessfully).Result);
            Assert.Equal(new long[] { 1, 2, 3 }, files.LoadNodes().AllNodes().Select(n => n.Id).OrderBy(i => i));
            Assert.Equal(7, (await ApiController.Current.LoadLocalSchematic(2)).Sensors.Single().Id);
            Assert.Empty(await files.GetRequestFilesAsync());
        }

        /// <summary>
        /// The way a device page picks what to measure: the tree, then the folder's schematic, its
        /// sensor, and one of its parameters.
        /// </summary>
        async Task<ViMeasurementInterface> ChooseParameter(int index)
        {
            SignIn();
            await Done(ApiController.Current.SyncAll());
            var measuring = Nav.CurrentPage;
            var vmi = new ViMeasurementInterface(measuring, new[] { "V_V_RMS", "V_A_RMS" });
            await Done(vmi.Save());
            var tree = (DataStructurePage)Nav.CurrentPage;
            ((IPageController)tree).SendAppearing();
            await Until(() => tree.ViewModel.IsInitialized);
            var list = Descendants(tree).OfType<ListView>().Single();
            Assert.Equal("Plant", tree.ViewModel.CurrentLevel.Single().Name);
            list.SelectedItem = tree.ViewModel.CurrentLevel[0];
            // Fan has no tag this device can measure.
            Assert.Equal("Pump", tree.ViewModel.CurrentLevel.Single().Name);

            list.SelectedItem = tree.ViewModel.CurrentLevel[0];
            await Until(() => Nav.CurrentPage is SchematicPage);
            var schematic = (SchematicPage)Nav.CurrentPage;
            Assert.Equal("Plant/Pump", schematic.ViewModel.Title);
            ((IPageController)schematic).SendAppearing();
            schematic.Layout(new Rectangle(0, 0, 800, 480));
            await Until(() => Descendants(schematic).OfType<TaggedGrid>().Any());
            var sensor = Descendants(schematic).OfType<TaggedGrid>().Single();
            sensor.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(sensor);

            await Until(() => Nav.CurrentPage is TagPage);
            var tags = (TagPage)Nav.CurrentPage;
            Assert.Equal(new[] { "V_V_RMS", "V_A_RMS" }, tags.ViewModel.Items.Select(i => i.Key));
            Descendants(tags).OfType<ListView>().Single().SelectedItem = tags.ViewModel.Items[index];
            await Until(() => Nav.CurrentPage == measuring);
            return vmi;
        }

        [Fact]
        public async Task BrowseTree_OpensASchematic_AndATagQueuesTheOtherParameters()
        {
            var vmi = await ChooseParameter(1);
            Assert.Equal("V_A_RMS", vmi.CurrentSelection.SelectedParameter);
            Assert.Equal(new[] { "V_V_RMS" }, vmi.CurrentSelection.Next);
            Assert.Equal(7, vmi.CurrentSelection.Sensor.Id);

            // The tree opens again at the level the schematic was opened from; Back goes up.
            await Done(vmi.Save());
            var again = (DataStructurePage)Nav.CurrentPage;
            ((IPageController)again).SendAppearing();
            await Until(() => again.ViewModel.IsInitialized);
            Assert.Equal("Pump", again.ViewModel.CurrentLevel.Single().Name);
            Assert.True(again.SendBackButtonPressed());
            Assert.Equal("Plant", again.ViewModel.CurrentLevel.Single().Name);
        }

        [Fact]
        public async Task Scan_OpensTheScannedFoldersSchematic()
        {
            SignIn();
            await Done(ApiController.Current.SyncAll());
            // the head's scanner, as the BLE app registers it
            DependencyService.Register<IQRScanner, JalvaRel.BLE.Gui.Droid.QRScannerTools>();
            Environment.SetEnvironmentVariable("ANDROID_STUB_SCAN_TEXT", JsonQR.Create(2));
            try
            {
                await Done(new ViMeasurementInterface(Nav.CurrentPage, new[] { "V_V_RMS" }).Scan());
            }
            finally
            {
                Environment.SetEnvironmentVariable("ANDROID_STUB_SCAN_TEXT", null);
            }
            Assert.Equal("Plant/Pump", ((SchematicPage)Nav.CurrentPage).ViewModel.Title);
        }

        [Fact]
        public async Task SavedDataset_IsUploadedAndTheFolderCalculated()
        {
            var vmi = await ChooseParameter(1);
            var dataset = new VPendingDataset { IsCompleted = true };
            dataset.Add("V_A_RMS", VValueJson.CreateFloat(0, 4.5f));
            await Done(vmi.SaveDataset(dataset, vmi.CurrentSelection.Node, vmi.CurrentSelection.Sensor));
            // The next queued parameter is the one to measure now.
            Assert.Equal("V_V_RMS", vmi.CurrentSelection.SelectedParameter);
            // The alarm is judged against the threshold of the key that holds the highest value.
            var sensor = new VSensorJson { Parameters = { new VSensorParameterJson { Key = "A", Th = 10 }, new VSensorParameterJson { Key = "B", Th = 100 } } };
            var two = new VPendingDataset();
            two.Add("A", VValueJson.CreateFloat(0, 50f));
            two.Add("B", VValueJson.CreateFloat(0, 5f));
            Assert.Equal(50, two.MaxVisibleValue(sensor, out var threshold));
            Assert.Equal(10, threshold);

            var upload = vmi.UploadAllDatasets();
            // The client may ask again while an earlier save's question is still open: yes to each.
            await Until(() =>
            {
                Xamarin.Forms.Forms.Dialog[] open;
                lock (Xamarin.Forms.Forms.Dialogs)
                    open = Xamarin.Forms.Forms.Dialogs.ToArray();
                foreach (var dialog in open)
                    dialog.Answer(dialog.Buttons.First());
                return upload.IsCompleted;
            });
            await upload;
            var uploaded = server.Data.Uploaded.Single();
            Assert.Equal((2, 20, 201L), (uploaded.Folder, uploaded.Source, uploaded.Values.Single().TagId));
            Assert.Equal(1, server.Data.Calculated[2]);
            Assert.Empty(await ApiController.Current.FileService.GetRequestFilesAsync());
        }
    }
}
