// Part of the GATT device stand-in: the ViPen-2. It keeps the ViPen's service and its sine vibration; its
// protocol (the one 004's VPen2Control speaks):
//   ...0002 control: write a setup (UInt32 command: 0 stop, 1 start, 2 off, 3 test, 4 set data, 5-9 calibration;
//           then measurement type, units, frequency range, lines/samples, averaging, full flag; one byte each);
//           read the UInt16 state (bit 0 started, bit 1 data ready, 300 ms after a start)
//   ...0003 request: write {0x20, 0} for the header, {0x21, 0} for the blocks; they are notified on ...0004
//   header: wave id (UInt32), block count (UInt16), readings Int16 ×4 (velocity ×0.01, acceleration ×0.1,
//           kurtosis ×0.01, temperature ×0.01), coefficient (float), point spacing (float), point count (UInt16)
//   block:  block number (UInt16), wave id (UInt32), 240 Int16 points
// Types 0, 2, 4 are spectra (lines of the amplitude spectrum), 1, 3, 5 waveforms; the units are acceleration,
// velocity, displacement.
using System;
using System.IO;
using System.Linq;

namespace GattDevices
{
    public class ViPen2Device : ViPenDevice
    {
        static readonly double[] Ranges = { 256, 640, 2560, 6400, 25600 };
        static readonly int[] Points = { 256, 1024, 2048, 8192 };
        const int BlockSize = 240;

        byte[] _setup = new byte[10];
        float[] _points = Array.Empty<float>();

        public ViPen2Device(string address) : base(address)
        {
        }

        /// <summary>The last command written (the first four bytes of the setup).</summary>
        public uint LastCommand { get; private set; }

        public override byte[] Read(string service, string characteristic) =>
            characteristic == Control ? BitConverter.GetBytes(State) : base.Read(service, characteristic);

        protected override bool OnWrite(string service, string characteristic, byte[] value, Action<string, string, byte[]> notify)
        {
            if (characteristic == Control && value.Length >= 4)
            {
                LastCommand = BitConverter.ToUInt32(value, 0);
                if (LastCommand == 1)
                {
                    if (value.Length >= 10)
                        _setup = value.Take(10).ToArray();
                    _points = Measure();
                    _waveId++;
                    _started = DateTime.UtcNow;
                    _hasData = false;
                }
                else if (LastCommand == 0 || LastCommand == 2)
                    _started = null;
                return true;
            }
            if (characteristic == WaveControl && value.Length >= 1 && (value[0] == 0x20 || value[0] == 0x21))
            {
                NotifyBlock(notify, Service, WaveRead, value[0] == 0x20 ? Header() : Blocks());
                return true;
            }
            return base.OnWrite(service, characteristic, value, notify);
        }

        int BlockCount => (_points.Length + BlockSize - 1) / BlockSize;

        float Coeff => Math.Max(_points.Select(Math.Abs).DefaultIfEmpty(1).Max(), 1e-6f) / 30000;

        double Range => Ranges[Math.Min(_setup[6], Ranges.Length - 1)];

        bool IsSpectrum => _setup[4] % 2 == 0;

        byte[] Header()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(_waveId);
            w.Write((ushort)BlockCount);
            w.Write((short)Math.Round(VelocityRms * 100));
            w.Write((short)Math.Round(AccelerationRms * 10));
            w.Write((short)150);
            w.Write((short)Math.Round(Temperature * 100));
            w.Write(Coeff);
            w.Write((float)(IsSpectrum ? Range / _points.Length : 1 / (2.56 * Range)));
            w.Write((ushort)_points.Length);
            return ms.ToArray();
        }

        byte[] Blocks()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            var coeff = Coeff;
            for (int b = 0; b < BlockCount; b++)
            {
                w.Write((ushort)b);
                w.Write(_waveId);
                for (int i = 0; i < BlockSize; i++)
                {
                    var n = b * BlockSize + i;
                    w.Write(n < _points.Length ? (short)Math.Round(_points[n] / coeff) : (short)0);
                }
            }
            return ms.ToArray();
        }

        /// <summary>The curve of the setup: the sine vibration in the units asked for, as a waveform or as its
        /// amplitude spectrum (one line at the vibration's frequency).</summary>
        float[] Measure()
        {
            var count = Points[Math.Min(_setup[7], Points.Length - 1)];
            var omega = 2 * Math.PI * Frequency;
            // Peak amplitude in the units: acceleration m/s², velocity mm/s, displacement µm.
            var peak = _setup[5] switch
            {
                0 => omega * VelocityPeak / 1000,
                1 => VelocityPeak,
                _ => VelocityPeak / omega * 1000
            };
            var result = new float[count];
            if (IsSpectrum)
            {
                var line = (int)Math.Round(Frequency / (Range / count));
                if (line < count)
                    result[line] = (float)peak;
            }
            else
            {
                var rate = 2.56 * Range;
                for (int n = 0; n < count; n++)
                    result[n] = (float)(peak * Math.Sin(omega * n / rate));
            }
            return result;
        }
    }
}
