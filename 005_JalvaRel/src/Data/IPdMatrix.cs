/*
 * An accumulated partial-discharge matrix for one channel, sized Mx by My, with its items. It
 * carries summary values such as Q02mV, PDI, amplitude and energy, plus channel settings and an
 * optional FlyMap. It belongs to a MatrixCollection. Clone takes a predicate over
 * DevicePdMatrixItem and returns a new IPdMatrix.
 */
using System;
using System.Collections.Generic;
using JalvaRel.Data.CommonDataModel;

namespace JalvaRel.Data
{
    /// <summary>
    /// Матрица ЧР
    /// </summary>
    public interface IPdMatrix
    {
        TransportMatrix TransportMatrixSource { get; }

        FlyTimeMatrix FlyMap { get; }

        bool RearrangePrpdAtDisplay { get; }

        bool Reconstructed { get; }

        MatrixCollection Owner { get; }

        int Mx { get; }

        int My { get; }

        List<DevicePdMatrixItem> Items { get; }

        int Channel { get; set; }

        bool IsEnabled { get; }

        double MeasurementLenght { get; }

        bool IsHf { get; }

        MeasurementType MeasurementType { get; }

        ExpertUsage Usage { get; set; }

        double Q02mV { get; }

        double PDI { get; }

        double Amplitude { get; }

        double Energy { get; }

        double MinAmp { get; }

        double MaxAmp { get; }

        /// <summary>
        /// Unlike the measured summaries, these are writable: Sens, ChannelShift, AdditionalShift,
        /// Channel, Usage, ChannelPhaseUser, NoiseLevelUser, ActualPulseCount, Class and Threshold.
        /// </summary>
        double Sens { get; set; }

        double ChannelShift { get; set; }

        double? AdditionalShift { get; set; }

        double RatedVoltage { get; }

        double Freq { get; }

        ChannelPhase ChannelPhase { get; }

        ChannelPhase ChannelPhaseUser { get; set; }

        double? NoiseLevelUser { get; set; }

        IPdMatrix Clone(Func<DevicePdMatrixItem, bool> itemSelector);

        bool LogarithmicConversionApplied { get; }

        float? ActualPulseCount { get; set; }

        string Class { get; set; }

        ExpertThreshold Threshold { get; set; }
    }
}
