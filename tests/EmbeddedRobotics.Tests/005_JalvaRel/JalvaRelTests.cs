using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalvaRel.Data;
using JalvaRel.Data.CommonDataModel;
using JalvaRel.Data.PDSingnalHandlers;
using JalvaRel.Data.RFM;
using JalvaRel.Data.TDM;
using JalvaRel.Setup.Standard;
using Xunit;

namespace EmbeddedRobotics.Tests.JalvaRelData
{
    public class JalvaRelTests
    {
        private static byte[] TransportMatrixBytes(byte dataType, uint[,] cells, AppendixType appendixType, byte[] appendix)
        {
            var header = new TransportMatrixHeader
            {
                DataType = dataType, Channel = 0, AppendixType = appendixType, Freq = 50, Min = 0, Max = 100,
                Q02 = 42, PDI = 7, Duration = 2, Mx = (ushort)cells.GetLength(0), My = (ushort)cells.GetLength(1),
                Count = 3, AppendixLength = appendix.Length
            };
            using var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(Extensions.Serialize(header));
            foreach (var cell in cells) writer.Write(cell);
            writer.Write(appendix);
            writer.Flush();
            return stream.ToArray();
        }

        [Fact]
        public void TransportMatrixHandlerBuildsChannelMatrixAndPrpsPulses()
        {
            var cells = new uint[4, 3];
            cells[1, 2] = 5;
            cells[3, 0] = 2;
            var prps = new PrpsAppendix { Header = new PrpsAppendixHeader { MaxCycle = 100, PhaseResolution = 127, ActualPulseCount = 2, MinAmp = 0, MaxAmp = 60 } };
            prps.Items.Add(new PrpsAppendixItem { Amp = short.MaxValue, Phase = 0, Cycle = 1 });
            prps.Items.Add(new PrpsAppendixItem { Amp = 0, Phase = 127, Cycle = 2 });
            var bytes = TransportMatrixBytes((byte)SPDSSignalHandler.SPDSMeasurementType.UHF, cells, AppendixType.Prps, prps.ToArray());

            var device = (PdChannelCollection<IComplexPulse>)new SPDSSignalHandler().GetSignals(bytes, null, null, null, null, null);

            var channel = device[0];
            Assert.Equal(MeasurementType.UHF, channel.MeasurementType);
            Assert.Equal(2, channel.Count);
            Assert.Equal(60, channel[0].ActualAmplitude, 3);
            var matrix = (DevicePdMatrix)device.Matrix.Single();
            Assert.Equal(42, matrix.Q02mV, 3);
            Assert.Equal(new[] { (1, 2, 5), (3, 0, 2) }, matrix.Items.Select(i => (i.X, i.Y, i.Count)).OrderBy(i => i.X));
        }

        private static T Zeroed<T>() => Extensions.Deserialize<T>(new byte[System.Runtime.InteropServices.Marshal.SizeOf<T>()]);

        [Fact]
        public void TdmHandlerDecodesPulseBlocksIntoChannels()
        {
            var header = Zeroed<stParameters>();
            header.PDParameters.Channels = 0b11;
            header.PDParameters.Frequency = 50;
            header.PDParameters.Param[1].PDSource = 1;
            header.PDParameters.Param[1].Coeff = 500;
            header.PDParameters.Param[1].Q02mV = 12;
            using var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(Extensions.Serialize(new stPulsePack { Count = 2 }));
            writer.Write(Extensions.Serialize(new stShortPulse { PDChannel = 1, Amp = 40, Polarity = 1 }));
            writer.Write(Extensions.Serialize(new stShortPulse { PDChannel = 1, Amp = 10, Polarity = 0 }));
            writer.Write(Extensions.Serialize(new stSixPack { Toa = 5 }));
            writer.Write(Extensions.Serialize(new stSixPack { Toa = 15 }));
            writer.Flush();
            var blocks = new[]
            {
                new global::JalvaRel.Data.CommonDataModel.DeviceMeasurement.Block { Type = 1, Data = Extensions.Serialize(header) },
                new global::JalvaRel.Data.CommonDataModel.DeviceMeasurement.Block { Type = 2, Data = stream.ToArray() }
            };
            var handler = (IDeviceSignalHandlerDataBlock<IComplexPulse>)Activator.CreateInstance(
                typeof(PdChannelCollection<>).Assembly.GetType("JalvaRel.Data.PDSingnalHandlers.GisDmSignalHandler"), true);

            var device = (PdChannelCollection<IComplexPulse>)handler.FromDataBlocks(blocks);
            Assert.Equal(new[] { 20.0, -5.0 }, device[1].Select(p => p.ActualAmplitude));
            Assert.Equal(new[] { 90.0, 270.0 }, device[1].Select(p => Math.Round(p.Phase, 6)));
            Assert.Empty(device[2]);
            var setup = ((IPdSetupInfoResolver<IComplexPulse>)handler).GetPdSetupInfo(Extensions.Serialize(header), null);
            Assert.Equal(new[] { true, true, false }, setup.IsEnabled.Take(3));
            Assert.Equal(12, setup.SourceAmp[1]);
        }

        [Fact]
        public void DimLocAcousticWaveformBecomesPulsesAtPeaks()
        {
            var header = new global::JalvaRel.Data.DimLoc.stParameters { MeasType = (int)global::JalvaRel.Data.DimLoc.MeasTypes.ACO_Type, Pulses = 2, PulseLen = 64, Frequency = 50 };
            var samples = new short[64];
            samples[20] = 2047;
            samples[50] = -1023;
            var wave = new byte[128];
            Buffer.BlockCopy(samples, 0, wave, 0, 128);
            var blocks = new[]
            {
                new global::JalvaRel.Data.CommonDataModel.DeviceMeasurement.Block { Type = 0, Data = Extensions.Serialize(header) },
                new global::JalvaRel.Data.CommonDataModel.DeviceMeasurement.Block { Type = 2, Data = wave }
            };
            var handler = (IDeviceSignalHandlerDataBlock<IComplexPulse>)Activator.CreateInstance(
                typeof(PdChannelCollection<>).Assembly.GetType("JalvaRel.Data.PDSingnalHandlers.DimLocSignalHandler"), true);

            var device = (PdChannelCollection<IComplexPulse>)handler.FromDataBlocks(blocks);
            Assert.Contains(device[0], p => Math.Abs(p.ActualAmplitude - 1000) < 0.01);
        }

        [Fact]
        public void OvmHeaderIsReadThroughSignalHandlers()
        {
            var header = Zeroed<global::JalvaRel.Data.OVM.stMeasurementsParam>();
            header.CalcDataDevice.Date = 20240315;
            header.CalcDataDevice.Time = 101520;
            var result = SignalHandlers.Items.GetHandlerByType("OVM").GetHeaderData(Extensions.Serialize(header));
            Assert.Equal(new DateTime(2024, 3, 15, 10, 15, 20), result.StartTime);
            Assert.Null(SignalHandlers.Items.GetHandlerByType("OVM").GetHeaderData(new byte[3]));
        }

        [Fact]
        public void WaveformFileRoundTrip()
        {
            var samples = new[] { 1.5f, -2f, 0f, 3.25f };
            var file = WaveformFile.Parse(WaveformFile.ToByteArray(WaveformUniys.V, 1e6, samples));
            Assert.Equal(samples, file.Samples);
            Assert.Equal(1e6, file.Header.SamplingRate);
            Assert.Equal(WaveformUniys.V, file.Header.WaveformUniys);
        }

        [Fact]
        public void FlyTimeMatrixFromChannelPulsesAndFromMonitorData()
        {
            var device = new PdChannelCollection<IComplexPulse> { Period = 0.02 };
            var channel = new PdChannel<IComplexPulse>(0, device);
            for (var i = 0; i < 50; i++)
                channel.Add(new RelativePulseGroup { ActualAmplitude = 100 + i % 3, ActualTimeOfArrival = i * 1.5 });
            var fromPulses = new FlyTimeMatrix();
            fromPulses.Append(channel);
            Assert.True(fromPulses.Matrix.Cast<float>().Sum() > 0);

            var descriptor = new MonitorDataDescriptor { Freq = 50, Time = new DateTime(2024, 1, 2) };
            var data = new MonitorData(0) { Parent = descriptor };
            for (ushort i = 0; i < 50; i++)
                data.Pulses.Add(new BriefPulse(data) { Amp = 100 + i % 3, Phase = i * 7 % 360, SinCount = i });
            descriptor.Data.Add(data);
            var loaded = MonitorDataDescriptor.Load(descriptor.Save());
            Assert.Equal(50, loaded.Data[0].Pulses.Count);
            var fromMonitor = new FlyTimeMatrix();
            fromMonitor.Append(loaded.Data[0]);
            Assert.True(fromMonitor.Matrix.Cast<float>().Sum() > 0);
        }

        [Fact]
        public void AcousticLocationFindsSourceFromSensorDelays()
        {
            var sensors = AcousticLocationTool.Square();
            var source = new SensorPoint(0.1, 0.2, 0);
            const double speed = 343.3;
            var micros = sensors.Select(s => (float)(s.DistanceTo(source.X, source.Y, source.Z) / speed * 1e6)).ToArray();

            var solved = AcousticLocationTool.Solve(new AEDelayGroup { Delays = micros }, sensors, speedOfSound: speed);
            Assert.Equal(source.X, solved.X, 2);
            Assert.Equal(source.Y, solved.Y, 2);

            var box = new AEDelayBox();
            box.Init(sensors, 0.4f, 0.4f, 0.4f);
            var found = box.Find(micros.Select(m => m * 2).ToArray(), speed);
            Assert.InRange(found.DistanceTo(source.X, source.Y, source.Z), 0, 0.06);
        }

        [Fact]
        public void StandardUnitConverterConvertsBothWays()
        {
            Assert.Equal(1.0, 60.0.ConvertDBuVToMv(), 9);
            Assert.Equal(10000.0, 150.0.ConvertDBuVToMv());
            Assert.Equal(80.0, 10.0.ConvertMvToDBuVUnchecked(), 9);
        }

        [Fact]
        public void BlockCompressorGetsBackCompressedBlocks()
        {
            var raw = Enumerable.Range(0, 300).Select(i => (byte)(i % 7)).ToArray();
            var zlib = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(zlib, System.IO.Compression.CompressionMode.Compress, true))
                z.Write(raw);
            var deflated = zlib.ToArray();
            var packed = BlockCompressor.Compress(new[] { (1, raw, false), (12, deflated, true) }, b => b.Item2, b => b.Item1, b => b.Item3);

            var blocks = BlockCompressor.GetBlocks(packed);
            Assert.Equal(new[] { 1, 12 }, blocks.Select(b => b.Type));
            Assert.All(blocks, b => Assert.Equal(raw, b.GetData()));
        }

        [Fact]
        public void CwtReflectometerLocatesDefectFromReflectionDelay()
        {
            // 100 m cable, VOP factor 1.5 (about 5 ns/m): a defect at 40 m sees the far-end
            // reflection 2 × 60 m later.
            var nsPerMeter = CWTReflectometer.GetNsPerMeter(1.5);
            var pulses = new[]
            {
                new CalculatedPulseDelay { Delay = 2 * 60 * nsPerMeter, Amp = 0.5 },
                new CalculatedPulseDelay { Delay = 2 * 62 * nsPerMeter, Amp = 0.4 }
            };
            var location = CWTReflectometer.GetPulseLocation(null, pulses, 100, 1.5, 0, 10, out _);
            Assert.Equal(40, location, 1);
            Assert.True(double.IsNaN(CWTReflectometer.GetPulseLocation(null, pulses.Take(1), 100, 1.5, 0, 10, out _)));
        }

        [Fact]
        public void DeviceSetupDecodesSetupBlobs()
        {
            var size = SetupExtensions.GetSetupSize("TGM-04");
            var blob = new byte[size];
            blob[size - 2] = 0x34;
            blob[size - 1] = 0x12;
            var tgm = (SetTgm04Class)SetupExtensions.GetSetupStructure("TGM-04", blob);
            Assert.Equal(0x1234, tgm.Setup.CRC);

            var cdr = new byte[SetupExtensions.GetSetupSize("CDR")];
            cdr[0] = 7;
            Assert.IsType<SetCdrStruct>(SetupExtensions.GetSetupStructure("CDR", cdr));
            Assert.Null(SetupExtensions.GetSetupStructure("unknown", cdr));
            var tm = new byte[SetupExtensions.GetSetupSize("TDMM1TM")];
            tm[(int)System.Runtime.InteropServices.Marshal.OffsetOf<SetTdmm1Struct>(nameof(SetTdmm1Struct.ModbusAddress))] = 5;
            Assert.Equal(5, ((SetTdmm1Struct)SetupExtensions.GetSetupStructure("TDMM1TM", tm)).ModbusAddress);
        }
    }
}
