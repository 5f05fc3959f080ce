/*
 * Handles touch gestures on an OxyPlot view. A touch start picks the axes under the finger and
 * either resets every axis on a double tap or records whether those axes allow panning or zooming.
 * Each move then pans and pinch-zooms by that touch's deltas and redraws. The tap time and place
 * are static, so taps on every plot using this class are compared with each other.
 */
using System;
using OxyPlot;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui;

public class CustomTouchManipulator : PlotManipulator<OxyTouchEventArgs>
{
    private static DateTime _time = DateTime.Now;
    private Xamarin.Forms.ContentPage _page;
    private static ScreenPoint _lastTapLocation;

    public CustomTouchManipulator(IPlotView plotView)
        : base(plotView)
    {
    }

    private bool IsPanEnabled
    {
        get;
        set;
    }

    private bool IsZoomEnabled
    {
        get;
        set;
    }

    public override void Completed(OxyTouchEventArgs e)
    {
        base.Completed(e);
        e.Handled |= IsPanEnabled || IsZoomEnabled;
    }

    public override void Delta(OxyTouchEventArgs e)
    {
        base.Delta(e);
        if (!IsPanEnabled & !IsZoomEnabled)
            return;
        var position = e.Position;
        // The previous finger position is rebuilt from this move's delta, so Pan shifts each axis
        // by exactly this step.
        var previousPosition = position - e.DeltaTranslation;
        if (XAxis != null)
            XAxis.Pan(previousPosition, position);
        if (YAxis != null)
            YAxis.Pan(previousPosition, position);
        // The zoom centre is taken after panning, so the data point under the finger stays there
        // while scaling.
        var dataPoint = InverseTransform(position.X, position.Y);
        if (XAxis != null)
            XAxis.ZoomAt(e.DeltaScale.X, dataPoint.X);
        if (YAxis != null)
            YAxis.ZoomAt(e.DeltaScale.Y, dataPoint.Y);
        PlotView.InvalidatePlot(false);
        e.Handled = true;
    }

    private static double GetDistanceTo(ScreenPoint p1, ScreenPoint p2)
    {
        return Math.Sqrt(Math.Pow(p1.X - p2.X, 2.0) + Math.Pow(p1.Y - p2.Y, 2.0));
    }


    public bool IsDoubleTap(OxyTouchEventArgs e)
    {
        try
        {
            var newPoint = e.Position;
            // Example: a last tap at (100,100) and a new one at (130,140) are sqrt(30²+40²)=50
            // apart, under 60, so they count as one place.
            var same = GetDistanceTo(newPoint, _lastTapLocation) < 60;
            _lastTapLocation = newPoint;
            var t = DateTime.Now - _time;
            _time = DateTime.Now;
            // Both stored values update on every call, so each touch start is measured against the
            // previous one; a zero interval never counts.
            var doubledTap = t != TimeSpan.Zero && t < TimeSpan.FromSeconds(0.25);
            return same && doubledTap;
        }
        catch
        {
            return false;
        }
    }

    public override void Started(OxyTouchEventArgs e)
    {
        AssignAxes(e.Position);
        base.Started(e);
        // The early return happens only when a double tap lands and a model exists; otherwise the
        // pan and zoom flags are set as for a normal touch.
        if (IsDoubleTap(e)) 
        if (PlotView != null && PlotView.ActualModel != null) {
            PlotView.ActualModel.ResetAllAxes();
            PlotView.InvalidatePlot(false);
            return;
        }
        IsPanEnabled = (XAxis != null && XAxis.IsPanEnabled) || (YAxis != null && YAxis.IsPanEnabled);
        IsZoomEnabled = (XAxis != null && XAxis.IsZoomEnabled) || (YAxis != null && YAxis.IsZoomEnabled);
        e.Handled |= IsPanEnabled || IsZoomEnabled;
    }

}
