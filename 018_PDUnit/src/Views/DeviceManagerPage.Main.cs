using System;
using System.Globalization;
using System.Linq;
using JalvaRel.BLE;
using JalvaRel.BLE.Standard;
using PDUnit.DataModel;
using PDUnit.DeviceControllers;
using PDUnit.Properties;
using PDUnit.ViewModels;
using Xamarin.Forms;

namespace PDUnit.Views
{
    /// <summary>
    /// The start screen: the device list (pull to refresh) and the archive, tasks and settings
    /// entries. Selecting a device starts its controller, which opens the device's actions.
    /// </summary>
    public partial class DeviceManagerPage
    {
        private ListView deviceList;
        private Label actionLabel;
        private Grid actionSelection;

        public DeviceManagerPage()
        {
            BindingContext = ViewModel = new DeviceManagerViewModel();
            InitializeComponent();
        }

        public DeviceManagerViewModel ViewModel { get; }

        /// <summary>The task point a device opened from here measures (TasksPage hands it on); null for none.</summary>
        public MeasurementTask Task { get; set; }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            MenuPage.SetView<AboutPage>(CustomVersionInfo.Current);
            if (ViewModel.VisibleDevices.Count == 0)
                await ViewModel.RefreshAsync();
        }

        private async void DeviceList_Refreshing(object sender, EventArgs e)
        {
            await ViewModel.RefreshAsync();
        }

        private async void OnSelection(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is BleDevice device)) return;
            deviceList.SelectedItem = null;
            await OpenDevice(device);
        }

        /// <summary>
        /// Starts the device's controller with this page and the task point, if any.
        /// </summary>
        public async System.Threading.Tasks.Task OpenDevice(BleDevice device)
        {
            try
            {
                var controller = DeviceControllerManager.Current.GetController(device);
                if (controller == null) return;
                if (string.IsNullOrEmpty(device.Version))
                    device.Version = await ReadVersionAsync(device);
                await controller.Start(new DeviceControllerContext(device, DeviceControllerComand.NO) { Page = this, Task = Task });
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        /// <summary>
        /// The unit's versions: its answer to "VER ?;" (e.g. "VER 1.05,3,2.1,1.2;") in the form the
        /// controllers and FirmwarePage compare ("1.05/3/2.1/1.2"); empty when it does not answer.
        /// </summary>
        private static async System.Threading.Tasks.Task<string> ReadVersionAsync(BleDevice device)
        {
            using (var iface = new BluetoothInterface())
            {
                if (!await iface.Start(BluetoothConnectionArgs.ByAddress(device.BluetoothAddress())))
                    return string.Empty;
                using (var console = new BlockingCommandInterface(iface, null))
                {
                    var frame = await console.Write(PDUnit.Communication.Frame.ConsoleCommand("VER ?;"));
                    if (frame == null) return string.Empty;
                    var text = System.Text.Encoding.ASCII.GetString(frame.Payload).ToUpperInvariant().Replace("VER", string.Empty).TrimEnd(';');
                    return string.Join("/", text.Split(',').Select(v => v.Trim()).Where(v => v.Length > 0));
                }
            }
        }

        private async void Archive_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new FileBrowserTabbedPage());
        }

        private async void Tasks_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TasksPage());
        }

        private async void Settings_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CommonSettingsPageTabbed());
        }

        /// <summary>
        /// Builds the device rows for the list.
        /// </summary>
        private class DeviceTemplateLoader
        {
            public DeviceManagerPage root;
            public object[] parentValues;

            public object LoadDataTemplate() => root.CreateDeviceTemplate().CreateContent();
        }

        /// <summary>
        /// Background of the list: the device picture while the list is empty.
        /// </summary>
        private class BGImageConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is DeviceManagerViewModel vm && vm.VisibleDevices.Count > 0 ? null : ImageSource.FromFile("device.png");
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        }
    }
}
