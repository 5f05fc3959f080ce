using System;
using System.Security.Cryptography;
using JalvaRel.Data.Security;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.BLE.Gui;
using Xamarin.Forms;
using Xunit;
using static EmbeddedRobotics.Tests.BleGui.BleAppHarness;

namespace EmbeddedRobotics.Tests.BleGui
{
    /// <summary>
    /// The main page's sensor list fed by the scanner. BleService is one per process, so the
    /// app's tests run one after another.
    /// </summary>
    [Collection("BleGui")]
    public class MainPageTests
    {
        [Fact]
        public void ScanListsSensorsWithTheirValues()
        {
            using var h = new BleAppHarness();
            h.Scanner.Report(Ad("00:1A:7D:DA:71:13", -60, (1, 235)));
            h.Scanner.Report(Ad("00:1A:7D:DA:71:14", -70, (1, 100)));
            h.Scanner.Report(Ad("00:1A:7D:DA:71:13", -61, (1, 240)));

            var listed = h.Listed.ToList();
            Assert.Equal(new[] { "00-1A-7D-DA-71-13", "00-1A-7D-DA-71-14" }, listed.Select(d => d.Address.Address));
            Assert.Equal("Temperature: 24 C", listed[0].DisplayText);
            Assert.Equal("Test sensor", listed[0].DisplayDesc);
        }

        [Fact]
        public void SearchAndTypeFilterNarrowTheList()
        {
            using var h = new BleAppHarness();
            // A sensor with no template is listed but belongs to no type.
            var unknown = Ad("00:1A:7D:DA:71:16", -60, (1, 1));
            unknown.DeviceName = "UNK";
            h.Scanner.Report(unknown);
            h.Scanner.Report(Ad("00:1A:7D:DA:71:13", -60, (1, 1)));
            h.Scanner.Report(Ad("00:1A:7D:DA:71:14", -60, (1, 1)));
            var other = Ad("00:1A:7D:DA:71:15", -60, (1, 1));
            other.DeviceName = "TS2";
            h.Scanner.Report(other);

            All<SearchBar>(h.Main).Single().Text = "71-14";
            Assert.Equal("00-1A-7D-DA-71-14", h.Listed.Single().Address.Address);

            All<SearchBar>(h.Main).Single().Text = "";
            var typeSwitch = All<Switch>(h.Main).Last();
            typeSwitch.IsToggled = true;
            var picker = All<Picker>(h.Main).Single();
            picker.SelectedIndex = picker.ItemsSource.Cast<object>().ToList().FindIndex(t => t.ToString() == "Other sensor");
            Assert.Equal("00-1A-7D-DA-71-15", h.Listed.Single().Address.Address);
        }

        [Fact]
        public void SortByRssiPutsTheStrongestFirst()
        {
            using var h = new BleAppHarness();
            var rssiSwitch = All<Switch>(h.Main).First();
            try
            {
                rssiSwitch.IsToggled = true;
                h.Scanner.Report(Ad("00:1A:7D:DA:71:13", -95, (1, 1)));
                h.Scanner.Report(Ad("00:1A:7D:DA:71:14", -30, (1, 1)));
                Assert.Equal("00-1A-7D-DA-71-14", h.Listed.First().Address.Address);
            }
            finally
            {
                rssiSwitch.IsToggled = false;
            }
        }

        [Fact]
        public async Task PullToResetEmptiesTheListUntilSensorsAreSeenAgain()
        {
            using var h = new BleAppHarness();
            h.Scanner.Report(Ad("00:1A:7D:DA:71:13", -60, (1, 1)));
            var refresh = h.Main.FindByName<RefreshView>("refreshView");

            refresh.IsRefreshing = true;
            await Answer("Yes");
            await Until(() => !refresh.IsRefreshing);

            Assert.Empty(h.Listed);
            h.Scanner.Report(Ad("00:1A:7D:DA:71:13", -60, (1, 1)));
            Assert.Single(h.Listed);
        }

        [Fact]
        public async Task ClearBindingsForgetsGivenNamesAndTheArchive()
        {
            using var h = new BleAppHarness();
            h.Scanner.Report(Ad("00:1A:7D:DA:71:13", -60, (1, 1)));
            var signalPage = (SignalPage)JalvaRel.BLE.Gui.SignalPages.SignalPageManager.GetPage(h.Listed.Single());
            var nameBox = signalPage.FindByName<Entry>("nameBox");
            nameBox.Text = "Pump 1";
            nameBox.SendCompleted();
            await Until(() => h.Database.Saved.Items.Count == 1);

            Tap(h.Main, "Clear all sensors");
            await Answer("Yes");
            await Until(() => !h.Listed.Any() && h.Database.Archive.Count == 0);

            Assert.Empty(h.Database.Saved.Items);
            h.Scanner.Report(Ad("00:1A:7D:DA:71:13", -60, (1, 1)));
            Assert.Null(h.Listed.Single().Name);
        }

        [Fact]
        public async Task ClearTrendDropsOnlyTheArchive()
        {
            using var h = new BleAppHarness();
            h.Scanner.Report(Ad("00:1A:7D:DA:71:13", -60, (1, 1)));
            Assert.Single(h.Database.Archive);

            Tap(h.Main, "Drop archive");
            await Answer("Yes");
            await Until(() => h.Database.Archive.Count == 0);

            Assert.Single(h.Listed);
        }

        [Fact]
        public async Task EncryptedSensorWaitsForItsKeyThenShowsItsValues()
        {
            using var h = new BleAppHarness();
            var key = AesEncryptionTools.GenerateKey(128);
            var plain = new byte[16];
            BitConverter.GetBytes(7u).CopyTo(plain, 0);
            plain[4] = 1; plain[5] = 1; plain[6] = 42;
            var ad = Ad("00:1A:7D:DA:71:30", -60);
            ad.DeviceName = "ENC";
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                ad.Payload = ad.Payload.Take(5).Concat(aes.EncryptEcb(plain, PaddingMode.None)).ToArray();
            }

            h.Scanner.Report(ad);
            Assert.Empty(h.Listed);
            Assert.True(All<Button>(h.Main).Single(b => b.Text == "Devices are waiting for PIN to be entered").IsVisible);

            var keys = new DeviceEncryptionInfo();
            keys.Devices.Add(new DeciceTypeInfo { DeviceId = "00-1A-7D-DA-71-30", DeviceType = "ENC", Key = key });
            FileSystemTools.SaveUserKeys(keys.ToEncryptedDataArray("pw"));
            await Xamarin.Essentials.SecureStorage.SetAsync("user-keystore.drksi", "pw");
            Assert.Equal(0, await ((BleKeyStorage)BleService.Instance.KeyStorage).CheckAndRemovePendingAsync());

            h.Scanner.Report(ad);
            Assert.Equal("Level: 42", h.Listed.Single().DisplayText);
        }

        [Fact]
        public async Task VibaseSettingsOpensTheVibrationClientLogin()
        {
            using var h = new BleAppHarness();
            Tap(h.Main, "DataBase");
            await Until(() => h.Top != h.Main);
            Assert.Equal("JalvaRel.Vibration.Client", h.Top.GetType().Namespace.Split('.').Take(3).Aggregate((a, b) => a + "." + b));
        }
    }
}
