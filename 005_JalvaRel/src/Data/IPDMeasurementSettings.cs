/*
 * Minimal measurement settings: the measurement time and a frequency value.
 */
using System;

namespace JalvaRel.Data
{
    public interface IPDMeasurementSettings
    {
        DateTime Time { get; }

        double Frequency { get; }
    }
}
