/*
 * A single timestamped reading with a numeric value and an integer state.
 */
using System;

namespace JalvaRel.Data
{
    public interface ISignalValue
    {
        int State { get; }

        DateTime Time { get; }

        double Value { get; }
    }
}
