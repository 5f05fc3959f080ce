/*
 * Holds the data types passed around by online monitoring: reader settings, event and error
 * arguments, commands, integral readings, and PdExpert details. WaveformBuffer collects pulse
 * points from each appended MonitorData into a queue whose length is capped by the data's
 * Parent.Divider. GetFile then drains that queue into waveform file bytes. Append and GetFile
 * share _last, which supplies the unit and the sample rate for the file. GetFile resets _last, so
 * each file needs fresh Append calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using JalvaRel.Data;
using JalvaRel.Data.TDM;
using PDUnit.Communication;
using System.Threading;
using PDUnit.DataModel;
using JalvaRel.Engine.Wrappers;
using PDUnit.ViewModels;
using JalvaRel.IO.F73;
using static PDUnit.Online.ACCalculator;
using JalvaRel.SharedControls;
using JalvaRel.PdExpert;
using netExtensionLib;
using System.ComponentModel;
using Thread = System.Threading.Thread;

namespace PDUnit.Online
{
    /// <summary>
    /// Waveform collection is off by default, and every other feature is on.
    /// </summary>
    public class OnlineDataReaderSettings
    {
        public bool WFEnabled { get; set; }
        public bool FlyTimeEnabled { get;set; } = true;
        public bool PrpdEnabled { get; set; } = true;
        public bool PrpsEnabled { get; set; } = true;
        public bool PdExpertEnabled { get; set; } = true;
    }

    public class ReaderErrorEventArgs : EventArgs
    {
        public ReaderErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public class OnlineCommand
    {
        public OnlineCommandType Type { get; set; }
        public int Channel { get; set; }
        /// <summary>
        /// The channel is cast from uint to int when stored.
        /// </summary>
        public static OnlineCommand SelectChannelCommand(uint channel) => new OnlineCommand { Type = OnlineCommandType.SelectChannel, Channel = (int)channel };
    }

    public class OnlineEventEventArgs : EventArgs
    {
        public OnlineEventType Type { get; set; }
        public Exception Error { get; set; }
        public string Message { get; set; }
        public IntergralOnlineData Data { get; set; }
        public PdExpertInfo PdExpert { get; set; }
        public bool IsForcedInSingleMode { get; set; }
        public bool IsForcedInSingleModeLastPart { get; set; }
        public bool IsForcedInSingleModeFirstPart { get; set; }
    }

    public class PdExpertInfo
    {
        public PdExpertInfoMode Mode { get; set; }
        public int Channel { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int State { get; set; }
        public bool IsDefectCandidate { get; set; }
        public ResultDescription Source { get; set; }
    }

    public class OnlineExceprion : Exception
    {
        public OnlineExceprion() { }
        public OnlineExceprion(string message) : base(message) { }
    }

    public class IntergralOnlineData
    {
        public double Power { get; set; }
        public double Amp { get; set; }
        public double Count { get; set; }
        public MeasurmentUnits Units { get; set; }
        public MonitorData Source { get; set; }
        public MonitorDataObtainedEventArgs SourceEvent { get; set; }
        public ACResult Features { get; set; }
    }

    public class WaveformBuffer
    {
        public int MaxCount { get; set; } = 50;

        private readonly ConcurrentQueue<WaveformBufferItem> _queue = new ConcurrentQueue<WaveformBufferItem>();

        /// <summary>
        /// Holds the most recent data appended, set before the points are built. GetFile reads its
        /// measurement type and Freq and then clears it.
        /// </summary>
        private MonitorData _last;

        public int Count { get { return _queue.Count; } }
        public void Append(MonitorData data)
        {
            // Data without unfiltered pulses is ignored entirely and leaves _last unchanged.
            if (data.PulsesUnfiltered == null) return;

            try
            {
                _last = data;

                // Each pulse's Sin is stored relative to the block, as p.SinCount - SinCount *
                // NumOfPart. For example, SinCount 10, NumOfPart 3 and a pulse at 35 give 5.
                float s = data.SinCount;

                var item = new WaveformBufferItem
                {
                    Freq = (float)data.Parent.Freq
                };

                foreach (var p in data.PulsesUnfiltered)
                {
                    item.Points.Add(new WFPoint
                    {
                        Sin = (ushort)(p.SinCount - s * data.Parent.NumOfPart),
                        Amp = p.ActualAmplitude,
                        Phase = (ushort)p.Phase
                    });
                }

                _queue.Enqueue(item);

                while (_queue.Count > data.Parent.Divider) _queue.TryDequeue(out WaveformBufferItem t);
            }
            catch { }
        }

        /// <summary>
        /// Empties the queue but keeps _last.
        /// </summary>
        public void Clear()
        {
            while (_queue.Count > 0) _queue.TryDequeue(out WaveformBufferItem t);
        }

        /// <summary>
        /// Consumes the queue, so a second call with no new Append returns null. Items come out in
        /// append order, and within each item amplitudes are sorted by Sin, then Phase.
        /// </summary>
        public byte[] GetFile()
        {
            try
            {
                var amplitudes = new List<float>();

                while (_queue.Count > 0)
                {
                    if (_queue.TryDequeue(out WaveformBufferItem t))
                    {
                        var points = t.Points.OrderBy(p => p.Sin).ThenBy(p => p.Phase);

                        foreach (var point in points)
                        {
                            amplitudes.Add(point.Amp);
                        }
                    }
                }

                // Nothing buffered, or no Append since the last call, gives null.
                if (amplitudes.Count > 0 && _last != null)
                {

                    // Units are mV for HFCT and pC otherwise. The rate is Freq * 128, for example
                    // 50 gives 6400.
                    return WaveformFile.ToByteArray(

                        _last.MeasurementType == MeasurementType.HFCT ?
                        WaveformUniys.mV :
                        WaveformUniys.pC,

                        _last.Parent.Freq * 128,
                        amplitudes.ToArray());
                }

                return null;
            }
            catch
            {
                return null;
            }
            finally
            {
                // Runs on every exit path, including failures.
                _last = null;
            }
        }
    }

    /// <summary>
    /// Created once per appended MonitorData. GetFile takes its frequency from _last rather than
    /// from this Freq.
    /// </summary>
    public class WaveformBufferItem
    {
        public float Freq { get; set; }
        public List<WFPoint> Points { get; } = new List<WFPoint>();
    }
}
