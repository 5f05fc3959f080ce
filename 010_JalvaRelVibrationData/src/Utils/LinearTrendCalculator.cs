/*
 * Fits a model to trend values against time and inverts it, answering when a given value will be
 * reached. Init takes the earliest sample time as the origin and hands ASqr a two-row table:
 * values in row 0 and day offsets from the origin in row 1. GetTimeByValue turns ASqr.Fi's result
 * back into a date by adding it as days to that origin. InitAsync must finish before
 * GetTimeByValue gives anything but null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using netExtensionLib.Asqr;

namespace JalvaRel.Vibration.Data.Utils
{
    public class LinearTrendCalculator : ITrendCalculator
    {
        private ASqr Asqr { get; set; }

        private DateTime Min { get; set; }

        public async Task InitAsync(List<IVTrendValue> values)
        {
            await Task.Run(() => Init(values));
        }

        public DateTime? GetTimeByValue(double value)
        {
            if (Asqr == null)
                return null;

            var t = Asqr.Fi(value);

            return Min.AddDays(t);
        }

        private static ASqr GetA(List<IVTrendValue> items, DateTime min)
        {
            var data = new double[2, items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                data[0, i] = items[i].Value;
                data[1, i] = (items[i].Time - min).TotalDays;
            }

            return new ASqr(data, items.Count, 1, 1, 1, 2);
        }

        private void Init(List<IVTrendValue> values)
        {
            // An empty list makes Min throw, and InitAsync passes that exception on to the
            // awaiting caller.
            Min = values.Min(v => v.Time);
            var max = values.Max(v => v.Time);

            var dt = (max - Min).TotalDays;

            // A span under 7 days clears Asqr, so GetTimeByValue returns null.
            if (dt < 7)
            {
                Asqr = null;
                return;
            }

            Asqr = GetA(values, Min);
        }
    }
}
