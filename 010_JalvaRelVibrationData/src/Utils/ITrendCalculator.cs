using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalvaRel.Vibration.Data.Utils
{
    /// <summary>
    /// Interface for trend calculator being used to obtain the time by known trend value
    /// </summary>
    public interface ITrendCalculator
    {
        /// <summary>
        /// Async init with new values table that calculator should use for interpolation
        /// </summary>
        /// <param name="values">Table of pairs [value, time]</param>
        Task InitAsync(List<IVTrendValue> values);

        /// <summary>
        /// Odtain the time by value from the table of pairs [value, time] using the interpolation algorith implemented by calulator
        /// </summary>
        /// <param name="value">Value to search</param>
        /// <returns>The time interpolated</returns>
        DateTime? GetTimeByValue(double value);
    }
}
