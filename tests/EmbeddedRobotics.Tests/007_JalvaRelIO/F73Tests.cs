using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using JalvaRel.Data;
using JalvaRel.IO;
using JalvaRel.IO.Core;
using JalvaRel.IO.F73;
using ModbusSlave;
using Xunit;
using TdmSetup = JalvaRel.Data.TDM.Config.stSetup;

namespace EmbeddedRobotics.Tests.JalvaRelIO
{
    public class F73Tests
    {
        private static Modbus.Device.ModbusMaster Connect(ModbusTcpSlave slave) =>
            new ConnectionSettings { Type = ConnectionSettings.ConnectionType.Ethernet, Protocol = Protocol.TCP, Port = slave.Port }.CreateModbusMaster();

        [Fact]
        public void Function73Reader_ReadsTheConfigOnlyWhenItsCrcChanged()
        {
            using var slave = new ModbusTcpSlave().Start();
            var config = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
            new F73Device(slave, 1, config);
            using var master = Connect(slave);
            var reader = new Function73Reader();
            var results = new List<Function73Result>();
            reader.Result += (s, e) => results.Add((Function73Result)e.Result);

            reader.Execute(1, new F73ExecutionCondition { Command73 = 1 }, master);
            reader.Execute(1, new F73ExecutionCondition { Command73 = 1, ConfigCrc = results[0].ConfigCrc }, master);

            Assert.Single(results);
            Assert.Equal(config, results[0].Config);
        }

        [Fact]
        public void Function73Reader_V2_ReadsTheStoredBlocks()
        {
            using var slave = new ModbusTcpSlave().Start();
            var device = new F73Device(slave, 2, new byte[0]) { Chunk = 300 };
            var file = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
            device.Blocks[5] = file;
            device.BlockHeaders = JalvaRel.Data.Extensions.Serialize(new stF73BlockInfo { BlockId = 5, TimeJalvarel = 86400 });
            using var master = Connect(slave);
            var reader = new Function73Reader();
            Function73ResultBlocks result = null;
            reader.Result += (s, e) => result = (Function73ResultBlocks)e.Result;

            var state = reader.Execute(1, new F73ExecutionCondition { Command73 = 4, From = new DateTime(2000, 1, 1) }, master);

            Assert.True(state.IsResultNew);
            Assert.Equal(1000, state.DataSize);
            var block = Assert.Single(result.Blocks);
            Assert.Equal(5, block.Type);
            Assert.Equal(file, block.GetData());
            Assert.Equal(new DateTime(2000, 1, 1), block.SaveTime);
        }

        [Fact]
        public void GISDMGainSetter_WritesAppliesAndReadsBackTheGain()
        {
            using var slave = new ModbusTcpSlave().Start();
            var setup = JalvaRel.Data.Extensions.Deserialize<TdmSetup>(new byte[Marshal.SizeOf<TdmSetup>()]);
            setup.PDSetupInfo.Gain = (uint)PDGain.X2;
            var device = new F73Device(slave, 1, JalvaRel.Data.Extensions.Serialize(setup));
            using var master = Connect(slave);
            var gain = new GISDMGainSetter();

            Assert.Equal(PDGain.X2, gain.GetGain(master, 1));
            Assert.Equal(PDGain.X8, gain.SetGain(master, 1, PDGain.X8));
            Assert.Equal(PDGain.X8, (PDGain)JalvaRel.Data.Extensions.Deserialize<TdmSetup>(device.Config).PDSetupInfo.Gain);
        }
    }
}
