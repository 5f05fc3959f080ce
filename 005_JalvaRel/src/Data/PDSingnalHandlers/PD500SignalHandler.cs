/*
 * Turns SPDS transport-matrix bytes into PD setup summaries and into a channel collection that
 * holds phase-resolved matrices, PRPS pulses, reflectogram waveforms and audio. GetSignals and
 * FromDataBlocks parse either the header or the first TransportMatrix block and pass the result to
 * FromTransportMatrix. That method splits the group with ParseMultichannel and builds one channel
 * and one matrix for each sub-matrix. The DataType byte of each sub-matrix decides its channel
 * index, units, scale base and usage. For AE data the static LinearScaleForAcoustic flag makes
 * amplitudes pass through StandardUnitConverter.ConvertDBuVToMv. AddPrps and PRPSPulse turn PRPS
 * appendix items into pulses with amplitude, phase and arrival time.
 */
using JalvaRel.Data.CommonDataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.Data.PDSingnalHandlers
{
    /// <summary>
    /// Holds no instance state, so every call depends only on its arguments and the
    /// LinearScaleForAcoustic display flag.
    /// </summary>
    public class SPDSSignalHandler : IDeviceSignalHandler<IComplexPulse>, IPdSetupInfoResolver<IComplexPulse>, IDeviceSignalHandlerDataBlock<IComplexPulse>
    {
        /// <summary>
        /// Byte codes read from each sub-matrix header's DataType. Codes with no case of their own,
        /// None included, fall into the default branches: GetMeasurementType reports them as UHF
        /// and GetChannelNumber uses the header channel.
        /// </summary>
        public enum SPDSMeasurementType : byte 
        {
            UHF = 0x00,
            HF = 0x01,
            AC = 0x02,
            TEV1 = 0x03,
            TEV2 = 0x04,
            TEV3 = 0x05,
            AE = 0x06,
            None = 0xFF
        }

        /// <summary>
        /// False because both GetPdSetupInfo and GetSignals work from the header alone and never
        /// read the setup argument.
        /// </summary>
        public bool SetupNeeded => false;
        public string Type => "SPDS";

        /// <summary>
        /// Returns null for a null header. Otherwise every per-channel array has four slots, and a
        /// slot that no sub-matrix fills stays false or 0. The 20 is passed in the position the
        /// other handlers use for the trend value.
        /// </summary>
        public PdSetupInfo GetPdSetupInfo(byte[] header, byte[] setup)
        {
            if (header == null)
                return null;

            var tm = TransportMatrix.Parse(header);
            var res = new PdSetupInfo(
                new bool[4],
                new double[4],
                20,
                new ushort[4],
                new double[4],
                new double[4])
            {
                PDIJump = new double[4],
                Q02Jump = new double[4]
            };
            // Each sub-matrix writes into the slot chosen by GetChannelNumber, so that index must
            // fall in 0..3. When two sub-matrices map to the same slot, the later one overwrites
            // the earlier.
            var parsed = TransportMatrix.ParseMultichannel(tm);
            foreach (var item in parsed)
            {
                // The defaults are source 1 and multiplier 1. HF switches to source 0 and a
                // multiplier of 1000, so a Q02 of 0.05 gives a SourceAmp of 50. AE only converts
                // Q02, and only when the acoustic linear-scale flag is set.
                bool isMicros = false;
                ushort src = 1;
                double mult = 1;
                switch ((SPDSMeasurementType)item.Header.DataType)
                {
                    case SPDSMeasurementType.HF:
                        src = 0;
                        mult = 1000.0;
                        break;
                    case SPDSMeasurementType.AE:
                        isMicros = InvaConstants.Display.LinearScaleForAcoustic;
                        break;
                }
                var chIndex = GetChannelNumber(item);
                var q02 = isMicros ? StandardUnitConverter.ConvertDBuVToMv(item.Header.Q02) : item.Header.Q02;
                res.IsEnabled[chIndex] = true;
                res.PdiTrend[chIndex] = 0.0;
                res.PDSource[chIndex] = src;
                res.Q02[chIndex] = q02;
                res.SourceAmp[chIndex] = q02 * mult;
                res.Energy[chIndex] = 0.0;
                res.PDIJump[chIndex] = 0;
                res.Q02Jump[chIndex] = 0;
            }
            return res;
        }

        /// <summary>
        /// Reads nothing but the header, and always asks FromTransportMatrix to parse appendices.
        /// </summary>
        public IPdDevice<IComplexPulse> GetSignals(byte[] header, List<byte[]> pdPulseBlockData, byte[] setup, byte[] sourceData, byte[] matrix, List<SignalHandlerDataBlock> otherBlocks)
        {
            if (header == null)
                return null;

            return FromTransportMatrix(TransportMatrix.Parse(header), true);
        }

        /// <summary>
        /// Only the first block of type TransportMatrix is used and any others are ignored. With no
        /// such block the result is null.
        /// </summary>
        public IPdDevice<IComplexPulse> FromDataBlocks(IEnumerable<IDataBlock> dataBlocks)
        {
            var tmBlock = dataBlocks.FirstOrDefault(b => b.Type == DataBlockType.TransportMatrix);
            if (tmBlock == null)
                return null;
            return FromTransportMatrix(TransportMatrix.Parse(tmBlock.GetData()), true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            var res = minScale + ((value - min) / (max - min)) * (maxScale - minScale);
            if (double.IsNaN(res) || double.IsInfinity(res))
                return minScale;
            if (res < minScale)
                return minScale;
            if (res > maxScale)
                return maxScale;
            return res;
        }

        /// <summary>
        /// Matches the per-type units that FromTransportMatrix assigns. UHF, None and unknown codes
        /// all fall to UHF.
        /// </summary>
        private static MeasurementType GetMeasurementType(byte value)
        {
            switch ((SPDSMeasurementType)value)
            {
                case SPDSMeasurementType.HF:
                    return MeasurementType.HF;
                case SPDSMeasurementType.TEV1:
                case SPDSMeasurementType.TEV2:
                case SPDSMeasurementType.TEV3:
                    return MeasurementType.dBmV;
                case SPDSMeasurementType.AC:
                    return MeasurementType.ACO_dBmkV;
                case SPDSMeasurementType.AE:
                    return InvaConstants.Display.LinearScaleForAcoustic ? MeasurementType.ACO_mV : MeasurementType.ACO_dBmkV;
                default:
                    return MeasurementType.UHF;
            }
        }

        /// <summary>
        /// The three TEV types get the fixed indices 1, 2 and 3 whatever their header channel says.
        /// Every other type uses the header Channel cast to int.
        /// </summary>
        private static int GetChannelNumber(TransportMatrix source)
        {
            var channel = (int)source.Header.Channel;
            switch ((SPDSMeasurementType)source.Header.DataType)
            {
                case SPDSMeasurementType.HF:
                    return channel;
                case SPDSMeasurementType.TEV1:
                    return 1;
                case SPDSMeasurementType.TEV2:
                    return 2;
                case SPDSMeasurementType.TEV3:
                    return 3;
                case SPDSMeasurementType.AC:
                    return channel;
                case SPDSMeasurementType.AE:
                    return channel;
                default:
                    return channel;
            }
        }

        public static IPdDevice<IComplexPulse> FromTransportMatrix(TransportMatrix singleOrGroup, bool parseAppendix = false)
        {
            // Period starts from the group header, but each sub-matrix overwrites it with its own
            // frequency, so the last one processed wins. MaxChannels is fixed at 1.
            var chCollection = new PdChannelCollection<IComplexPulse>
            {
                MaxChannels = 1,
                Period = 1 / singleOrGroup.Header.Freq,
                TransportMatrixSource = singleOrGroup
            };
            // This matrix collection starts empty. The check after each channel is added replaces
            // it while it is still empty, and the replacement carries that sub-matrix's frequency.
            chCollection.Matrix = new MatrixCollection(chCollection);
            chCollection.Version.Q02CalculationVersion = 1;

            var parsed = TransportMatrix.ParseMultichannel(singleOrGroup);
            foreach (var item in parsed)
            {
                chCollection.Period = 1 / item.Header.Freq;
                var channelIndex = GetChannelNumber(item);
                // ScaleBase is the lower of the header Min and -80, so a Min of -60 gives -80 and
                // a Min of -95 gives -95. Only UHF and unknown types keep this value, because
                // every other case below resets it to 0.
                var channel = new PdChannel<IComplexPulse>(channelIndex, chCollection)
                {
                    IsEnabled = true,
                    IsHF = false,
                    ChannelPhase = ChannelPhase.A,
                    ScaleBase = Math.Min(item.Header.Min, -80),
                    ScaleFactor = 1,
                    RatedVoltage = 110,
                    MeasurementType = GetMeasurementType(item.Header.DataType),
                };
                // This flag is true only for AE data with the linear acoustic flag set. It
                // controls the mV conversion of PRPS amplitudes, of the matrix header values and
                // of the matrix cells.
                bool linearImpulseScale = false;
                ExpertUsage usage = ExpertUsage.UHF;
                switch ((SPDSMeasurementType)item.Header.DataType)
                {
                    case SPDSMeasurementType.HF:
                        channel.IsHF = true;
                        channel.ScaleBase = 0;
                        channel.MeasurementType = MeasurementType.HF;
                        usage = ExpertUsage.HF;
                        break;
                    case SPDSMeasurementType.TEV1:
                    case SPDSMeasurementType.TEV2:
                    case SPDSMeasurementType.TEV3:
                        channel.ScaleBase = 0;
                        channel.MeasurementType = MeasurementType.dBmV;
                        usage = ExpertUsage.TEV;
                        break;
                    case SPDSMeasurementType.AC:
                        channel.ScaleBase = 0;
                        channel.MeasurementType = MeasurementType.ACO_dBmkV;
                        usage = ExpertUsage.AA;
                        break;
                    case SPDSMeasurementType.AE:
                        if (InvaConstants.Display.LinearScaleForAcoustic)
                        {
                            channel.ScaleBase = 0;
                            channel.MeasurementType = MeasurementType.ACO_mV;
                            linearImpulseScale = true;
                            usage = ExpertUsage.AE;
                        }
                        else
                        {
                            channel.ScaleBase = 0;
                            channel.MeasurementType = MeasurementType.ACO_dBmkV;
                            usage = ExpertUsage.AA;
                        }
                        break;
                }

                WaveformAppendix waveformItem = null;
                FlyMapAppendix flyItem = null;
                
                // Any exception raised while parsing is caught, so the channel is still built.
                // Pulses already added and any waveform or fly map already picked up are kept.
                if (parseAppendix && item.Appendix != null)
                {
                    try
                    {
                        switch (item.Header.AppendixType)
                        {
                            case AppendixType.Prps:
                                {
                                    var prps = PrpsAppendix.Parse(item.Appendix);
                                    AddPrps(item, channel, linearImpulseScale, prps);
                                }
                                break;
                            case AppendixType.PrpsAndWaveform:
                                {
                                    var prpsAndWave = PrpsAndWaveformAppendix.Parse(item.Appendix);
                                    AddPrps(item, channel, linearImpulseScale, prpsAndWave.Prps);
                                    waveformItem = prpsAndWave.Waveform;
                                }
                                break;
                            case AppendixType.Waveform:
                                {
                                    waveformItem = WaveformAppendix.Parse(item.Appendix);
                                }
                                break;
                            case AppendixType.MultiAppendix:
                                {
                                    // The multi-appendix is stored on the whole collection, so
                                    // each sub-matrix that carries one replaces the previous
                                    // value. Every PRPS item adds pulses to the same channel,
                                    // while the last waveform and the last fly map are the ones
                                    // kept.
                                    var multi = MultiTypeAppendix.Parse(item.Appendix);
                                    chCollection.Appendix = multi;
                                    foreach (var i in multi.Items)
                                        switch (i)
                                        {
                                            case PrpsAppendix prpsItem:
                                                AddPrps(item, channel, linearImpulseScale, prpsItem);
                                                break;
                                            case WaveformAppendix wfItem:
                                                waveformItem = wfItem;
                                                break;
                                            case FlyMapAppendix flyMapAppendix:
                                                flyItem = flyMapAppendix;
                                                break;
                                        }
                                }
                                break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Only TDR waveforms become reflectogram items. If none is present, the
                // Reflectogram object is created but stays empty. Dt and the range parameters are
                // overwritten by each TDR item, so the last one wins.
                if (waveformItem != null && waveformItem.Waveform.Count > 0)
                {
                    channel.Reflectogram = new RfmData { CanAccumulate = false };
                    foreach (var waveItem in waveformItem.Waveform.Where(i => i.Header.Source == WaveformSource.TDR))
                    {
                        channel.Reflectogram.Dt = waveItem.Header.DT;
                        var delta = new RfmDataItem(channel.Reflectogram)
                        {
                            Polarity = RfmDataItem.RfmPolarity.Any,
                            Type = RfmDataItem.RfmType.PdExpert,
                            Signal = waveItem.AsDouble(),
                            AverageCount = waveItem.Header.AverageCount,
                            Phase = Scale(waveItem.Header.PhaseWindow, 0, 255, 0, 360)
                        };
                        
                        switch (waveItem.Header.Role)
                        {
                            case WaveformRole.Master:
                            case WaveformRole.Slave:
                                // The sync group ID comes from the first Master or Slave item and
                                // is not changed afterwards. The trigger offset adds
                                // TimestampGroup times DT, so an offset of 100 with group 3 and DT
                                // 8 becomes 124.
                                if (!channel.Reflectogram.SyncGroupId.HasValue)
                                {
                                    channel.Reflectogram.SyncGroupId = waveItem.Header.SyncSensorGroupId;
                                }
                                delta.TriggerTime = new DateTime(waveItem.Header.TimestampTicks);
                                delta.TriggerOffsetNS = waveItem.Header.TriggerOffsetNS;
                                delta.TriggerOffsetNS += (waveItem.Header.TimestampGroup * waveItem.Header.DT);
                                break;
                        }

                        if (waveItem.Header.Role == WaveformRole.MasterSeparateDataset)
                        {
                            channel.Reflectogram.IsWaveformMaster = true;
                        }

                        // The negative amplitude range negates the actual min and max. Both phase
                        // ranges use the same min and max.
                        channel.Reflectogram.Parameters.AmpRangeNegative = new RfmDataRegParams.Range(-waveItem.Header.ActualAmpMin, -waveItem.Header.ActualAmpMax);
                        channel.Reflectogram.Parameters.AmpRangePositive = new RfmDataRegParams.Range(waveItem.Header.ActualAmpMin, waveItem.Header.ActualAmpMax);
                        channel.Reflectogram.Parameters.PhaseRangeNegative = new RfmDataRegParams.Range(waveItem.Header.ActualPhaseMin, waveItem.Header.ActualPhaseMax);
                        channel.Reflectogram.Parameters.PhaseRangePositive = new RfmDataRegParams.Range(waveItem.Header.ActualPhaseMin, waveItem.Header.ActualPhaseMax);

                        channel.Reflectogram.Items.Add(delta);
                    }

                    // Only the first acoustic waveform is used. Its payload is copied as 16-bit
                    // samples, and the rate is 1/DT converted to an int, so a DT of 1/48000 gives
                    // 48000.
                    var audioWF = waveformItem.Waveform.FirstOrDefault(v => v.Header.Source == WaveformSource.Acoustic);
                    if (audioWF != null)
                    {
                        channel.Audio = new AudioPD
                        {
                            Freq = Convert.ToInt32(1.0f / audioWF.Header.DT),
                            Samples = new short[audioWF.Payload.Length / 2]
                        };
                        Buffer.BlockCopy(audioWF.Payload, 0, channel.Audio.Samples, 0, audioWF.Payload.Length);
                    }
                }

                chCollection.Add(channelIndex, channel);
                // The collection is rebuilt only while it has no matrices. Once a matrix has been
                // added, later sub-matrices share the first frequency.
                if (chCollection.Matrix == null || chCollection.Matrix.Count == 0)
                {
                    chCollection.Matrix = new MatrixCollection(chCollection)
                    {
                        Frequency = item.Header.Freq
                    };
                }
                // MeasurementLenght is the header Duration rounded to the nearest whole number.
                var matrix = new DevicePdMatrix(chCollection.Matrix)
                {
                    TransportMatrixSource = item,
                    RearrangePrpdAtDisplay = true,
                    ChannelPhase = ChannelPhase.A,
                    RatedVoltage = 110,
                    Freq = item.Header.Freq,
                    IsEnabled = true,
                    Channel = channelIndex,
                    MeasurementLenght = Math.Round(item.Header.Duration)
                };

                // Amplitude and Q02mV start from the same header Q02. Min and max are converted
                // the same way when linear scaling is on.
                matrix.Amplitude = linearImpulseScale ? StandardUnitConverter.ConvertDBuVToMv(item.Header.Q02) : item.Header.Q02;
                matrix.Q02mV = linearImpulseScale ? StandardUnitConverter.ConvertDBuVToMv(item.Header.Q02) : item.Header.Q02;
                matrix.Energy = item.Header.PDI;
                matrix.IsHf = channel.IsHF;
                matrix.PDI = item.Header.PDI;
                matrix.MaxAmp = linearImpulseScale ? StandardUnitConverter.ConvertDBuVToMv(item.Header.Max) : item.Header.Max;
                matrix.MinAmp = linearImpulseScale ? StandardUnitConverter.ConvertDBuVToMv(item.Header.Min) : item.Header.Min;
                matrix.Mx = item.Header.Mx;
                matrix.My = item.Header.My;
                matrix.MeasurementType = GetMeasurementType(item.Header.DataType);
                matrix.Usage = usage;
                matrix.ActualPulseCount = item.Header.Count;
                matrix.FlyMap = flyItem?.Matrix;
                // The non-short-circuit & evaluates both sides, but with two booleans the result
                // is the same as &&. AmpConvertion is set only for linear-scaled AE data that has
                // a fly map.
                if (matrix.FlyMap != null & linearImpulseScale)
                {
                    matrix.FlyMap.AmpConvertion = linearImpulseScale;
                }


                var data = item.Data;
                switch ((SPDSMeasurementType)item.Header.DataType)
                {
                    // HF replaces the header-based Q02mV and Amplitude with Q02 times 1000, so
                    // 0.02 becomes 20. It then runs the bipolar logarithmic conversion over the
                    // cell data and marks the matrix as converted.
                    case SPDSMeasurementType.HF:
                        matrix.Q02mV = item.Header.Q02 * 1000;
                        matrix.Amplitude = matrix.Q02mV;

                        double hfmin, hfmax;
                        CommonPRPDUtils.LogarithmicConversionBipolar(data, item.Header.Min, item.Header.Max, out hfmin, out hfmax, 0.00025);

                        matrix.LogarithmicConversionApplied = true;

                        break;
                    case SPDSMeasurementType.AE:
                        // AE zeroes Energy and PDI and clears the HF flags on both the matrix and
                        // the channel.
                        matrix.Energy = 0;
                        matrix.PDI = 0;
                        matrix.IsHf = false;
                        channel.IsHF = false;
                        break;
                }

                // With linear scaling the cells are replaced by the dB-to-mV converted copy. The
                // new bounds then replace the MinAmp and MaxAmp set earlier from the header.
                if (linearImpulseScale)
                {
                    data = CommonPRPDUtils.LogarithmicConversionFromLog(data, item.Header.Min, item.Header.Max, StandardUnitConverter.ConvertDBuVToMvUnchecked,
                        StandardUnitConverter.ConvertMvToDBuVUnchecked, out double newMin, out double newMax);
                    matrix.LogarithmicConversionApplied = true;
                    // Only non-zero cells become items, and their X and Y are the cell indices.
                    // Each count is cast to int, which drops any fractional part.
                    for (var mx = 0; mx < item.Header.Mx; mx++)
                    {
                        for (var my = 0; my < item.Header.My; my++)
                        {
                            if (data[mx, my] != 0)
                            {
                                matrix.Items.Add(new DevicePdMatrixItem
                                {
                                    Count = (int)data[mx, my],
                                    X = mx,
                                    Y = my
                                });
                            }
                        }
                    }

                    matrix.MinAmp = newMin;
                    matrix.MaxAmp = newMax;

                }
                else
                {
                    // Same cell extraction as the linear branch, but over the unconverted data.
                    for (var mx = 0; mx < item.Header.Mx; mx++)
                    {
                        for (var my = 0; my < item.Header.My; my++)
                        {
                            if (data[mx, my] != 0)
                            {
                                matrix.Items.Add(new DevicePdMatrixItem
                                {
                                    Count = (int)data[mx, my],
                                    X = mx,
                                    Y = my
                                });
                            }
                        }
                    }
                }

                // A matrix whose rounded duration is negative is built but not added to the
                // collection.
                if (matrix.MeasurementLenght >= 0)
                {
                    chCollection.Matrix.Add(matrix);
                }

                // Reapplies the type from the DataType byte. For every listed type this gives the
                // same values the switch above set.
                matrix.MeasurementType = GetMeasurementType(item.Header.DataType);
                channel.MeasurementType = GetMeasurementType(item.Header.DataType);
            }
            return chCollection;
        }

        private static void AddPrps(TransportMatrix source, PdChannel<IComplexPulse> channel, bool convert, PrpsAppendix prps)
        {
            // Example with a Freq of 50: periodMs is 2e7 and degreeMs is about 55555.6. A pulse at
            // cycle 2 and phase 90 then arrives at (4e7 + 5e6) / 1e6 = 45.
            var periodMs = 1.0 / source.Header.Freq * 1E9;
            var degreeMs = periodMs / 360;

            // MeasureLength is the cycle count divided by the frequency, so 100 cycles at 50 gives
            // 2. ActualPulseCount is the pulse count per that length, so 400 pulses give 200.
            channel.MeasureLength = prps.Header.MaxCycle / source.Header.Freq;
            channel.ActualPulseCount = (float)(prps.Header.ActualPulseCount / channel.MeasureLength);
            
            // A header PhaseResolution of 0 falls back to 127 steps.
            int phaseResolution = 127;
            if (prps.Header.PhaseResolution > 0)
                phaseResolution = prps.Header.PhaseResolution;
            foreach (var i in prps.Items)
            {
                var pulse = new PRPSPulse
                {
                    Owner = channel,
                    ActualAmplitude = Scale(i.Amp, Int16.MinValue, Int16.MaxValue, prps.Header.MinAmp, prps.Header.MaxAmp),
                    Phase = Scale(i.Phase, 0, phaseResolution, 0, 360)
                };
                if (convert)
                {
                    pulse.ActualAmplitude = StandardUnitConverter.ConvertDBuVToMv(pulse.ActualAmplitude);
                }
                // This reads the Phase getter, so it uses the value after ShiftPhase has applied
                // AdditionalShift.
                pulse.ActualTimeOfArrival = ((i.Cycle * periodMs) + (pulse.Phase * degreeMs)) / 1000000.0;
                channel.Add(pulse);
            }
        }
    }

    /// <summary>
    /// Pulse built from PRPS appendix items. Polarity, frequencies, delays and duration are fixed
    /// at zero and PDChannel is fixed at 1. Only amplitude, phase, arrival time, owner and filter
    /// state carry data.
    /// </summary>
    class PRPSPulse : IComplexPulse
    {
        public ushort Polarity => 0;

        public ushort PDChannel => 1;

        public float PosFreq => 0;

        public float NegFreq => 0;

        public float TimeDelay => 0;

        public float Duration => 0;

        public ushort TriggerDelayHF => 0;

        public ushort TriggerDelayUHF => 0;

        public double TimeOfArrival => ActualTimeOfArrival;

        public IPdChannel<IComplexPulse> Owner { get; set; }

        public double ActualAmplitude { get; set; }

        public double AdditionalShift
        {
            get => _additionalShift;
            set => _additionalShift = value;
        }
        public double Phase
        {
            // The setter stores the raw phase. The getter returns it passed through
            // ComplexPulseTools.ShiftPhase together with AdditionalShift.
            get => ComplexPulseTools.ShiftPhase(this, _phase, _additionalShift);
            set => _phase = value;
        }


        public double ActualTimeOfArrival { get; set; }

        public FilterState FilterState
        {
            // Undefined is never reported: the first read turns it into Native.
            get
            {
                if (_filterState == FilterState.Undefined)
                    _filterState = FilterState.Native;
                return _filterState;
            }
            set => _filterState = value;
        }
        /// <summary>
        /// Starts as Native, so Undefined is seen only if it is assigned explicitly.
        /// </summary>
        FilterState _filterState = FilterState.Native;

        private double _additionalShift;
        private double _phase;
    }
}
