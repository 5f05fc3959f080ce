using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.Data;
using JalvaRel.Data.TDM;
using JalvaRel.IO;
using JalvaRel.IO.F73;
using JalvaRel.PdExpert;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using PDUnit;
using PDUnit.DataModel;
using PDUnit.ViewModels;
using PDUnit.Views;
using Xamarin.Forms;
using Xunit;
using ZXing.Net.Mobile.Forms;
using static EmbeddedRobotics.Tests.Headless;
using static EmbeddedRobotics.Tests.PDUnitHeadless;

namespace EmbeddedRobotics.Tests.PDUnitApp
{
    /// <summary>
    /// The file browser and the stored measurements, through the app's pages.
    /// </summary>
    [Collection("PDUnitDevice")]
    public class FileBrowserTests
    {
        private sealed class Reset : IDisposable
        {
            private readonly Action _undo;
            public Reset(Action undo) => _undo = undo;
            public void Dispose() => _undo();
        }

        [Fact]
        public async Task Browser_ListsAddsRenamesCutsPastesSharesAndDeletes()
        {
            Start();
            var data = FileService.Path;
            Directory.CreateDirectory(Path.Combine(data, "Substation"));
            var dataset = Path.Combine(data, new DateTime(2024, 5, 1, 12, 0, 0).Ticks + ".msrt");
            File.WriteAllBytes(dataset, new byte[] { 1 });
            File.WriteAllText(Path.ChangeExtension(dataset, "msds"), "<AppSettings />");
            File.WriteAllText(Path.Combine(data, "notes.txt"), "not a measurement");

            var tabs = new FileBrowserTabbedPage();
            var nav = new NavigationPage(tabs);
            Application.Current.MainPage = nav;
            Xamarin.Forms.Forms.Render(nav);
            var browser = tabs.Browser;
            var items = browser.ViewModel.Items;
            var menu = new FileBrowserPageMenu { BindingContext = browser };
            await Until(() => items.Count == 2);
            Assert.Equal(new[] { "Substation", Path.GetFileNameWithoutExtension(dataset) }, items.Select(i => i.Name));
            browser.FindByName<ListView>("browserList").SelectedItem = items.Single(i => !i.IsFolder);
            await Until(() => nav.CurrentPage is TabbedPrpdPage);
            await nav.PopAsync();

            // add a folder
            Menu(menu, "AddFolder");
            await Until(() => nav.Navigation.ModalStack.Count == 1);
            var add = (NewItemPage)nav.Navigation.ModalStack[0];
            add.Item.Name = "Line";
            Click(add.FindByName<Button>("saveData"));
            await Until(() => nav.Navigation.ModalStack.Count == 0);
            Assert.Equal(3, items.Count);
            Assert.True(Directory.Exists(Path.Combine(data, "Line")));

            // rename it
            browser.FindByName<ListView>("browserList").SelectedItem = items.Single(i => i.Name == "Line");
            await Until(() => browser.ViewModel.CurrentFolder.Name == "Line");
            Menu(menu, "EditFolder");
            await Until(() => nav.Navigation.ModalStack.LastOrDefault() is NewItemPage p && p != add);
            var edit = (NewItemPage)nav.Navigation.ModalStack.Last();
            edit.Item.Name = "Line 2";
            Click(edit.FindByName<Button>("saveData"));
            await Until(() => nav.Navigation.ModalStack.Count == 0);
            Assert.True(Directory.Exists(Path.Combine(data, "Line 2")));
            Assert.False(Directory.Exists(Path.Combine(data, "Line")));

            // cut the measurement at the root, paste it into the folder (with its settings)
            Assert.True(browser.SendBackButtonPressed());
            await Until(() => browser.ViewModel.IsRoot && items.Count == 3);
            Menu(menu, "Cut");
            items.Single(i => !i.IsFolder).IcChecked = true;
            Click(browser.FindByName<Button>("selectionButton"));
            browser.FindByName<ListView>("browserList").SelectedItem = items.Single(i => i.Name == "Line 2");
            await Until(() => browser.ViewModel.CurrentFolder.Name == "Line 2");
            Menu(menu, "Paste");
            await Until(() => items.Count == 1);
            var moved = Path.Combine(data, "Line 2", Path.GetFileName(dataset));
            Assert.True(File.Exists(moved) && File.Exists(Path.ChangeExtension(moved, "msds")));
            Assert.False(File.Exists(dataset));

            // share it: a zip of the measurement and its companion
            Menu(menu, "Share");
            items.Single().IcChecked = true;
            Click(browser.FindByName<Button>("selectionButton"));
            var zip = Path.Combine(FileService.TempPath, Path.GetFileNameWithoutExtension(dataset) + ".zip");
            string[] Zipped()
            {
                try
                {
                    using var archive = ZipFile.OpenRead(zip);
                    return archive.Entries.Select(e => Path.GetExtension(e.Name)).OrderBy(e => e).ToArray();
                }
                catch (IOException)
                {
                    return null;
                }
            }
            await Until(() => Zipped() != null);
            Assert.Equal(new[] { ".msds", ".msrt" }, Zipped());

            // delete it after the confirmation
            Menu(menu, "Delete");
            items.Single().IcChecked = true;
            Click(browser.FindByName<Button>("selectionButton"));
            await Accept(Translate.Get("AreYouSure"));
            await Until(() => items.Count == 0);
            Assert.Empty(Directory.GetFiles(Path.Combine(data, "Line 2")));
        }

        [Fact]
        public async Task StoredPrpd_OpensWithExpertResultAndDetails_ScanCancelledChangesNothing_ScanSavesTestPoint()
        {
            Start();
            var file = await Record(FileService.Path, new DateTime(2024, 5, 2, 8, 30, 0));
            var entry = new StorageEntry(null, file, StorageEntryType.File);
            await entry.CheckAttributesAsync();
            entry.Attributes["EQN"] = "T1";
            await entry.SaveAttributesAsync();
            PdExpertManager.Provider = new PdExpertResultProvider(new PdExpertSettings
            {
                Defects =
                {
                    new PdDefect
                    {
                        Id = 1, Name = "cavity", Severity = PdDefectSeverity.Dangerous, Use50HzCheck = false, Use100HzCheck = false,
                        DefectPower = new DefectPower { V0 = new VariableVariant { Value = 70 } },
                        DefectReliability = new DefectPower { V0 = new VariableVariant { Value = 90 } },
                        RuleGroups = { new RuleGroup { Rules = { new Rule { Left = new VariableVariant { Parameter = ParameterType.Count, Zone = 0 }, Threshold = new VariableVariant { Value = 1 } } } } }
                    }
                }
            });

            using var reset = new Reset(() => PdExpertManager.Provider = null);
            var page = new TabbedPrpdPage(new StorageEntry(null, file, StorageEntryType.File));
            var nav = new NavigationPage(page);
            Xamarin.Forms.Forms.Render(nav);
            await Until(() => page.ViewModel.ExpertResult != null);
            Assert.Equal("cavity", page.ViewModel.ExpertResult);
            Assert.Equal(2, page.ViewModel.PdExpertInfo.State);

            var details = page.Children.OfType<PrpdDetailsPage>().Single();
            await Until(() => details.BindingContext != null);
            ((IPageController)details).SendAppearing();
            await Until(() => page.ViewModel.EQName == "T1");

            Click(Find<Button>(details, b => b.Text == Translate.Get("Scan")));
            await Until(() => nav.CurrentPage is ZXingScannerPage);
            await nav.PopAsync();
            Assert.Same(page, nav.CurrentPage);
            await entry.CheckAttributesAsync();
            Assert.Null(entry.Attributes["TPC"]);
            Assert.Equal("T1", entry.Attributes["EQN"]);

            // a code read closes the scanner and is saved as the test point
            Environment.SetEnvironmentVariable("ANDROID_STUB_SCAN_TEXT", "TP-7");
            using var unset = new Reset(() => Environment.SetEnvironmentVariable("ANDROID_STUB_SCAN_TEXT", null));
            Click(Find<Button>(details, b => b.Text == Translate.Get("Scan")));
            await Until(() => nav.CurrentPage is ZXingScannerPage);
            ((IPageController)nav.CurrentPage).SendAppearing();
            await Until(() => page.ViewModel.TPCode == "TP-7" && nav.CurrentPage == page);
            await entry.CheckAttributesAsync();
            Assert.Equal("TP-7", entry.Attributes["TPC"]);
        }

        [Fact]
        public async Task SavedWaveform_OpensAsPlot()
        {
            Start();
            var file = await Record(FileService.Path, new DateTime(2024, 5, 3, 9, 0, 0));
            var samples = Enumerable.Range(0, 1000).Select(i => (float)(i % 100 - 20)).ToArray();
            File.WriteAllBytes(Path.ChangeExtension(file, "mswf"), WaveformFile.ToByteArray(WaveformUniys.mV, 1000000, samples));
            var recorded = new StoredWaveformCollection();
            recorded.Items.Add(new StoredWaveform { SampleRate = 2000000, Time = DateTime.Now, Samples = samples });
            File.WriteAllBytes(Path.ChangeExtension(file, "mswc"), recorded.ToByteArray());

            var page = new TabbedPrpdPage(new StorageEntry(null, file, StorageEntryType.File));
            await Until(() => page.Children.OfType<WaveformSavedPage>().Any());
            var plot = page.Children.OfType<WaveformSavedPage>().Single().FindByName<PlotView>("plot");
            await Until(() => plot.Model?.DefaultYAxis != null);
            var series = (LineSeries)plot.Model.Series.Single();
            Assert.Equal(1000, series.Points.Count);
            Assert.Equal(0.5, series.Points[500].X, 9);
            // samples -20..79, padded by 5 % of the span
            Assert.Equal(-24.95, plot.Model.DefaultYAxis.Minimum, 6);
            Assert.Equal(83.95, plot.Model.DefaultYAxis.Maximum, 6);

            // the waveforms recorded with the measurement: the first one plotted
            var hf = page.Children.OfType<HFWaveformPage>().Single().FindByName<PlotView>("plot");
            await Until(() => hf.Model != null);
            Assert.Equal(0.25, ((LineSeries)hf.Model.Series.Single()).Points[500].X, 9);
        }

        [Fact]
        public async Task Attachments_CancelledCameraKeepsEntry_GalleryAndCameraAddPhotosThatOpen()
        {
            Start();
            var file = await Record(FileService.Path, new DateTime(2024, 5, 4, 10, 0, 0));
            var entry = new StorageEntry(null, file, StorageEntryType.File);
            var photo = Path.Combine(FileService.TempPath, "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });

            var page = new TabbedPrpdPage(entry);
            var files = page.Children.OfType<FileBrowserDetailsPage>().Single();
            // Each tap runs a 150 ms press animation; the next waits until it is over.
            async Task Tap(string name)
            {
                var image = files.FindByName<Image>(name);
                ((TapGestureRecognizer)image.GestureRecognizers.Single()).SendTapped(image);
                await Task.Delay(300);
            }

            using var reset = new Reset(() =>
            {
                Environment.SetEnvironmentVariable("ANDROID_STUB_GALLERY_PHOTO", null);
                Environment.SetEnvironmentVariable("ANDROID_STUB_CAMERA_PHOTO", null);
            });
            await Tap("photo");
            await Tap("gallery");
            Assert.False(File.Exists(entry.BindingsFile));
            Assert.Empty((await new FileBrowserDetailsViewModel(entry).LoadBindings()).Items);

            Environment.SetEnvironmentVariable("ANDROID_STUB_GALLERY_PHOTO", photo);
            await Tap("gallery");
            await Until(() => File.Exists(entry.BindingsFile));
            var saved = Assert.Single((await new FileBrowserDetailsViewModel(entry).LoadBindings()).Items);
            Assert.Equal(StorageEntryBindingType.Photo, saved.Type);
            Assert.Equal(photo, saved.Value);

            // a photo taken with the camera opens in ImagePage
            Environment.SetEnvironmentVariable("ANDROID_STUB_CAMERA_PHOTO", photo);
            await Tap("photo");
            var list = files.FindByName<ListView>("bindingList");
            await Until(() => ((System.Collections.IList)list.ItemsSource).Count == 2);
            list.SelectedItem = ((System.Collections.IList)list.ItemsSource)[1];
            await Until(() => files.Navigation.ModalStack.LastOrDefault() is ImagePage);
        }
    }
}
