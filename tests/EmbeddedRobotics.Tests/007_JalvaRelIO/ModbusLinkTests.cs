using System;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.IO;
using JalvaRel.IO.Core;
using JalvaRel.IO.Readers;
using JalvaRel.IO.Switch;
using ModbusSlave;
using Xunit;

namespace EmbeddedRobotics.Tests.JalvaRelIO
{
    public class ModbusLinkTests
    {
        [Theory]
        [InlineData(ConnectionSettings.ConnectionType.Ethernet, Protocol.TCP)]
        [InlineData(ConnectionSettings.ConnectionType.UDPClient, Protocol.TCP)]
        [InlineData(ConnectionSettings.ConnectionType.Ethernet, Protocol.RTU)]
        public void CreateModbusMaster_ReadsAndWritesTheSlave(ConnectionSettings.ConnectionType type, Protocol protocol)
        {
            using var slave = new ModbusTcpSlave(0, rtu: protocol == Protocol.RTU).Start();
            slave.HoldingRegisters[7] = 4321;
            var settings = new ConnectionSettings { Type = type, Protocol = protocol, Host = "127.0.0.1", Port = slave.Port };
            using var master = settings.CreateModbusMaster();
            Assert.Equal(new ushort[] { 4321 }, master.ReadHoldingRegisters(1, 7, 1));
            master.WriteSingleRegister(1, 8, 99);
            Assert.Equal(99, slave.HoldingRegisters[8]);
        }

        [Fact]
        public void RegisterReader_ReadsAMapOfHoldingInputAndCoils()
        {
            using var slave = new ModbusTcpSlave().Start();
            slave.HoldingRegisters[10] = 1; slave.HoldingRegisters[11] = 2; slave.HoldingRegisters[13] = 3;
            slave.InputRegisters[20] = 5; slave.Coils[30] = true;
            var map = new RegisterMap(new[] { new Register(10), new Register(11), new Register(13),
                new Register(20, ModbusDefaultFunction.InputRegisters), new Register(30, ModbusDefaultFunction.Coils) });
            var reader = new RegisterReader();
            IExecutionResult result = null;
            reader.Result += (s, e) => result = e.Result;
            using var master = new ConnectionSettings { Type = ConnectionSettings.ConnectionType.Ethernet, Protocol = Protocol.TCP, Port = slave.Port }.CreateModbusMaster();

            var state = ((ICustomReader)reader).Execute(1, map, master);

            Assert.True(state.GotResult);
            Assert.Same(map, result);
            Assert.Equal(new ushort?[] { 1, 2, 3, 5, 1 }, new ushort[] { 10, 11, 13, 20, 30 }.Select(a => map.GetByAddress(a).Value));
        }

        [Fact]
        public void ReadHoldingConditionally_StopsWhenTheConditionRegisterFails()
        {
            using var slave = new ModbusTcpSlave().Start();
            slave.HoldingRegisters[5] = 0; slave.HoldingRegisters[100] = 7;
            var map = new RegisterMap(new[] { new Register(100), new Register(5) });
            using var master = new ConnectionSettings { Type = ConnectionSettings.ConnectionType.Ethernet, Protocol = Protocol.TCP, Port = slave.Port }.CreateModbusMaster();

            RegisterReader.ReadHoldingConditionally(1, map, master, 5, v => v > 0, out var state);
            Assert.Equal(RegisterReader.State.ConditionMissed, state);
            Assert.Null(map.GetByAddress(100).Value);

            slave.HoldingRegisters[5] = 1;
            RegisterReader.ReadHoldingConditionally(1, map, master, 5, v => v > 0, out state);
            Assert.Equal(RegisterReader.State.Sucess, state);
            Assert.Equal((ushort)7, map.GetByAddress(100).Value);
        }

        [Fact]
        public async Task Switch215_WritesLevelsAndReadsConfigOverRtu()
        {
            using var slave = new ModbusTcpSlave(0, rtu: true).Start();
            var stored = JalvaRel.Data.Extensions.Deserialize<stSwitch215Config>(new byte[System.Runtime.InteropServices.Marshal.SizeOf<stSwitch215Config>()]);
            stored.ConnectionSettings.ModbusAddr = 17;
            new F73Device(slave, 2, JalvaRel.Data.Extensions.Serialize(stored)) { Chunk = 20000 };
            SwitchConnection.DefaultHost = "127.0.0.1";
            var connection = new SwitchConnection { Port = slave.Port };
            var config = new Switch215().GetDefaultConfig();
            config[2].IsEnabled = true; config[2].Level = 3;
            config[4].IsEnabled = true; config[4].InputChannel = 1;

            await new Switch215().Configure(connection, config);
            var read = await new Switch215().GetConfig(connection);

            Assert.Equal(new ushort[] { 0, 0, 4, 0, 9 }, slave.HoldingRegisters.Skip(99).Take(5));
            Assert.Equal(1, slave.HoldingRegisters[115]);
            Assert.Equal(17, read.ConnectionSettings.ModbusAddr);
        }
    }

    [Collection("UsbBus")]
    public class UsbLinkTests
    {
        [Fact]
        public void CreateModbusMaster_Usb_FailsWhenNoAdapterIsAttached()
        {
            Assert.False(ConnectionSettings.CheckUsbConnection());
            var settings = new ConnectionSettings { Type = ConnectionSettings.ConnectionType.USB };
            var e = Assert.ThrowsAny<Exception>(() => settings.CreateModbusMaster());
            Assert.Equal(ConnectionSettings.UsbConnectionErrorText, e.Message);
        }
    }
}
