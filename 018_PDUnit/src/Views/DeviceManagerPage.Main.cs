using System;
using System.Globalization;
using JalvaRel.BLE;
using PDUnit.DataModel;
using PDUnit.DeviceControllers;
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

        protected override async void OnAppearing()
        {
            base.OnAppearing();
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
        /// Starts the device's controller with this page and no task.
        /// </summary>
        public async System.Threading.Tasks.Task OpenDevice(BleDevice device)
        {
            try
            {
                var controller = DeviceControllerManager.Current.GetController(device);
                if (controller == null) return;
                await controller.Start(new DeviceControllerContext(device, DeviceControllerComand.NO) { Page = this });
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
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
        private class gp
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
