/*
 * Shows a stored waveform file as a line plot on a page. Setting Entry starts CreatePlot, which
 * builds the plot model on a worker thread by parsing the file, then swaps it into the view and
 * moves the Updated handler from the old model to the new one. The Y axis is fixed to the data
 * range plus a 5% margin. Model_Updated resets the axis whenever its shown range drifts from that
 * fixed range. A custom touch manipulator handles touch-down on the plot.
 */
using JalvaRel.Data;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using PDUnit.DataModel;
using PDUnit.ViewModels;
using System;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalvaRel.BLE.Gui;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaveformSavedPage : ContentPage
    {
        private StorageEntry _entry;
        public WaveformSavedPage()
        {
            this.InitializeComponent();
            PlotController controller = new PlotController();
            // Every touch-down on the plot is handled by CustomTouchManipulator.
            controller.BindTouchDown(new DelegatePlotCommand<OxyTouchEventArgs>((v, c, a) =>
            {
                c.AddTouchManipulator(v, new CustomTouchManipulator(v), a);
            }));
            plot.Controller = controller;
        }

        public StorageEntry Entry
        {
            get => _entry;
            set
            {
                _entry = value;
                CreatePlot();
            }
        }

        /// <summary>
        /// async void: the model is built off the UI thread, and the continuation then replaces
        /// plot.Model. If building fails and returns null, the previous plot stays on screen.
        /// </summary>
        public async void CreatePlot()
        {
            PlotModel newModel = await Task.Run(() => CreatePlotModel());
            if (newModel != null)
            {
                // Unhooks the old model so its Updated handler no longer touches this page.
                if (plot.Model != null)
                    plot.Model.Updated -= Model_Updated;
                plot.Model = newModel;
            }
        }

        public double Min { get; set; }
        public double Max { get; set; }
        public PlotModel CreatePlotModel()
        {
            try
            {
                // Any read or parse failure lands in the catch and returns null.
                WaveformFile waveform = WaveformFile.Parse(System.IO.File.ReadAllBytes(_entry.WaveformFile));
                PlotModel model = new PlotModel()
                {
                    PlotAreaBackground = OxyColors.Gray,
                    Background = OxyColors.Transparent
                };
                var axis = new LinearAxis
                {
                    TickStyle = TickStyle.Inside,
                    Position = AxisPosition.Left,
                    MajorGridlineStyle = LineStyle.Solid,
                    MinorGridlineStyle = LineStyle.Solid,
                    MinorGridlineColor = OxyColor.FromArgb(128, 211, 211, 211),
                    TextColor = OxyColors.White,
                    TitleColor = OxyColors.White
                };
                if (waveform.Header.WaveformUniys == WaveformUniys.dBmkV)
                    axis.Title = Translate.Get(nameof(AppResources.dBmkV));
                else
                    axis.Title = Translate.Get(nameof(AppResources.Mv));
                model.Axes.Add(axis);

                var timesaxis = new LinearAxis
                {
                    MajorGridlineStyle = LineStyle.Solid,
                    MinorGridlineStyle = LineStyle.Solid,
                    MinorGridlineColor = OxyColor.FromArgb(128, 211, 211, 211),
                    Position = AxisPosition.Bottom,
                    AxisTitleDistance = 0,
                    TextColor = OxyColors.White,
                    TitleColor = OxyColors.White,
                    Title = Translate.Get(nameof(AppResources.TimeMS)),
                    TickStyle = TickStyle.Inside
                };
                model.Axes.Add(timesaxis);

                // Sample spacing in milliseconds, so a 1,000,000 Hz sampling rate gives 0.001 ms
                // per sample.
                double dt = 1.0 / waveform.Header.SamplingRate * 1000.0;
                LineSeries series = new LineSeries()
                {
                    Color = OxyColors.DarkBlue,
                    Decimator = Decimator.Decimate
                };
                this.Max = double.MinValue;
                this.Min = double.MaxValue;
                for (int i = 0; i < waveform.Samples.Length; i++)
                {
                    double v = waveform.Samples[i];
                    Min = Math.Min(v, Min);
                    Max = Math.Max(v, Max);
                    series.Points.Add(new DataPoint(i * dt, v));
                }
                // Pads the range by 5% on each side. For example, samples from -10 to 30 span 40,
                // so a is 2 and the axis runs from -12 to 32.
                double a = Math.Abs(Max - Min) * 0.05;
                Max += a;
                Min -= a;

                axis.Minimum = Min;
                axis.Maximum = Max;
                model.Series.Add(series);
                model.Updated += Model_Updated;
                return model;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Compares the shown Y range with the fixed Minimum and Maximum after rounding to one
        /// decimal place. If either differs, as after a pan or zoom, the axis is reset back to the
        /// fixed range.
        /// </summary>
        private void Model_Updated(object sender, EventArgs e)
        {
            try
            {
                var axis = plot?.Model?.DefaultYAxis;
                if (axis != null)
                {
                    if (Math.Round(axis.ActualMaximum, 1) != Math.Round(axis.Maximum, 1))
                        axis.Reset();
                    if (Math.Round(axis.ActualMinimum, 1) != Math.Round(axis.Minimum, 1))
                        axis.Reset();
                }
            }
            catch
            {
            }
        }
    }
}
