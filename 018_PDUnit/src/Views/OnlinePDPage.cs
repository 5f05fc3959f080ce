using System.Linq;
using PDUnit.DataModel;
using PDUnit.Online;

namespace PDUnit.Views
{
    /// <summary>
    /// Live PRPS: each reading's pulses go into the 3D view (SimplePrpsView), which renders while
    /// the tab is shown.
    /// </summary>
    public class OnlinePDPage : OnlineViewPage
    {
        private int _frame;

        public OnlinePDPage()
        {
            Build(Prps);
        }

        public SimplePrpsView Prps { get; } = new SimplePrpsView();

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (DeviceController.Current?.Reader != null)
                Prps.Start();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Prps.Stop();
        }

        protected override void OnData(OnlineEventEventArgs e)
        {
            var data = e.Data.Source;
            var action = DeviceController.Current?.Action ?? ViewModels.DeviceActionType.UHFRoot;
            var cycles = data.Pulses.Count == 0 ? 1 : data.Pulses.Max(p => p.SinCount) + 1;
            // SinCount counts the cycles within the reading; the buffer wants them counted on.
            var frame = _frame++;
            Prps.Append(cycles, (float)data.Parent.Freq, frame, data.Pulses, p => p.ActualAmplitude, p => p.Phase, p => frame * cycles + p.SinCount, data.MeasurementType, action);
        }

        public override void RefreshData()
        {
            base.RefreshData();
            Prps.Clear();
        }
    }
}
