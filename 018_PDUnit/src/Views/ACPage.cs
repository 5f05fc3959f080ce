using PDUnit.DeviceControllers;
using PDUnit.Online;
using PDUnit.ViewModels;
using Xamarin.Forms;

namespace PDUnit.Views
{
    /// <summary>
    /// Continuous AC levels: RMS, peak and the 50 Hz / 100 Hz components of each reading
    /// (ACCalculator), averaged and scaled by AcPageViewModel.
    /// </summary>
    public class ACPage : OnlineViewPage
    {
        private readonly AcPageViewModel _viewModel = new AcPageViewModel(true);

        public ACPage()
        {
            BindingContext = _viewModel;
            var stack = new StackLayout { Padding = 10 };
            foreach (var p in _viewModel.All)
            {
                var title = new Label { TextColor = Color.Gray, BindingContext = p };
                title.SetBinding(Label.TextProperty, "Title");
                var value = new Label { FontSize = 28, BindingContext = p };
                value.SetBinding(Label.TextProperty, "Text");
                value.SetBinding(Label.TextColorProperty, new Binding(nameof(AcPageViewModel.ValueColor), source: _viewModel));
                stack.Children.Add(title);
                stack.Children.Add(value);
            }
            Build(stack);
        }

        protected override void OnData(OnlineEventEventArgs e)
        {
            var result = e.Data.Features ?? ACCalculator.TryCalculate(e.Data.Source, AppSettings.Default);
            if (result == null) return;
            _viewModel.Units = e.Data.Source.MeasurementType;
            _viewModel.Rms.SetValue(result.Rms);
            _viewModel.Peak.SetValue(result.Peak);
            _viewModel.P50.SetValue(result.P50);
            _viewModel.P100.SetValue(result.P100);
            _viewModel.SetMinMax(false, PDUnitOnlineReader.GainLevel, AppSettings.Default);
            foreach (var p in _viewModel.All)
                p.SetValueChanged();
        }

        public override void RefreshData()
        {
            base.RefreshData();
            _viewModel.ClearAverage();
            _viewModel.Refresh();
        }
    }
}
