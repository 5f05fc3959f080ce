using System;
using System.Linq;
using System.Threading.Tasks;
using PDUnit;
using PDUnit.DataModel;
using PDUnit.Views;
using PDUnitDevice;
using Xamarin.Forms;
using Xunit;
using static EmbeddedRobotics.Tests.Headless;
using static EmbeddedRobotics.Tests.PDUnitHeadless;

namespace EmbeddedRobotics.Tests.PDUnitD
{
    /// <summary>
    /// A task point is measured (task list, device list, device, measurement, save) and the
    /// saved measurement is linked to the point, which is then done and can be uploaded.
    /// </summary>
    [Collection("PDUnitDevice")]
    public class TaskPointTests
    {
        [Fact]
        public async Task TaskPoint_TappedAndMeasured_IsSavedIntoThePoint()
        {
            using var unit = new PDUnitDeviceServer(MeasurementFile.Parse(new[] { "device PDU", "pulse 45 -42" }));
            unit.Start();
            Environment.SetEnvironmentVariable("ANDROID_STUB_BT_PORT", unit.Port.ToString());
            Environment.SetEnvironmentVariable("ANDROID_STUB_BT_DEVICES", "PDU-1234=00:11:22:33:44:55");
            Start();
            var nav = ((MainPage)Application.Current.MainPage).DevicePage.Navigation;
            try
            {
                await MeasurementTaskManager.SetTasksAsync(TaskTests.Plan(null), false);
                var tasks = new TasksPage();
                await nav.PushAsync(tasks);
                ((IPageController)tasks).SendAppearing();
                await Until(() => TaskTests.Items(tasks).Count == 2);
                var point = TaskTests.Items(tasks)[0];

                tasks.FindByName<ListView>("taskList").SelectedItem = point;
                await Until(() => nav.NavigationStack.Last() is DeviceManagerPage);
                var devices = (DeviceManagerPage)nav.NavigationStack.Last();
                await devices.ViewModel.RefreshAsync();
                await devices.OpenDevice(devices.ViewModel.VisibleDevices.Single());
                Click(Find<Button>(nav.NavigationStack.Last(), b => b.AutomationId == "UHFRoot"));
                await Until(() => nav.NavigationStack.Last() is UhfPageTabbed);
                var uhf = (UhfPageTabbed)nav.NavigationStack.Last();
                ((IPageController)uhf).SendAppearing();
                await Until(() => unit.IsStreaming);
                uhf.Controller.Rec(true);
                await Task.Delay(300);
                await uhf.ShowArchivePage(false);

                await Until(() => point.Files.Count == 1);
                Assert.True(point.IsDone);
            }
            finally
            {
                DeviceController.Current?.Dispose();
                BluetoothConnectionService.Current.Stop().Wait();
                while (nav.NavigationStack.Count > 1)
                    await nav.PopAsync();
            }
        }
    }
}
