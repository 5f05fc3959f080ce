using JalvaRel.BLE.Gui;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using PDUnit.DataModel;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// The HF waveforms recorded with a measurement (StoredWaveformCollection): the one chosen is
    /// plotted over time. Given no collection, the context entry's .mswc file is read.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HFWaveformPage : ContentPage
    {
        public HFWaveformPage(DeviceControllerContext context, StoredWaveformCollection waveforms, bool isStored)
        {
            InitializeComponent();
            Context = context;
            IsStored = isStored;
            var controller = new PlotController();
            controller.BindTouchDown(new DelegatePlotCommand<OxyTouchEventArgs>((v, c, a) =>
            {
                c.AddTouchManipulator(v, new CustomTouchManipulator(v), a);
            }));
            plot.Controller = controller;
            Load(waveforms);
        }

        public DeviceControllerContext Context { get; }

        public bool IsStored { get; }

        public StoredWaveformCollection Waveforms { get; private set; }

        private async void Load(StoredWaveformCollection collection)
        {
            try
            {
                if (collection == null)
                {
                    var file = Context?.Entry?.WaveformCollectionFile;
                    collection = await Task.Run(() => StoredWaveformCollection.Parse(File.ReadAllBytes(file)));
                }
                Waveforms = collection;
                collection.Items.ForEach(AddPickerItem);
                if (collection.Items.Count > 0)
                    waveforms.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        private void AddPickerItem(StoredWaveform w) => waveforms.Items.Add($"{w.Time:HH:mm:ss.fff} ({w.Channel + 1})");

        private void Waveforms_SelectedIndexChanged(object sender, EventArgs e)
        {
            var index = waveforms.SelectedIndex;
            if (Waveforms == null || index < 0 || index >= Waveforms.Items.Count)
                return;
            plot.Model = CreatePlotModel(Waveforms.Items[index]);
        }

        /// <summary>
        /// Amplitude over time in ms (sample i at i / SampleRate).
        /// </summary>
        public static PlotModel CreatePlotModel(StoredWaveform waveform)
        {
            var model = new PlotModel { PlotAreaBackground = OxyColors.Gray, Background = OxyColors.Transparent };
            model.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Left,
                TickStyle = TickStyle.Inside,
                MajorGridlineStyle = LineStyle.Solid,
                TextColor = OxyColors.White,
                TitleColor = OxyColors.White,
                Title = Translate.Get("Mv")
            });
            model.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Bottom,
                TickStyle = TickStyle.Inside,
                MajorGridlineStyle = LineStyle.Solid,
                TextColor = OxyColors.White,
                TitleColor = OxyColors.White,
                Title = Translate.Get("TimeMS")
            });
            var dt = 1000.0 / waveform.SampleRate;
            var series = new LineSeries { Color = OxyColors.DarkBlue, Decimator = Decimator.Decimate };
            series.Points.AddRange(waveform.Samples.Select((v, i) => new DataPoint(i * dt, v)));
            model.Series.Add(series);
            return model;
        }
    }
}
