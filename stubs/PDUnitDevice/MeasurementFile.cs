// Stands in for the PD unit's sensors: the measurement the device stand-in reports, read from a text file the
// user gives. One item per line, '#' starts a comment:
//   device PDU | AR7            which device this is (default PDU: one channel; AR7: four acoustic channels)
//   version 1.05/3/2.1/1.2      what "VER ?;" answers (as "VER 1.05,3,2.1,1.2;")
//   freq 50                     grid frequency in Hz
//   pulse <phase deg> <amplitude>   a pulse in every cycle, in the measurement's units (dBm, mV, dBmV ...)
//   source <x> <y> <z>          AR7: the acoustic source in metres, over sensors at the corners of a 0.3 m square
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PDUnitDevice
{
    public class MeasurementFile
    {
        public string Device { get; set; } = "PDU";
        public string Version { get; set; } = "1.00/1/1.00/1.00";
        public float Frequency { get; set; } = 50;
        public List<(float Phase, float Amplitude)> Pulses { get; } = new List<(float, float)>();
        public double[] Source { get; set; } = { 0.15, 0.15, 0.1 };

        /// <summary>
        /// Sensor positions of the AR7 (the app's square layout).
        /// </summary>
        public static readonly double[][] Sensors = { new[] { 0, 0, 0.0 }, new[] { 0, 0.3, 0.0 }, new[] { 0.3, 0.3, 0.0 }, new[] { 0.3, 0, 0.0 } };

        public static MeasurementFile Load(string path) => Parse(File.ReadAllLines(path));

        public static MeasurementFile Parse(IEnumerable<string> lines)
        {
            var result = new MeasurementFile();
            foreach (var raw in lines)
            {
                var line = raw.Split('#')[0].Trim();
                if (line.Length == 0) continue;
                var p = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                float F(int i) => float.Parse(p[i], CultureInfo.InvariantCulture);
                switch (p[0].ToLowerInvariant())
                {
                    case "device": result.Device = p[1]; break;
                    case "version": result.Version = p[1]; break;
                    case "freq": result.Frequency = F(1); break;
                    case "pulse": result.Pulses.Add((F(1), F(2))); break;
                    case "source": result.Source = new double[] { F(1), F(2), F(3) }; break;
                    default: throw new FormatException("Unknown line: " + raw);
                }
            }
            return result;
        }

        public double DistanceTo(int sensor)
        {
            var s = Sensors[sensor];
            return Math.Sqrt(Math.Pow(s[0] - Source[0], 2) + Math.Pow(s[1] - Source[1], 2) + Math.Pow(s[2] - Source[2], 2));
        }
    }
}
