using System;
using System.IO;
using System.Linq;
using JalvaRel.Data;
using JalvaRel.Data.CommonDataModel;
using TORROZO.Conversion;
using TORROZO.Conversion.Zaltadex;
using Xunit;
using static EmbeddedRobotics.Tests.TORROZOConversion.TORROZOConversionTests;

namespace EmbeddedRobotics.Tests.TORROZOConversionZaltadex
{
    public class ZaltadexConverterTests
    {
        private static TORROZO.Conversion.Shandong.DatFile Write(IPdDevice<IComplexPulse> device, PdChannel<IComplexPulse> channel)
        {
            var bytes = DatFileConverterZaltadex.Convert(device, channel, new DeviceInfoZaltadex { TestPositionName = "T" }, Time, null);
            return DatFileParser.Parse(new MemoryStream(bytes), true);
        }

        [Fact]
        public void ConvertChoosesPrpdTevOrAcousticLayout()
        {
            var device = Device(out var channel);
            Assert.Equal(new[] { PatternType.UHF_PRPD, PatternType.UHF_PRPS }, Write(device, channel).Blocks.Select(b => b.Type));
            // An acoustic channel in mV with no matrix takes its limits from its pulses.
            var acoustic = Device(out var acChannel);
            acChannel.MeasurementType = MeasurementType.ACO_mV;
            Assert.Equal(new[] { PatternType.AC_PRPD, PatternType.AC_PRPS }, Write(acoustic, acChannel).Blocks.Select(b => b.Type));

            device.Matrix = new MatrixCollection(device);
            var matrix = new DevicePdMatrix(device.Matrix) { Channel = 0, MeasurementType = MeasurementType.dBmV, Mx = 4, My = 11, MinAmp = 0, MaxAmp = 50 };
            matrix.Items.Add(new DevicePdMatrixItem { X = 1, Y = 10, Count = 3 });
            device.Matrix.Add(matrix);
            var tev = Write(device, channel);
            Assert.Equal(PatternType.TEV_Amp, tev.Blocks.Single().Type);
            Assert.Equal(50f, FloatMarshal.ToFloat(((TEVAmplitude)tev.Blocks[0].Header).maxAmplitude));

            // Acoustic: features from the transport matrix (all counts in the top row, 40 dB), the
            // high-frequency waveform from the appendix.
            var data = new uint[8, 4];
            for (var x = 0; x < 8; x++)
                data[x, 3] = 2;
            matrix.MeasurementType = MeasurementType.ACO_dBmkV;
            matrix.TransportMatrixSource = new TransportMatrix { Header = new TransportMatrixHeader { Min = 10, Max = 40, Mx = 8, My = 4 }, Data = data };
            var waveforms = new WaveformAppendix();
            waveforms.Waveform.Add(new WaveformItem { Header = new WaveformHeader { Source = WaveformSource.AcousticHighFreq, DT = 2 }, Payload = new byte[16] });
            device.Appendix = new MultiTypeAppendix { Items = { waveforms } };
            var ac = Write(device, channel);
            Assert.Equal(new[] { PatternType.AC_Feature, PatternType.AC_Phase, PatternType.AC_Pulse, PatternType.AC_Waveform }, ac.Blocks.Select(b => b.Type));
            var feature = (ACFeaturePattern)ac.Blocks[0].Header;
            Assert.Equal(40f, FloatMarshal.ToFloat(feature.signalPeak), 3);
            Assert.Equal(40f, FloatMarshal.ToFloat(feature.signalRMS), 3);
            var wave = (ACWaveform)ac.Blocks[3].Header;
            Assert.Equal((4, 500000000L), (wave.n, wave.sampleRate));
        }
    }
}
