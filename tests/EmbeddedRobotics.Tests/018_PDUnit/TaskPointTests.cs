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

namespace EmbeddedRobotics.Tests.PDUnitApp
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

                // a long press on it shows its details
                point.DiagnosticResults.Add(new MeasurementTaskDiagnosticResult { Name = "Corona", Probability = 80 });
                var cell = (Grid)((ViewCell)((ITemplatedItemsView<Cell>)tasks.FindByName<ListView>("taskList")).TemplatedItems[0]).View;
                PDUnit.Effects.LongPressedEffect.GetCommand(cell).Execute(null);
                tasks.Layout(new Rectangle(0, 0, 480, 800));
                Assert.Contains("Corona: 80%", Find<Label>(Find<TaskDetailsView>(tasks)).Text);

                tasks.FindByName<ListView>("taskList").SelectedItem = point;
                await Until(() => nav.NavigationStack.Last() is DeviceManagerPage);
                var devices = (DeviceManagerPage)nav.NavigationStack.Last();
                await devices.ViewModel.RefreshAsync();
                await devices.OpenDevice(devices.ViewModel.VisibleDevices.Single());
                Click(Find<Button>(nav.NavigationStack.Last(), b => b.AutomationId == "HFRoot"));
                await Until(() => nav.NavigationStack.Last() is HFPageTabbed);
                var hf = (HFPageTabbed)nav.NavigationStack.Last();
                ((IPageController)hf).SendAppearing();
                await Until(() => unit.IsStreaming);
                hf.Controller.Rec(true);
                await Task.Delay(300);
                await hf.ShowArchivePage(false);

                await Until(() => point.Files.Count == 1);
                Assert.True(point.IsDone);
                // the point's reading is the measured amplitude, also in the list shown again
                ((IPageController)tasks).SendDisappearing();
                ((IPageController)tasks).SendAppearing();
                await Task.Delay(300);
                Assert.Equal(-42, TaskTests.Items(tasks)[0].Reading);
                // the waveforms received are kept with the measurement
                var waveforms = StoredWaveformCollection.Parse(System.IO.File.ReadAllBytes(System.IO.Path.ChangeExtension(point.Files[0], "mswc")));
                Assert.Contains(waveforms.Items, w => w.Samples.Contains(-42f));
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
