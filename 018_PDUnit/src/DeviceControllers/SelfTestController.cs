using System;
using System.Threading;
using System.Threading.Tasks;
using PDUnit.DataModel;
using PDUnit.ViewModels;
using IDevice = JalvaRel.BLE.IDevice;

namespace PDUnit.DeviceControllers
{
    /// <summary>
    /// Automatic self-check of a device: runs each measurement of the check (UHF, AC, HF) in turn
    /// and passes when every one delivers data within Timeout.
    /// </summary>
    public class SelfTestController : IDisposable
    {
        private readonly IDevice _device;
        private DeviceController _running;

        public SelfTestController(IDevice device)
        {
            _device = device;
        }

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(5);

        public DeviceActionType[] Steps { get; } = { DeviceActionType.UHFRoot, DeviceActionType.ACRoot, DeviceActionType.HFRoot };

        public async Task<bool> Test(Action<double> progress)
        {
            var controller = DeviceControllerManager.Current.GetController(_device);
            if (controller == null) return false;
            for (var i = 0; i < Steps.Length; i++)
            {
                progress?.Invoke((double)i / Steps.Length);
                using (var received = new SemaphoreSlim(0))
                {
                    _running = new DeviceController(new DeviceControllerContext(_device, DeviceController.GetCommand(Steps[i])));
                    _running.NewDataObtained += (s, e) => received.Release();
                    if (!_running.Start(controller) || !await received.WaitAsync(Timeout))
                        return false;
                    _running.Dispose();
                    _running = null;
                }
            }
            progress?.Invoke(1);
            return true;
        }

        public void Dispose()
        {
            _running?.Dispose();
            _running = null;
        }
    }
}
