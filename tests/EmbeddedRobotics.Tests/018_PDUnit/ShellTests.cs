using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using PDUnit;
using PDUnit.DataModel;
using PDUnit.Droid;
using PDUnit.Views;
using Xamarin.Forms;
using Xunit;
using static EmbeddedRobotics.Tests.Headless;
using static EmbeddedRobotics.Tests.PDUnitHeadless;
using Application = Xamarin.Forms.Application;

namespace EmbeddedRobotics.Tests.PDUnitApp
{
    /// <summary>
    /// PDUnit starts from its Android head (SplashScreen, then MainActivity) and shows
    /// its shell: the main page, the menu with About and the hidden settings, the settings pages.
    /// </summary>
    [Collection("PDUnitDevice")]
    public class ShellTests
    {
        [Fact]
        public void Start_SplashScreenStartsMainActivityWhichShowsTheMainPage()
        {
            Start();

            var app = Assert.IsType<App>(Application.Current);
            var mainPage = Assert.IsType<MainPage>(app.MainPage);
            Assert.Same(mainPage.DevicePage, ((NavigationPage)mainPage.Detail).RootPage);
            Assert.IsType<AboutPage>(mainPage.Menu.View);
            Assert.IsType<TaskBroadcastReceiver>(App.Broadcast);
            Assert.IsType<Localize>(DependencyService.Get<ILocalize>());
            Assert.Same(Main, FileSystemHelper.Main);
            Assert.Same(Main, CloseApplication.Main);
            // The menu's texts come from the shipped strings, not the keys.
            Assert.NotNull(Find<Label>(mainPage.Menu.View, l => l.Text == "Partial discharge measurement"));
            Assert.NotNull(Find<Button>(mainPage.Menu.View, b => b.Text == "Privacy policy"));
        }

        [Fact]
        public async Task About_ShownAgainWithTheDeviceList_FiveTapsOnTheVersionOpenTheHiddenSettings()
        {
            Start();
            var mainPage = MainPage.GetMainPage();
            // the file browser's menu gives way to the about view when the device list is back in front
            ((IPageController)new FileBrowserTabbedPage().Browser).SendAppearing();
            Assert.IsType<FileBrowserPageMenu>(mainPage.Menu.View);
            ((IPageController)mainPage.DevicePage).SendAppearing();
            mainPage.IsPresented = true;
            var version = Find<Label>(mainPage.Menu.View, l => l.Text == PDUnit.Properties.CustomVersionInfo.Current.Version.Version);
            var tap = version.GestureRecognizers.OfType<TapGestureRecognizer>().Single();
            var modals = mainPage.DevicePage.Navigation.ModalStack;
            var before = modals.Count;

            for (int i = 0; i < 4; i++)
                tap.SendTapped(version);
            Assert.Equal(before, modals.Count);

            tap.SendTapped(version);
            await Until(() => modals.LastOrDefault() is HiddenSettingsPage);
            await mainPage.DevicePage.Navigation.PopModalAsync();
        }

        [Fact]
        public async Task ModalPage_ShowsItsAlertAndBackClosesIt()
        {
            Start();
            var mainPage = MainPage.GetMainPage();
            Click(Find<Button>(mainPage.Menu.View, b => b.Text == "Register"));
            var add = Assert.IsType<AddUserPage>(mainPage.Navigation.ModalStack.LastOrDefault());

            Click(Find<Button>(add, b => b.Text == "Register"));
            await Accept("Wrong user name or password");

            Main.OnBackPressed();
            Assert.Empty(mainPage.Navigation.ModalStack);
            Assert.False(Main.IsFinishing);
        }

        [Fact]
        public void SettingsPages_BuildAndBindTheAppSettings()
        {
            Start();
            var tabbed = new CommonSettingsPageTabbed();
            Assert.Equal(new[] { "Settings", "Thresholds" }, tabbed.Children.Select(c => c.Title));
            var threshold = Find<Entry>(tabbed.Children[1], e => e.AutomationId == "ThresholdAEMajor");
            Assert.Equal(AppSettings.Default.Ac.ThresholdAE.Major.ToString(), threshold.Text);

            var uhf = new SettingsPage(new UhfSettingsPage(), AppSettings.Default);
            var band = Find<Picker>(uhf, p => p.ItemsSource == AppSettings.Default.Uhf.Band.AllValues.Items);
            Assert.Equal(AppSettings.Default.Uhf.Band.SelectedValue, band.SelectedItem);

            var tev = new SettingsPage(new TevSettingsPage(), AppSettings.Default);
            Assert.NotNull(Find<ShiftSlider>(tev));
            var hf = new SettingsPage(new HFWFSettingsView(), AppSettings.Default.Waveform);
            Assert.Equal(AppSettings.Default.Waveform.Accumulate.ToString(), Find<Entry>(hf, e => e.Keyboard == Keyboard.Numeric && !(e.Parent is DoubleView)).Text);
        }

        [Fact]
        public async Task Settings_ChangedValueIsSavedAndReadBackAfterRestart()
        {
            Start();
            var page = new HiddenSettingsPage();
            await MainPage.GetMainPage().DevicePage.Navigation.PushModalAsync(page);
            var entry = Find<Entry>(page, e => e.AutomationId == "FFactor");
            entry.Text = "2.5";
            AppSettings.Default.Uhf.Band.Value = UHFFilter.F440_700;

            Click(Find<Button>(page));
            await Until(() => !MainPage.GetMainPage().DevicePage.Navigation.ModalStack.Contains(page));

            // What the next start reads (AppSettings' static constructor).
            var loaded = AppSettings.FromLocation(FileService.Personal);
            Assert.Equal(2.5, loaded.FFactor);
            Assert.Equal(UHFFilter.F440_700, loaded.Uhf.Band.Value);
            Assert.Equal("440 - 700 MHz", loaded.Uhf.Band.SelectedValue.Name);
        }

        [Fact]
        public async Task CommonSettings_BandWithStartAboveEndIsRefusedAndNotSaved()
        {
            Start();
            var tabbed = new CommonSettingsPageTabbed();
            Xamarin.Forms.Forms.Render(tabbed);
            var ac = AppSettings.Default.Ac;
            var (start, end) = (ac.FStart.Value, ac.FEnd.Value);
            ac.FStart.Value = ACFreqBandHigh.F100;
            ac.FEnd.Value = ACFreqBandLow.F50;
            try
            {
                // both tabs save the same settings
                foreach (var page in tabbed.Children)
                {
                    Click(Find<Button>(page, b => b.Text == "Save"));
                    Assert.Equal(Translate.Get("WrongBand"), (await Accept()).Message);
                }
                Assert.Null(AppSettings.FromLocation(FileService.Personal));
            }
            finally
            {
                ac.FStart.Value = start;
                ac.FEnd.Value = end;
            }
        }
    }
}
