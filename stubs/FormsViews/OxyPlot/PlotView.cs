// Stands in for OxyPlot.Xamarin.Forms.PlotView: a Xamarin.Forms view that shows a PlotModel.
// Headless: the model is attached and updated as the real view does; nothing is drawn.
using OxyPlot;
using Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : View, IPlotView
    {
        public static readonly BindableProperty ModelProperty = BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView), null,
            propertyChanged: (b, o, n) => ((PlotView)b).OnModelChanged((PlotModel)o, (PlotModel)n));

        public static readonly BindableProperty ControllerProperty = BindableProperty.Create(nameof(Controller), typeof(IPlotController), typeof(PlotView), null);

        IPlotController defaultController;

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public IPlotController Controller
        {
            get => (IPlotController)GetValue(ControllerProperty);
            set => SetValue(ControllerProperty, value);
        }

        public PlotModel ActualModel => Model;

        Model IView.ActualModel => Model;

        public IPlotController ActualController => Controller ?? (defaultController ??= new PlotController());

        IController IView.ActualController => ActualController;

        public OxyRect ClientArea => new OxyRect(0, 0, System.Math.Max(0, Width), System.Math.Max(0, Height));

        void OnModelChanged(PlotModel oldModel, PlotModel newModel)
        {
            if (oldModel != null)
                ((IPlotModel)oldModel).AttachPlotView(null);
            if (newModel != null)
                ((IPlotModel)newModel).AttachPlotView(this);
            InvalidatePlot(true);
        }

        public void InvalidatePlot(bool updateData = true)
        {
            if (Model is IPlotModel model)
            {
                lock (Model.SyncRoot)
                    model.Update(updateData);
            }
        }

        public void HideTracker() { }

        public void HideZoomRectangle() { }

        public void SetClipboardText(string text) { }

        public void SetCursorType(CursorType cursorType) { }

        public void ShowTracker(TrackerHitResult trackerHitResult) { }

        public void ShowZoomRectangle(OxyRect rectangle) { }
    }
}
