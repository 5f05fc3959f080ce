// Stands in for a Modbus device: runs ModbusTcpSlave on 127.0.0.1 until stopped.
// Usage: ModbusSlave [port (default 502)] [--rtu] [--unit N] [--f73 FILE] [hr:ADDR=VALUE] [ir:ADDR=VALUE] ...
// --f73 FILE: the device answers function 73 (F73Device, version 1; hr:32000=2 makes it version 2) with FILE's bytes
// as its configuration.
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
            string f73 = null;
            var sets = new System.Collections.Generic.List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--rtu") rtu = true;
                else if (args[i] == "--unit") unit = byte.Parse(args[++i]);
                else if (args[i] == "--f73") f73 = args[++i];
                else if (args[i].Contains(":")) sets.Add(args[i]);
                else port = int.Parse(args[i]);
            }

            using var slave = new ModbusTcpSlave(port, rtu) { UnitId = unit };
            if (f73 != null)
                new F73Device(slave, 1, System.IO.File.ReadAllBytes(f73));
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
