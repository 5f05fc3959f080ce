/*
 * One channel's samples at sample rate Freq, plus the Spectrum and SpectrumStep that
 * ViBlockMath.Process fills in.
 */
using JalvaRel.BLE.Mapping;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    public class ViBlockSignal
    {
        public byte Channel { get; set; }
        public double Freq { get; set; } = 3200;
        public double[] SourceSignal { get; set; }

        public double[] Spectrum { get; set; }
        public double SpectrumStep { get; set; } = 1.5632633121641426;
    }
}
