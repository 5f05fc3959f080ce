using System;
using System.Threading.Tasks;
using JalvaRel.BLE.Mapping;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The trend of one signal of a device from the archive: the last day, or the last week.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlotPage : ContentPage
    {
        private readonly BleDevice _device;
        private readonly SignalValue _signal;

        public PlotPage(BleDevice device, SignalValue signal)
        {
            _device = device;
            _signal = signal;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Load(TimeSpan.FromDays(1));
        }

        private async void Day_Clicked(object sender, EventArgs e) => await Load(TimeSpan.FromDays(1));

        private async void Week_Clicked(object sender, EventArgs e) => await Load(TimeSpan.FromDays(7));

        public async Task Load(TimeSpan span)
        {
            try
            {
                var to = DateTime.Now;
                var values = await Task.Run(() => BleService.Instance.DatabaseAdapter.SelectValues(_device, _signal, to - span, to));
                var model = new PlotModel { Title = _signal.SourceSignal.Title };
                model.Axes.Add(new DateTimeAxis { Position = AxisPosition.Bottom, StringFormat = span.TotalDays > 1 ? "dd.MM HH:mm" : "HH:mm" });
                model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = _signal.SourceSignal.Units });
                var series = new LineSeries();
                foreach (var v in values)
                    series.Points.Add(DateTimeAxis.CreateDataPoint(v.Key, v.Value));
                model.Series.Add(series);
                plot.Model = model;
            }
            catch (Exception ex)
            {
                await this.OutError(ex);
            }
        }
    }
}
