using System;
using System.Threading.Tasks;
using PDUnit.DataModel;
using PDUnit.DeviceControllers;
using PDUnit.ViewModels;
using Xamarin.Forms;
using IDevice = JalvaRel.BLE.IDevice;

namespace PDUnit.Views
{
    /// <summary>
    /// The actions of one device (its controller's GetActions, ActionViewModel): the measurements
    /// open their live screens, archive the file browser, test mode this page in test mode, the
    /// self-check runs the automatic test; a firmware update is offered when the device's version
    /// is below the bundled one.
    /// </summary>
    public class ActionPage : ContentPage
    {
        private readonly IDevice _device;
        private readonly MeasurementTask _task;
        private readonly IDeviceController _controller;

        public ActionPage(IDevice device, MeasurementTask task, bool testMode)
        {
            _device = device;
            _task = task;
            _controller = DeviceControllerManager.Current.GetController(device);
            ViewModel = new ActionViewModel(testMode, device, _controller.GetActions(testMode, device));
            ViewModel.SensorTitle = device.Title;
            BindingContext = ViewModel;
            Title = device.Title;

            var header = new Label { Text = ViewModel.Header, TextColor = ViewModel.TextColor, FontSize = 20 };
            var progress = new ProgressBar();
            progress.SetBinding(ProgressBar.ProgressProperty, nameof(ActionViewModel.AutoTestProgress));
            progress.SetBinding(IsVisibleProperty, nameof(ActionViewModel.IsAutoTest));
            var stack = new StackLayout { Padding = 10, Children = { header, progress } };
            foreach (var a in ViewModel.Measurement)
                stack.Children.Add(CreateButton(a));
            foreach (var a in ViewModel.Other)
                stack.Children.Add(CreateButton(a));
            if (VersionManager.Firmware.TryGetValue(_controller.DeviceType, out var versions) && _controller.UpdateNeeded(device.Version ?? string.Empty, versions))
                stack.Children.Add(CreateButton(ViewModel.Update));
            Content = new ScrollView { Content = stack };
        }

        internal ActionViewModel ViewModel { get; }

        private Button CreateButton(DeviceAction action)
        {
            var button = new Button { Text = action.Name, ImageSource = action.Icon, AutomationId = action.Type.ToString() };
            button.Clicked += async (s, e) => await Run(action);
            return button;
        }

        public async Task Run(DeviceAction action)
        {
            try
            {
                if (action.Page != null)
                {
                    await Navigation.PushAsync(action.Page);
                    return;
                }
                var page = _controller.ActionAlternative(action.Type, Context);
                if (page != null)
                {
                    await Navigation.PushAsync(page);
                    return;
                }
                switch (action.Type)
                {
                    case DeviceActionType.UHFRoot:
                        await Navigation.PushAsync(new UhfPageTabbed(Context(DeviceControllerComand.UhfOnline)));
                        break;
                    case DeviceActionType.HFRoot:
                        await Navigation.PushAsync(new HFPageTabbed(Context(DeviceControllerComand.HfOnline)));
                        break;
                    case DeviceActionType.TEVRoot:
                        await Navigation.PushAsync(new TevPageTabbed(Context(DeviceControllerComand.TevOnline)));
                        break;
                    case DeviceActionType.ACRoot:
                        await Navigation.PushAsync(new TevPageTabbed(Context(DeviceControllerComand.AcOnline)) { Title = Translate.Get("ACRoot") });
                        break;
                    case DeviceActionType.Archive:
                        await Navigation.PushAsync(new FileBrowserTabbedPage());
                        break;
                    case DeviceActionType.TestMode:
                        await Navigation.PushAsync(new ActionPage(_device, _task, true));
                        break;
                    case DeviceActionType.SelfCheck:
                        var ok = await ViewModel.StartSelfTest(_device);
                        await DisplayAlert(Translate.Get("AutoSelfCheck"), Translate.Get(ok ? "Ok" : "Error"), Translate.Get("Ok"));
                        break;
                    case DeviceActionType.FirmwareUpdate:
                        await Navigation.PushAsync(new FirmwarePage(_device));
                        break;
                }
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        private DeviceControllerContext Context(DeviceControllerComand command)
        {
            return new DeviceControllerContext(_device, command) { Page = this, Task = _task };
        }
    }
}
