using System;

namespace JalvaRel.Vibration.Data
{
    /// <summary>
    /// Interface to be implemented by any value, that could be used to interpolate time by value from teh table of pairs [value, time]. 
    /// </summary>
    public interface IVTrendValue
    {
        /// <summary>
        /// Value
        /// </summary>
        double Value { get; }
        /// <summary>
        /// Time
        /// </summary>
        DateTime Time { get; }
    }
}
