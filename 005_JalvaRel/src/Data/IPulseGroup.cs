/*
 * A collection of group pulses with Sum and Average waveforms, filled through Accumulate.
 * GetPulsesWithHighAmp builds a subgroup from an amplitude selector and a threshold that defaults
 * to 0.2.
 */
using System;
using System.Collections.Generic;

namespace JalvaRel.Data
{
    public interface IPulseGroup
    {
        double[] Sum { get; }

        double[] Average { get; }

        List<IGroupPulse> Items { get; }

        Type ItemType { get; }

        IPulseGroup HighAmpPulses { get; set; }

        void Accumulate(IGroupPulse pulse);

        IPulseGroup GetPulsesWithHighAmp(Func<IGroupPulse, double> unipolarAmpSelector, double threshold = 0.2);

        object Source { get; }

        double Dt { get; }
    }
}
