using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using JalvaRel.Data;
using JalvaRel.Data.TDM;
using JalvaRel.IO;
using JalvaRel.IO.F73;
using JalvaRel.IO.OnlineTest;
using ModbusSlave;
using Xunit;
using CdmSetup = JalvaRel.Data.CDMv2.stSetup;

namespace EmbeddedRobotics.Tests.JalvaRelIO
{
    public class MonitoringTests
    {
        private static async Task<MonitorDataDescriptor> Run(IMonitoringDataReader reader, ModbusTcpSlave slave)
        {
            var got = new TaskCompletionSource<MonitorDataDescriptor>();
            reader.NewDataObtained += (s, e) => got.TrySetResult(e.Descriptor);
            reader.Callback = () => new ConnectionSettings { Type = ConnectionSettings.ConnectionType.Ethernet, Protocol = Protocol.TCP, Port = slave.Port }.CreateModbusMaster();
            reader.SlaveAddress = 1;
            using (reader)
            {
                Assert.True(reader.Start());
                Assert.True(await Task.WhenAny(got.Task, Task.Delay(5000)) == got.Task);
                return await got.Task;
            }
        }

        [Fact]
        public async Task DefaultReader_ReadsChannelRegistersAndPulses()
        {
            using var slave = new ModbusTcpSlave().Start();
            var regs = slave.HoldingRegisters;
            regs[41] = 2; regs[3944] = 1; regs[3961] = 5000; regs[3956] = unchecked((ushort)-5);
            regs[160] = 1; regs[3938] = 2; regs[3946] = 50000;
            // amplitude 8, negative, phase 90.0, period 3; amplitude 4, phase 180.5, period 0
            var pulses = new uint[] { 8u | 1u << 10 | 3u << 11 | 900u << 16, 4u | 1805u << 16 };
            new F73Device(slave, 0, new byte[0]).Custom[(32864, 1)] = pulses.SelectMany(BitConverter.GetBytes).ToArray();

            var desc = await Run(new DefaultMonitoringDataReader(), slave);

            Assert.Equal(50.0, desc.Freq, 6);
            Assert.Equal(-5, desc.Temperature);
            var ch = desc.Data[0];
            Assert.True(ch.IsEnabled && ch.IsReady && !desc.Data[1].IsEnabled);
            Assert.Equal(MeasurementType.HFCT, ch.MeasurementType);
            Assert.Equal(new[] { -4f, 2f }, ch.Pulses.Select(p => p.ActualAmplitude));
            Assert.Equal(new[] { 90f, 180.5f }, ch.Pulses.Select(p => p.Phase));
            Assert.Equal(4, ch.SinCount);
        }

        [Fact]
        public async Task CdmReader_ReadsTheSelectedGroupFromTheDeviceSetup()
        {
            using var slave = new ModbusTcpSlave().Start();
            slave.Console = s => s.StartsWith("VER") ? "VER ? 2.0;" : s;
            var setup = JalvaRel.Data.Extensions.Deserialize<CdmSetup>(new byte[Marshal.SizeOf<CdmSetup>()]);
            setup.PDSetupInfo.ChannelSetup[7].On = 1;
            setup.PDSetupInfo.ChannelSetup[7].ChannelMeasureGroup = 1;
            var regs = slave.HoldingRegisters;
            regs[41] = 2; regs[0x26D8] = 1; regs[0x26E9] = 6000; regs[0x26D2] = 1; regs[0x26DA] = 50000;
            // amplitude 10, phase 36 degrees (180 fifths), period 1
            new F73Device(slave, 1, JalvaRel.Data.Extensions.Serialize(setup)) { Chunk = 4000 }
                .Custom[(0x8060, 1)] = BitConverter.GetBytes(10u | 1u << 12 | 180u << 16);

            var desc = await Run(new Cdm6153045OnlineReader(), slave);

            Assert.Equal(60.0, desc.Freq, 6);
            var ch = desc.Data[0];
            Assert.True(ch.IsEnabled);
            Assert.Equal(7u, ch.Channel);
            Assert.False(desc.Data[1].IsEnabled);
            Assert.Equal(36f, ch.Pulses.Single().Phase);
            Assert.Equal(2, ch.SinCount);
        }

        private static MonitorDataDescriptor Record(DateTime time, params float[] amps)
        {
            var desc = new MonitorDataDescriptor { Time = time, Freq = 50 };
            var ch = new MonitorData(2) { Parent = desc, IsEnabled = true, IsReady = true, SinCount = 50, PDI = 4 };
            ch.Pulses.AddRange(amps.Select((a, i) => new BriefPulse(ch) { Amp = a, Phase = 90 * i }));
            desc.Data.Add(ch);
            return desc;
        }

        [Fact]
        public async Task RuntimePlayer_RecordsConvertsAndPlaysBack()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var t0 = new DateTime(2024, 5, 1, 12, 0, 0);
            string file;
            using (var rec = new RuntimePlayer(dir, t0))
            {
                for (int i = 0; i < 3; i++)
                    await rec.AppendAsync(new MonitorDataObtainedEventArgs(Record(t0.AddMilliseconds(100 * i), 1 + i, 10), null, null));
                file = rec.Filename;
            }
            Assert.EndsWith(".msrt", file);
            using (var conv = new RuntimePlayer(file, false))
                conv.Convert();

            using var player = new RuntimePlayer(file, true) { IsPaused = true };
            MonitorDataDescriptor shown = null;
            var played = new TaskCompletionSource<bool>();
            player.NewDataObtained += (s, e) => { shown = e.Descriptor; played.TrySetResult(true); };

            Assert.Equal(new[] { t0, t0.AddMilliseconds(200) }, new[] { player.Min, player.Max });
            // Seeking shows the next record at once; the timer then plays on.
            player.Time = t0.AddMilliseconds(50);
            Assert.Equal(new[] { 2f, 10f }, shown.Data[0].Pulses.Select(p => p.Amp));
            played = new TaskCompletionSource<bool>();
            player.IsPaused = false;
            Assert.True(await Task.WhenAny(played.Task, Task.Delay(3000)) == played.Task);
            var matrix = (DevicePdMatrix)Assert.Single(player.LoadMatrix());
            Assert.Equal(2, matrix.Channel);
            Assert.Equal(6, matrix.Items.Sum(i => i.Count));
            Assert.Equal(new[] { 1.0, 10.0 }, new[] { matrix.MinAmp, matrix.MaxAmp });
            Assert.Equal(3.0, matrix.MeasurementLenght, 6);
        }

        [Fact]
        public async Task OnlineTestPlayer_SavesAndReloadsValuesAndSettings()
        {
            var temp = Directory.CreateTempSubdirectory().FullName;
            var target = Directory.CreateTempSubdirectory().FullName;
            var now = DateTime.Now;
            var storage = new OnlineTestValueStorage();
            storage.Append(230.5, now.AddSeconds(-1), 3);
            storage.Append(0.75, now, 4);
            var settings = new OnlineTestSettings { TrendSpanSec = 42 };
            settings.Templates.Add(new OnlineTestTemplate { Name = "t", Thresholds = { new OnlineTestThreshold { Value = 3 } } });
            var recording = new OnlineTestPlayerComplex(settings, storage, temp);
            await recording.AppendAsync(new MonitorDataObtainedEventArgs(Record(now, 5), null, null));
            await recording.SaveToAsync(target);

            var files = Directory.GetFiles(target);
            using var replay = new OnlineTestPlayerComplex(files.Single(f => f.EndsWith(".msrt")), files.Single(f => f.EndsWith(".msot")));
            await replay.LoadAsync();
            await replay.FillStorageAsync();

            Assert.Equal(42, replay.Settings.TrendSpanSec);
            Assert.Equal(3, replay.Settings.Templates.Single().Thresholds.Single().Value);
            Assert.Equal(storage.Pack(now, 2), replay.Storage.Pack(now, 0));
        }
    }
}
