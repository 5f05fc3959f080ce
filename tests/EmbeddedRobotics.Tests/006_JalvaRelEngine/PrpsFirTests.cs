using System.Collections.Generic;
using System.Linq;
using JalvaRel.Engine.Fir;
using JalvaRel.Engine.Prps;
using Xunit;

namespace EmbeddedRobotics.Tests.Engine
{
    public class PrpsFirTests
    {
        // (amplitude, phase in degrees, running cycle number)
        static void Append(PRPSBufferOnline b, int part, int cycles, bool bipolar, params (float A, float P, int C)[] pulses) =>
            b.Append(cycles, 50f, part, pulses.ToList(), p => p.A, p => p.P, p => p.C, bipolar);

        static int Total(PRPDBufferOnlineItem prpd) => prpd.PRPD.Cast<ushort>().Sum(v => v);

        [Fact]
        public void PrpsBuffer_PlacesPulsesInTheirPartsCycleAndKeepsThePeak()
        {
            var b = new PRPSBufferOnline(100, 64) { Seconds = 2 };
            // part 2 of 2 cycles holds cycles 4 and 5; cycle 7 belongs to another part
            Append(b, 2, 2, true, (3f, 90f, 4), (-5f, 91f, 4), (1f, 359.9f, 5), (9f, 10f, 7));
            Append(b, 3, 2, false, (3f, 90f, 6), (-5f, 91f, 6));

            var item = b.Get(false, 1000);
            Assert.Equal(4, item.Cycles.Count);
            Assert.Equal(-5f, item.Cycles[0][25]); // bipolar: largest magnitude
            Assert.Equal(1f, item.Cycles[1][99]);
            Assert.True(float.IsNaN(item.Cycles[1][25]));
            Assert.Equal(3f, item.Cycles[2][25]);  // unipolar: largest value
            Assert.Equal(5, Total(item.Prpd));
            Assert.Empty(b.Get(false).Cycles);     // handed out once
        }

        [Fact]
        public void PrpsBuffer_RingHoldsSecondsOfCyclesAndGetHandsOutAtMostMaxCycles()
        {
            var b = new PRPSBufferOnline(10, 8) { Seconds = 0.1 }; // 5 cycles at 50 Hz
            for (var part = 0; part < 4; part++)
                Append(b, part, 2, false, (1f, 0f, part * 2), (1f, 0f, part * 2 + 1));

            var first = b.Get(false, 3);
            Assert.Equal(3, first.Cycles.Count);
            Assert.Equal(5, first.CycleCount);
            Assert.Equal(5, Total(first.Prpd));
            Assert.Equal(2, b.Get(false, 1000).Cycles.Count);
            b.Clear();
            Assert.Equal(0, Total(b.Get(false).Prpd));
        }

        [Fact]
        public void PrpsBuffer_RangeIsWidenedFixedOrSymmetric()
        {
            var b = new PRPSBufferOnline(10, 8);
            Append(b, 0, 1, true, (-3f, 0f, 0), (8f, 0f, 0));
            b.Prpd.ForcedMin = 0;
            b.Prpd.ForcedMax = 5;

            b.Prpd.CheckForcedMinMax = true;
            var auto = b.Get(false);
            Assert.Equal((-3f, 8f), (auto.Min, auto.Max));
            var sym = b.Get(true);
            Assert.Equal((-8f, 8f), (sym.Prpd.Min, sym.Prpd.Max));

            b.Prpd.CheckForcedMinMax = false;
            var fix = b.Get(false).Prpd;
            Assert.Equal((0f, 5f), (fix.Min, fix.Max));
            Assert.Equal(1, fix.PRPD[0, 0]);   // below the range: bottom row
            Assert.Equal(1, fix.PRPD[0, 7]);   // above: top row
        }

        [Fact]
        public void FirSettings_MarkChangesOfTheTypeAndNameTheBand()
        {
            var fir = new FirFilterSettings { CutoffLow = 40000, CutoffHigh = 120000 };
            fir.HasChanges = false;
            fir.Type.Value = FirType.BandPass;
            Assert.True(fir.HasChanges);
            Assert.Equal("BandPass 40-120 kHz", fir.GetName());
            fir.Type.Value = FirType.LowPass;
            Assert.Equal("LowPass 120 kHz", fir.GetName());
            fir.Type.Value = FirType.HighPass;
            Assert.Equal("HighPass 40 kHz", fir.GetName());
        }
    }
}
