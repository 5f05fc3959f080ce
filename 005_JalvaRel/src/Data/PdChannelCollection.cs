/*
 * Stores a device's PD channels in a dictionary keyed by channel number, together with device-wide
 * settings, matrices, waveform data and attributes. Append moves another device's channels into
 * this one, renumbering them above the current highest number and shifting their matrices by the
 * same offset. Join instead merges pulses into channels that already share a number here.
 * SelectChannel builds a new collection holding one channel, either the existing one or a copy
 * filled with given pulses. Append and Join both change the incoming device's channels and
 * matrices in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data.CommonDataModel;

namespace JalvaRel.Data;

public sealed class PdChannelCollection<T> : Dictionary<Int32, PdChannel<T>>, IPdDevice<T> where T : IComplexPulse
{
    #region Fields

    private MatrixCollection _matrix;

    private readonly Dictionary<int, string> _channelNames = new Dictionary<int, string>();
    private readonly PdDeviceAttributes _attributes = new PdDeviceAttributes();
    private InterdeviceSync _syncType;
    private PdMatixSettings _matrixSettings = PdMatixSettings.Default;
    /// <summary>
    /// Default sampling period of 10 for waveform data.
    /// </summary>
    private double _waveformSamplingPeriod = 10;
    private bool _waveformsLoaded;

    #endregion
    #region Properties

    public Dictionary<int, string> ChannelNames => _channelNames;

    public PdMatixSettings MatrixSettings
    {
        get => _matrixSettings;
        set => _matrixSettings = value;
    }

    public MatrixCollection Matrix
    {
        get => _matrix;
        set => _matrix = value;
    }
    public InterdeviceSync SyncType
    {
        get => _syncType;
        set => _syncType = value;
    }

    public Object Tag { get; set; }
    
	public DeviceVersionInfo Version { get; } = new DeviceVersionInfo();

	public Waveform Waveform { get; set; }

    public PdDeviceAttributes Attributes => _attributes;

    public double WaveformSamplingPeriod
    {
        get => _waveformSamplingPeriod;
        set => _waveformSamplingPeriod = value;
    }

    public bool WaveformsLoaded
    {
        get => _waveformsLoaded;
        set => _waveformsLoaded = value;
    }

    public FrequencyTableCollection FrequencyTables { get; set; }

    #endregion

    public PdChannelCollection()
    {
        // The matrix collection is bound to this device when it is created.
        _matrix = new MatrixCollection(this);
    }

    #region Methods

    public TransportMatrix TransportMatrixSource { get; set; }

    public override string ToString()
    {
        return ($"Enabled PD channels: {Values.Count(i => i.IsEnabled)}; Has matrix={Matrix != null}");
    }

    public MeasurementTriggerType MeasurementTrigger { get; set; }

    public MultiTypeAppendix Appendix { get; set; }

    public IEnumerator<PdChannel<T>> GetEnumerator()
    {
        return Values.GetEnumerator();
    }

    #endregion
    #region Methods
    #region IPdDevice Members

    public int MaxChannels { get; set; }
    public double PhaseShift { get; set; }
    public double? PhaseShiftCustom { get; set; }
    public double Period { get; set; }

    public PdChannel<T> GetChannel(int number)
    {
        PdChannel<T> res;
        TryGetValue(number, out res);
        return res;
    }

    /// <summary>
    /// Returns a map from each incoming channel number to its new number here. This collection
    /// needs at least one channel, since Enumerable.Max throws on an empty sequence.
    /// </summary>
    public Dictionary<int, int> Append(IPdDevice<T> pulses)
    {
		var channelsMapping = new Dictionary<int, int>();

		if (Waveform != null)
            Waveform.Init();
        if (pulses.Waveform != null)
            pulses.Waveform.Init();

        // The incoming appendix is taken over only when this device has no sync waveform item and
        // the incoming one does.
        if (Appendix == null || !Appendix.Items.Any(i => i.Type == AppendixType.SyncWaveform))
        {
            if (pulses.Appendix.Items.Any(i => i.Type == AppendixType.SyncWaveform))
                Appendix = pulses.Appendix;
        }


        // The offset is one above the highest channel number here; with channels 0 to 3 it is 4,
        // so incoming channel 1 becomes 5. For non-negative incoming numbers this keeps the
        // renumbered keys clear of existing ones.
        UInt16 max = (UInt16)(Values.Max(v => v.Number) + 1);

        foreach (var i in pulses)
        {
            // The channel itself is moved, not copied: its owner, number and pulse channel shift
            // are changed on the incoming object.
            i.Owner = this;
            foreach (var pulse in i.OfType<IChannelShift>())
            {
                pulse.PdChannelShift = max;
            }
            Int32 channel = i.Number;
            i.Number += max;
            Add(i.Number, i);
			channelsMapping.Add(channel, i.Number);
		}

		// Matrices get the same offset so they still point at their renumbered channels.
		AppendMatrix(pulses, max);

        // MaxChannels is set to the number of channels held after the append.
        MaxChannels = this.Count;

		return channelsMapping;
    }

    private void AppendMatrix(IPdDevice<T> pulses, UInt16 max)
    {
        // Any exception while shifting or adding matrices is swallowed, so matrices added before
        // it stay and the rest are dropped.
        try
        {
            foreach (var pdMatrix in pulses.Matrix.Where(m=>m.IsEnabled))
            {
                pdMatrix.Channel += max;
                Matrix.Add(pdMatrix);
            }
        }
        catch
        {
           
        }
    }

    /// <summary>
    /// Only incoming channels whose number already exists here are merged; all others are dropped.
    /// Both devices lose their waveforms.
    /// </summary>
    public void Join(IPdDevice<T> pulses, bool enabledOnly = false,bool resetShift=true, params Int32[] ignoreChannels)
    {
        if (pulses == null)
            return;

        Waveform = null;
        pulses.Waveform = null;

        if (Matrix != null && pulses.Matrix != null && Matrix.Count + pulses.Matrix.Count > 0)
            Matrix.Join(pulses.Matrix);

        foreach (var i in pulses)
        {
            if (ignoreChannels != null && ignoreChannels.Length > 0 && ignoreChannels.Contains(i.Number))
                continue;

            if (enabledOnly && !i.IsEnabled)
                continue;
            PdChannel<T> target;
            if (this.TryGetValue(i.Number, out target))
            {
                // The shift reset runs before the HF and enabled comparison below, so it also
                // applies to target channels that end up not merged.
                if(resetShift)
                    foreach (var pulse in target.OfType<IComplexPulse>())
                    {
                        pulse.AdditionalShift = 0;
                    }
                // Channels that differ in HF type or enabled state are left unmerged.
                if (target.IsHF != i.IsHF || target.IsEnabled != i.IsEnabled)
                    continue;

                target.MeasureLength += i.MeasureLength;
                // Pulse owners are reassigned only when the target channel is a PdChannel of
                // IComplexPulse; otherwise they keep their previous owner.
                PdChannel<IComplexPulse> targetChan = target as PdChannel<IComplexPulse>;
                if (targetChan != null)
                    foreach(var pulse in i.OfType<IComplexPulse>())
					{
                        pulse.Owner = targetChan;
					}

                target.AddRange(i);
                
            }
        }
	}

    /// <summary>
    /// Copies only MaxChannels, PhaseShift and Period from this device. Returns an empty collection
    /// when channel is null or no channel has that number.
    /// </summary>
    public PdChannelCollection<T> SelectChannel(IEnumerable<T> pulses, int? channel)
    {
        PdChannelCollection<T> res = new PdChannelCollection<T>
        {
            MaxChannels = MaxChannels,
            PhaseShift = PhaseShift,
            Period = Period
        };

        if (channel != null)
        {
            PdChannel<T> chan = GetChannel(channel.Value);
            if (chan != null)
            {
                if (pulses != null)
                {
                    // Copies the channel's settings into a new channel owned by the result, which
                    // then holds only the given pulses.
                    PdChannel<T> sampler = new PdChannel<T>(channel.Value, res)
                    {
                        ChannelPhase = chan.ChannelPhase,
                        Number = chan.Number,
                        IsEnabled = chan.IsEnabled,
                        Sens = chan.Sens,
                        MeasureLength = chan.MeasureLength,
                        ScaleFactor = chan.ScaleFactor,
                        ScaleBase = chan.ScaleBase,
                        IsHF = chan.IsHF,
                        RatedVoltage = chan.RatedVoltage
                    };
                    sampler.AddRange(pulses);

                    res.Add(channel.Value, sampler);
                }
                else
                {
                    // Without pulses the result shares the same channel instance rather than a
                    // copy.
                    res.Add(channel.Value, chan);
                }
            }
        }
        return res;
    }

    #endregion
    #endregion
}
