using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Ionic.Zlib;
using JalvaRel.Data;
using JalvaRel.Data.CommonDataModel;
using TORROZO.Conversion;
using TORROZO.Conversion.Lorviza;
using TORROZO.Conversion.Shandong;
using Xunit;

namespace EmbeddedRobotics.Tests.TORROZOConversion
{
    public class TORROZOConversionTests
    {
        internal static readonly DateTime Time = new DateTime(2024, 3, 4, 5, 6, 7, 89);

        internal static PdChannelCollection<IComplexPulse> Device(out PdChannel<IComplexPulse> channel)
        {
            var device = new PdChannelCollection<IComplexPulse> { Period = 0.02 };
            channel = new PdChannel<IComplexPulse>(0, device) { MeasureLength = 1, IsEnabled = true };
            for (var i = 0; i < 40; i++)
                channel.Add(new RelativePulseGroup { Phase = i * 9, ActualAmplitude = -70 + i, ActualTimeOfArrival = i * 10 });
            channel.Add(new RelativePulseGroup { Phase = 10, ActualAmplitude = -20, FilterState = FilterState.Block });
            device.Add(0, channel);
            return device;
        }

        private static readonly UserCodeICU Sys = new UserCodeICU { DeviceManufacturer = "M", DeviceModel = "PD", DeviceFirmwareVersion = "1.2.3.4", StandardVersion = "1.0.0.0", SubstationName = "Sub" };
        private static readonly LogicalNode Node = new LogicalNode { TestPositionCode = "P1", TestPositionName = "Point 1" };

        [Fact]
        public void ConvertPrpdWithSyncWaveformIsReadBackByDatFileParser()
        {
            var device = Device(out var channel);
            var appendix = new WaveformAppendixSync();
            appendix.Waveform.Add(new WaveformItem { Header = new WaveformHeader { DT = 1e-6f }, Payload = new byte[] { 1, 0, 2, 0 } });
            device.Appendix = new MultiTypeAppendix { Items = { appendix } };

            var bytes = DatFileConverter.ConvertPRPD(device, channel, Sys, Node, Time, new Dictionary<PDType, byte> { [PDType.corona] = 80 });
            var file = DatFileParser.Parse(new MemoryStream(bytes), true);

            Assert.Equal(bytes.Length, BitConverter.ToInt32(bytes, 0));
            Assert.Equal(50f, FloatMarshal.ToFloat(file.Header.frequency));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, file.Header.deviceFirmwareVersion);
            Assert.Equal(20240304050607089, file.Header.fileGenerationTime);
            Assert.Equal(new[] { PatternType.UHF_PRPD, PatternType.UHF_PRPS, (PatternType)0x90 }, file.Blocks.Select(b => b.Type));

            var prpd = (PRPD_PRPS)file.Blocks[0].Header;
            Assert.Equal(80, prpd.PDTypeProbability[(int)PDType.corona]);
            Assert.Equal("Point 1", Encoding.Unicode.GetString(prpd.testPositionName).TrimEnd('\0'));
            var counts = DatFileBlock.Parse(prpd.m, prpd.n, file.Blocks[0].Data, (TORROZO.Conversion.DataType)prpd.dataType);
            Assert.Equal(40, counts.Cast<double>().Sum());

            var prps = (PRPD_PRPS)file.Blocks[1].Header;
            Assert.Equal(50, prps.p);
            Assert.Equal(appendix.ToArray(), ZlibStream.UncompressBuffer(file.Blocks[2].Data));
            Assert.Equal(USER_DATA_Type.CompressedSuncWaveform, ((USER_DATA)file.Blocks[2].Header).UserDataType);
        }

        [Fact]
        public void ConvertAcAndEmptyWriteTheirPatterns()
        {
            var device = Device(out var channel);
            var acoustic = new AcousticDevice();
            var ac = new AcousticChannel { Number = 0, SamplingRate = 1000 };
            for (var i = 0; i < 10; i++)
                ac.Points.Add(new BaseAcousticPoint(i, i, 50, ac, 1000));
            acoustic.Add(ac);

            var file = DatFileParser.Parse(new MemoryStream(DatFileConverter.ConvertAC(device, channel, acoustic, Sys, Node, Time, null, 1, 2, 3, 4)), true);
            Assert.Equal(new[] { PatternType.AC_Feature, PatternType.AC_Phase, PatternType.AC_Pulse, PatternType.AC_Waveform }, file.Blocks.Select(b => b.Type));
            Assert.Equal(1000f, FloatMarshal.ToFloat(((ACFeaturePattern)file.Blocks[0].Header).signalPeak));
            Assert.Equal(41 * 8, file.Blocks[1].Data.Length);
            var wave = (ACWaveform)file.Blocks[3].Header;
            Assert.Equal(3, wave.n);
            Assert.Equal(new[] { 0f, 4f, 8f }, Enumerable.Range(0, 3).Select(i => BitConverter.ToSingle(file.Blocks[3].Data, i * 4)));

            var empty = DatFileConverter.ConvertEmpty(Sys, Time);
            Assert.Empty(DatFileParser.Parse(new MemoryStream(empty), true).Blocks);
            empty[100] ^= 1;
            Assert.Null(DatFileParser.Parse(new MemoryStream(empty), false));
            Assert.Throws<DatFileParserException>(() => DatFileParser.Parse(new MemoryStream(empty), true));
        }

        [Fact]
        public void ShandongTurnsDatFileIntoPdChannelCollection()
        {
            var device = Device(out var channel);
            var bytes = DatFileConverter.ConvertPRPD(device, channel, Sys, Node, Time, null);

            var file = DatConverter.GetFile(bytes);
            var pd = DatConverter.PdDeviceFromDatFile(file, null, cleanup: false);

            var matrix = pd.Matrix.Single();
            Assert.Equal(0.02, pd.Period, 6);
            Assert.False(matrix.IsHf);
            Assert.Equal(64, matrix.Mx);
            Assert.Equal(40, matrix.Items.Sum(i => i.Count));
            Assert.Equal(-75, matrix.MinAmp);
        }

        [Fact]
        public void LorvizaPrpdFileConvertsToMatrix()
        {
            var header = new DatfileHeaderSouthern
            {
                ChannelName = new byte[32], PdTypeProbValue = new float[7], Isolator = new byte[4],
                M = 4, N = 3, DataType = DataContentType.PRPD, AmpUnit = DataContentUnits.mV, MinAmp = 0, MaxAmp = 3000
            };
            var counts = new int[4, 3];
            counts[1, 2] = 5;
            counts[3, 0] = 2;
            var data = new byte[48];
            Buffer.BlockCopy(counts, 0, data, 0, 48);
            var stream = new MemoryStream(header.Serialize().Concat(data).ToArray());

            var device = DatfileSouthern.Parse(stream).Convert();

            var matrix = device.Matrix.Single();
            Assert.True(device[0].IsHF);
            Assert.Equal(ExpertUsage.Hf, matrix.Usage);
            Assert.Equal(3.0, matrix.MaxAmp);
            Assert.Equal(new[] { (1, 2, 5), (3, 0, 2) }, matrix.Items.Select(i => (i.X, i.Y, i.Count)));
            Assert.Equal(3000, matrix.Q02mV, 6);
        }

        [Fact]
        public void TaskXmlSaveAndParseKeepTheTree()
        {
            var main = new TaskXml { Id = "m1", Name = "Main", Group = TaskXmlGroup.Task, Type = TaskXmlType.Grid, City = "C" };
            var point = new TaskXml { Id = "p1", Name = "Point", Group = TaskXmlGroup.Point, SN = 3, Reading = 12.5, Bgfilename = "a.dat,b.dat" };
            main.Children.Add(new TaskXml { Id = "s1", Group = TaskXmlGroup.Substation, Children = { point } });

            var parsed = TaskXml.Parse(TaskXml.Save(new List<TaskXml> { main }).ToString(), TaskProviderXml.YPPD).Single();

            Assert.Equal(("m1", "Main", TaskXmlType.Grid, "C", TaskProviderXml.YPPD), (parsed.Id, parsed.Name, parsed.Type, parsed.City, parsed.Provider));
            var p = parsed.GetAll(t => t.Group == TaskXmlGroup.Point).Single();
            Assert.Equal(("p1", 3, 12.5, "a.dat,b.dat"), (p.Id, p.SN, p.Reading, p.Bgfilename));
            Assert.True(double.IsNaN(p.ReadingNoise));
        }
    }
}
