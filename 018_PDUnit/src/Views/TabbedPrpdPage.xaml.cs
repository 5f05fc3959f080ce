/*
 * Shows one stored measurement entry as a set of tabs. The constructor links the prpd tab back to
 * this page, turns off swipe paging on Android, creates a shared PrpdViewModel and starts loading.
 * LoadAsync sets the title and attachments, runs the view model's device check, start and settings
 * load in turn, rebuilds the optional waveform tabs from the entry's flags, and then gives the
 * view model to the prpd and details tabs. Any failure is reported through OutErrorAsync.
 */
using PDUnit.Communication;
using PDUnit.DataModel;
using PDUnit.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPrpdPage : Xamarin.Forms.TabbedPage
    {
        public PrpdViewModel ViewModel { get; }

        public TabbedPrpdPage(StorageEntry entry)
        {
            InitializeComponent();

            prpd.PrpdParent = this;

            this.On<Android>().SetIsSwipePagingEnabled(false);

            ViewModel = new PrpdViewModel(this, entry);
            Load(entry);
        }

        /// <summary>
        /// The async void wrapper lets the constructor start loading without awaiting it; LoadAsync
        /// catches its own exceptions.
        /// </summary>
        private async void Load(StorageEntry entry)
        {
            await LoadAsync(entry);
        }

        internal async Task LoadAsync(StorageEntry entry)
        {
            try
            {
                Title = string.Format(
                    "{0} ({1})",
                    entry.Time,
                    entry.GetMeasurementTypeName());

                ViewModel.Entry = entry;

                ReloadAttachments(entry);

                await ViewModel.CheckDeviceTypeAsync();

                await ViewModel.StartPdExpertAsync();

                await ViewModel.LoadSavedSettings();

                // Old waveform tabs are removed first, so calling LoadAsync again does not add
                // duplicate tabs.
                foreach (var item in Children.OfType<WaveformSavedPage>().ToArray())
                    Children.Remove(item);

                foreach (var item in Children.OfType<HFWaveformPage>().ToArray())
                    Children.Remove(item);

                if (entry.WaveformExists && !ViewModel.IsChannelSelectionAvailable)
                {
                    Children.Insert(1, new WaveformSavedPage() { Entry = entry });
                }

                if (entry.WaveformCollectionExists)
                {
                    // If both waveform kinds exist, this tab takes index 1 and pushes
                    // WaveformSavedPage to index 2.
                    Children.Insert(1, new HFWaveformPage(
                        new DeviceControllerContext(null,
                            DeviceControllerComand.NO) { Entry = entry }, null, true));
                }

                prpd.ViewModel = ViewModel;
                details.ViewModel = ViewModel;
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }


        public void ReloadAttachments(StorageEntry entry)
        {
            files.ViewModel = new FileBrowserDetailsViewModel(entry);
        }
    }
}
