/*
 * Exposes a pulse's raw samples as a settable list of ADCPoint.
 */
using System.Collections.Generic;

namespace JalvaRel.Data
{
    public interface IPulseSource
    {
        List<ADCPoint> Points { get; set; }
    }
}
