using System;
using System.Linq;
using PDUnit.DeviceControllers;
using PDUnit.Online;
using PDUnit.ViewModels;
using Xamarin.Forms;

namespace PDUnit.Views
{
    /// <summary>
    /// Continuous AC levels of the AR700's four acoustic channels: each channel's peak per reading,
    /// on one shared axis (AR700AcPageViewModel).
    /// </summary>
    public class AR700ACPage : OnlineViewPage
    {
        private readonly AR700AcPageViewModel _viewModel = new AR700AcPageViewModel(true);

        public AR700ACPage()
        {
            BindingContext = _viewModel;
            var stack = new StackLayout { Padding = 10 };
            foreach (var p in _viewModel.All)
            {
                var title = new Label { TextColor = Color.Gray, BindingContext = p };
                title.SetBinding(Label.TextProperty, "Title");
                var value = new Label { FontSize = 28, BindingContext = p };
                value.SetBinding(Label.TextProperty, "Text");
                stack.Children.Add(title);
                stack.Children.Add(value);
            }
            Build(stack);
        }

        protected override void OnData(OnlineEventEventArgs e)
        {
            var channels = e.Data.SourceEvent.Descriptor.Data;
            _viewModel.Units = e.Data.Source.MeasurementType;
            for (var i = 0; i < _viewModel.All.Length && i < channels.Count; i++)
            {
                var amps = channels[i].Pulses.Select(p => Math.Abs((double)p.ActualAmplitude));
                _viewModel.All[i].SetValue(amps.DefaultIfEmpty(0).Max());
            }
            _viewModel.SetMinMax(false, AR700OnlineReader.GainLevel, AppSettings.Default);
            foreach (var p in _viewModel.All)
                p.SetValueChanged();
        }

        public override void RefreshData()
        {
            base.RefreshData();
            foreach (var p in _viewModel.All)
                p.CkearAverage();
            _viewModel.Refresh();
        }
    }
}
