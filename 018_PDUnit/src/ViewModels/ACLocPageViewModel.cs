/*
 * Tracks acoustic source location from sensor amplitudes and arrival-time delay groups, and feeds
 * the result to a location page. Reset picks a sensor layout from settings, and assigning
 * CoordinatesRelative rebuilds the centred sensor coordinates and the AEDelayBox solver.
 * StartCalculate runs under CalculationLock: it may re-arm the device trigger around the strongest
 * channel, and otherwise adds one solved point to a rolling buffer whose average becomes
 * FinalPoint. Approach then moves CurrentPoint toward FinalPoint a step per call for animation,
 * and SetDy formats the amplitude and depth text. If no point is found for more than ten seconds,
 * the buffer is cleared.
 */
using JalvaRel.Data;
using AR700Wireless = JalvaRel.Data.AR700Wireless;
using PDUnit.DataModel;
using PDUnit.DeviceControllers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace PDUnit.ViewModels
{
    public class ACLocPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared by StartCalculate and CheckLastResult so that buffer and point updates do not
        /// interleave; it is public so other code can take the same lock.
        /// </summary>
        public object CalculationLock { get; } = new object();
        public ACLocPageViewModel(Action redraw)
        {
            // Runs before Redraw is assigned, so the null-conditional Redraw call inside Reset
            // does nothing during construction.
            Reset();
            Redraw = redraw;
        }
        public Action Redraw { get; }

        /// <summary>
        /// Starts at double.MinValue, so the first StartCalculate call always passes the 5% test
        /// and triggers.
        /// </summary>
        public double MaxAdc { get; set; } = double.MinValue;

        public void Reset()
        {
            try
            {
                // Clearing MaxAdc forces the next StartCalculate to re-trigger.
                MaxAdc = double.MinValue;
                switch (AppSettings.Default.Location.SensorPosition.Value)
                {
                    case LocationSensorPosition.Square:
                        this.CoordinatesRelative = AcousticLocationTool.Square();
                        break;
                    case LocationSensorPosition.Pyramid:
                        this.CoordinatesRelative = AcousticLocationTool.Pyramid();
                        break;
                    // The Other position falls back to the Square layout.
                    case LocationSensorPosition.Other:
                        this.CoordinatesRelative = AcousticLocationTool.Square();
                        break;
                }
                Redraw?.Invoke();
            }
            catch
            {
            }
        }

        private SensorPoint[] _coordinatesRelative;
        public SensorPoint[] CoordinatesRelative
        {
            get => _coordinatesRelative;
            set
            {
                _coordinatesRelative = value;
                ResetParameters();
            }
        }

        /// <summary>
        /// Sets MaxSize to 2.5 times the larger of the largest X and largest Y, then shifts every
        /// sensor so that their centroid sits in the middle of a MaxSize square with Z set to 0.
        /// For example, a largest X of 0.5 and a largest Y of 0.4 give MaxSize 1.25, and the
        /// centroid moves to (0.625, 0.625). The solver Box is built from these shifted points, so
        /// it must be rebuilt whenever the layout changes. An empty array throws inside Max and the
        /// exception is swallowed, which leaves the previous Box in place.
        /// </summary>
        public void ResetParameters()
        {
            try
            {

                double w = CoordinatesRelative.Max(c => c.X);
                double h = CoordinatesRelative.Max(c => c.Y);
                MaxSize = Math.Max(w, h) * 2.5;

                var center = Center(CoordinatesRelative);
                this.CoordinatesAbsolute = CoordinatesRelative.Select(c => new SensorPoint
                    (
                        c.X + MaxSize / 2.0 - center.X,
                        c.Y + MaxSize / 2.0 - center.Y,
                        0
                        )).ToArray();
                this.Box = new AEDelayBox();
                Box.Init(CoordinatesAbsolute, (float)MaxSize, (float)MaxSize, 1.0f);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns the arithmetic mean of the points. If there are no points, 0/0 gives NaN for
        /// every axis.
        /// </summary>
        private static SensorPoint Center(IEnumerable<SensorPoint> points)
        {
            double x = 0;
            double y = 0;
            double z = 0;
            double c = 0;
            foreach(var point in points)
            {
                x += point.X;
                y += point.Y;
                z += point.Z;
                c += 1;
            }
            x /= c;
            y /= c;
            z /= c;

            return new SensorPoint(x, y, z);
        }

        public AEDelayBox Box { get; set; }

        public SensorPoint[] CoordinatesAbsolute { get; set; }

        public double MaxSize { get; set; }

        public float[] Amps { get; private set; }
        public System.Diagnostics.Stopwatch TriggerWatch { get; } = new System.Diagnostics.Stopwatch();
        public float Trigger { get; set; } = 0.5f;
        public int MaxResults { get; set; } = 20;
        public List<SensorPoint> MaxResultBuffer { get; } = new List<SensorPoint>();
        public double FinalPointDepth { get; private set; } = double.NaN;
        public double FinalPointRadius { get; private set; } = double.NaN;
        public double CurrentPointRadius { get; private set; } = double.NaN;
        public double CurrentPointDepth { get; private set; } = double.NaN;
        public List<LocationResultGroup> Groups { get; } = new List<LocationResultGroup>();
        
        public void StartCalculate(AR700Wireless.stHeaderAR700 header, List<AEDelayGroup> delays)
        {
            try
            {
                lock(CalculationLock)
                {

                    // Pairs each channel index with its amplitude converted using the header's K1
                    // to K4 and Gain, then sorts the pairs by amplitude, largest first, so element
                    // 0 is the strongest channel.
                    var ampsList = header.ACAmps().Select((a, i) => new ab<int, float>(i, AR700OnlineReader.AmplitudeConverters.AmpInvokerACmVExternalFloat(a, header.K1, header.K2, header.K3, header.K4, header.Gain)))
                        .OrderByDescending(i => i.A).ToArray();
                    // Reorders the pairs back into channel order for display in SetDy.
                    Amps = ampsList.OrderBy(a => a.I).Select(a => a.A).ToArray();
                    bool trigged = false;
                    // Re-triggering is considered at most once every 3 seconds, and also when the
                    // watch has never started.
                    if (!TriggerWatch.IsRunning || TriggerWatch.ElapsedMilliseconds > 3000)
                    {
                        // Example: with a strongest amplitude of 200 and Trigger 0.5 the threshold
                        // is 100. If MaxAdc is already 100, a new threshold of 104 differs by 4,
                        // which is within 5% (5), so nothing happens unless the strongest channel
                        // changed.
                        float currentTriggerValue = ampsList[0].A * Trigger;
                        if(Math.Abs(MaxAdc - currentTriggerValue) > MaxAdc * 0.05 || ampsList[0].I != AppSettings.Default.UserSelectedChannel)
                        {
                            AppSettings.Default.UserSelectedChannel = (byte)ampsList[0].I;
                            MaxAdc = currentTriggerValue;
                            AppSettings.Default.Waveform.MinAmp = MaxAdc;

                            // After a re-trigger the method returns without locating, because
                            // these delays were captured under the old threshold.
                            DeviceController.Current.SendStartCommand();
                            TriggerWatch.Restart();
                            trigged = true;
                        }
                    }

                    if (trigged || delays == null)
                        return;

                    int foundSlots = 0;
                    // Groups are tried from highest accumulation count down. Only groups with at
                    // least 3 accumulations are solved, and the loop stops at the first group that
                    // yields a point, so each call adds at most one point.
                    foreach (var group in delays?.OrderByDescending(d => d.AccumulationCount))
                    {
                        if (group.AccumulationCount >= 3)
                        {
                            var p = Box.Find(group.Delays, AppSettings.Default.Location.SpeedOfSound);

                            if (p != null)
                            {
                                LastResultTime = DateTime.Now;
                                MaxResultBuffer.Add(p);
                                // Keeps only the newest MaxResults points by dropping the oldest
                                // from the front.
                                while (MaxResultBuffer.Count > MaxResults)
                                    MaxResultBuffer.RemoveAt(0);
                                foundSlots++;
                            }
                            if (p != null)
                                break;
                        }
                    }

                    // Recomputed even when no point was added, and Redraw is posted to the UI
                    // thread because this method can run on a device thread.
                    CalculateFinalPoint();
                    if (Redraw != null)
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(Redraw);
                }
            }
            catch
            {
            }finally
            {
                // Runs in finally so that stale results expire even when a re-trigger returned
                // early or an exception occurred.
                CheckLastResult();
            }
        }

        void CheckLastResult()
        {
            try
            {
                // LastResultTime starts at DateTime.MinValue, so the first check clears the
                // buffer. Clearing it makes CalculateFinalPoint reset every final and current
                // value to null or NaN.
                if((DateTime.Now - LastResultTime).TotalSeconds > 10)
                {
                    lock (CalculationLock)
                    {

                        LastResultTime = DateTime.Now;
                        MaxResultBuffer.Clear();
                        CalculateFinalPoint();
                        Device.BeginInvokeOnMainThread(this.Redraw);
                    }
                }
            }
            catch
            {
            }
        }

        public DateTime LastResultTime { get; private set; }

        string _ampText;
        public string AmpText
        {
            get => _ampText;
            set
            {
                _ampText = value;
                OnPropertyChanged(nameof(AmpText));
            }
        }

        /// <summary>
        /// Builds one line per channel showing the rounded value and marks the user-selected
        /// channel with a bullet. The depth is displayed as CurrentPointDepth times 100 in cm, or
        /// N/A while it is NaN.
        /// </summary>
        public void SetDy()
        {
            if (this.Amps != null)
            {
                StringBuilder sb = new StringBuilder();
                for(int i = 0; i < Amps.Length; i++)
                {
                    string s = string.Empty;
                    if (i == AppSettings.Default.UserSelectedChannel)
                        s = "•";
                    sb.Append($"{Translate.Get(nameof(AppResources.Channel))} {i + 1}: {Math.Round(Amps[i])} {Translate.Get(nameof(AppResources.Mv))} {s}");
                    sb.AppendLine();
                }
                this.AmpText = sb.ToString();
            }
            if (double.IsNaN(CurrentPointDepth))
                this.Depth = $"L = N/A";
            else
                this.Depth = $"L = {Math.Round(CurrentPointDepth * 100)} cm";
        }

        private string _depth;
        public string Depth
        {
            get => _depth;
            set
            {
                _depth = value;
                OnPropertyChanged(nameof(Depth));
            }
        }

        public SensorPoint FinalPoint { get; private set; }
        public SensorPoint CurrentPoint { get; private set; }
        /// <summary>
        /// Advances one animation step and returns true while more steps are needed. With no
        /// FinalPoint it returns false. The first call copies the final values into the current
        /// ones. Later calls move the current values toward the final ones, and once the points are
        /// within 0.01 the radius and depth snap to their final values and the method returns
        /// false.
        /// </summary>
        public bool Approach()
        {
            if (FinalPoint == null)
                return false;
            if(CurrentPoint == null)
            {
                CurrentPoint = FinalPoint.Clone();
                CurrentPointRadius = FinalPointRadius;
                CurrentPointDepth = FinalPointDepth;
                return true;
            }
            CurrentPoint.ApproachTo(FinalPoint);
            CurrentPointRadius = SensorPoint.Approach(CurrentPointRadius, FinalPointRadius);
            CurrentPointDepth = SensorPoint.Approach(CurrentPointDepth, FinalPointDepth);
            var res = CurrentPoint.DistanceTo(FinalPoint) > 0.01;
            if (!res)
            {
                CurrentPointRadius = FinalPointRadius;
                CurrentPointDepth = FinalPointDepth;
            }
            return res;
        }

        /// <summary>
        /// FinalPoint is the mean of the buffered points, and its depth is the mean Z. The radius
        /// is the largest 2D distance from that mean to any buffered point, capped at 0.1.
        /// </summary>
        private void CalculateFinalPoint()
        {
            try
            {
                if (MaxResultBuffer.Count > 0)
                {
                    double x = 0;
                    double y = 0;
                    double z = 0;

                    foreach (var p in MaxResultBuffer)
                    {
                        x += p.X;
                        y += p.Y;
                        z += p.Z;
                    }

                    x /= MaxResultBuffer.Count;
                    y /= MaxResultBuffer.Count;
                    z /= MaxResultBuffer.Count;

                    FinalPointDepth = z;

                    FinalPoint = new SensorPoint(x, y, z);

                    double radius = 0;
                    foreach(var p in MaxResultBuffer)
                    {
                        radius = Math.Max(FinalPoint.DistanceTo2D(p), radius);
                    }
                    FinalPointRadius = Math.Min(radius, 0.1);
                }
                else
                {
                    FinalPoint = null;
                    FinalPointRadius = double.NaN;
                    FinalPointDepth = double.NaN;
                    CurrentPoint = null;
                    CurrentPointRadius = double.NaN;
                    CurrentPointDepth = double.NaN;
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Immutable pairing of a located point with the accumulation count of its group.
    /// </summary>
    public class LocationResultGroup
    {
        public LocationResultGroup(SensorPoint point, uint accumulationCount)
        {
            Point = point;
            AccumulationCount = accumulationCount;
        }
        public SensorPoint Point { get; }
        public uint AccumulationCount { get; }
    }
}
