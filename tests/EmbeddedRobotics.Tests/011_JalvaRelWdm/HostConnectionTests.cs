using JalvaRel.Wdm.DataModel;
using ModbusSlave;
using Xunit;

namespace EmbeddedRobotics.Tests.JalvaRelWdm
{
    public class HostConnectionTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TalksModbusOverTcpAndSendsConsoleCommand(bool modbusTcp)
        {
            using var slave = new ModbusTcpSlave(port: 0, rtu: !modbusTcp).Start();
            slave.HoldingRegisters[10] = 1234;
            slave.Console = s => s == "VER?" ? "WDM 1.2" : "ERR";
            var connection = new HostConnection { Ip = "127.0.0.1", Port = slave.Port, UseModbusTcp = modbusTcp, ModbusAddress = 3 };

            using (var master = connection.CreateMorbusMaster())
            {
                Assert.Equal(1234, master.ReadHoldingRegisters(connection.ModbusAddress, 10, 1)[0]);
                Assert.Equal("WDM 1.2", connection.Console(master, "VER?"));
            }
            Assert.Equal("ERR", connection.ConsoleAsync("X").Result);
        }
    }
}
