using System;
using System.IO;
using JalvaRel.Wdm;
using Xunit;

namespace EmbeddedRobotics.Tests.JalvaRelWdm
{
    public class WaveformDataTests
    {
        static void Header(BinaryWriter w, uint count, WFTK_Waveform_SampleType type, float factor)
        {
            w.Write(count); w.Write((byte)type); w.Write((byte)0); w.Write((byte)0);
            w.Write(factor); w.Write(1000000UL); w.Write(7); w.Write(new byte[32]);
        }

        [Fact]
        public void ParsesScaledInt16AndFloatWaveformsInSequence()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            Header(w, 2, WFTK_Waveform_SampleType.WFTK_Waveform_SampleType_int16_t, 0.5f);
            w.Write((short)200); w.Write((short)-100);
            Header(w, 1, WFTK_Waveform_SampleType.WFTK_Waveform_SampleType_float, 2f);
            w.Write(1.25f);
            Header(w, 3, WFTK_Waveform_SampleType.WFTK_Waveform_SampleType_float, 1f);
            w.Write(1f);
            ms.Position = 0;

            var first = WaveformData.Parse(ms);
            Assert.Equal(new[] { 100.0, -50.0 }, first.Samples);
            Assert.Equal(1000000UL, first.Header.SamplingRate);
            Assert.Equal(new[] { 2.5 }, WaveformData.Parse(ms).Samples);
            Assert.Null(WaveformData.Parse(ms));
        }
    }
}
