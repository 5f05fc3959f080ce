// Stands in for a Modbus device: runs ModbusTcpSlave on 127.0.0.1 until stopped.
// Usage: ModbusSlave [port (default 502)] [--rtu] [--unit N] [hr:ADDR=VALUE] [ir:ADDR=VALUE] ...
using System;
using System.Threading;

namespace ModbusSlave
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 502;
            bool rtu = false;
            byte unit = 0;
            var sets = new System.Collections.Generic.List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--rtu") rtu = true;
                else if (args[i] == "--unit") unit = byte.Parse(args[++i]);
                else if (args[i].Contains(":")) sets.Add(args[i]);
                else port = int.Parse(args[i]);
            }

            using var slave = new ModbusTcpSlave(port, rtu) { UnitId = unit };
            foreach (var set in sets)
            {
                var kind = set.Substring(0, set.IndexOf(':'));
                var pair = set.Substring(kind.Length + 1).Split('=');
                var registers = kind == "ir" ? slave.InputRegisters : slave.HoldingRegisters;
                registers[ushort.Parse(pair[0])] = ushort.Parse(pair[1]);
            }
            slave.Start();
            Console.WriteLine($"Modbus slave ({(rtu ? "RTU" : "TCP")} framing) on 127.0.0.1:{slave.Port} (TCP and UDP). Ctrl+C stops.");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
        }
    }
}
