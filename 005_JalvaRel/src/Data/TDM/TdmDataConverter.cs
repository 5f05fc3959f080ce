using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM
{
    /// <summary>
    /// Builds the device model of a TDM-family measurement. The pulse block is read by
    /// PulsePackReader. The matrix block is an stAvgPDTables, then for each enabled table PRPDPackedSize
    /// stMatrixItem cells. The source (waveform) block is not decoded here.
    /// </summary>
    public static class TdmDataConverter
    {
        public static IPdDevice<IComplexPulse> GetPdChannelCollection(this stParameters parameters, byte[] pulses, byte[] sourceData, byte[] matrix)
        {
            var pd = parameters.PDParameters;
            var device = new PdChannelCollection<IComplexPulse>
            {
                MaxChannels = 6,
                Period = 1 / pd.Frequency,
                PhaseShift = pd.PhaseShift
            };
            var enabled = pd.IsEnabled;
            for (var i = 0; i < device.MaxChannels; i++)
            {
                var p = pd.Param[i];
                // PDSource 0 is the HF input, 1 the UHF input.
                var isHf = p.PDSource == 0;
                var channel = new PdChannel<IComplexPulse>(i, device)
                {
                    IsEnabled = enabled[i],
                    IsHF = isHf,
                    ChannelPhase = (ChannelPhase)p.CHPhase,
                    MeasurementType = isHf ? MeasurementType.HF : MeasurementType.UHF,
                    MeasureLength = (i < 3 ? pd.StopRead1 - pd.StartRead1 : pd.StopRead2 - pd.StartRead2) * 0.001,
                    ScaleBase = isHf ? 0 : p.dBBase * 0.01,
                    ScaleFactor = p.Coeff / (isHf ? 100000d : 1000d),
                    Sens = p.ChannelSensitivity,
                    RatedVoltage = p.RatedVoltage
                };
                device.Add(i, channel);
            }

            PulsePackReader.AddPulses(device, pulses, pd.Frequency);
            if (matrix != null && matrix.Length >= Marshal.SizeOf<stAvgPDTables>())
                AddMatrix(device, matrix);
            return device;
        }

        private static void AddMatrix(PdChannelCollection<IComplexPulse> device, byte[] data)
        {
            var headerSize = Marshal.SizeOf<stAvgPDTables>();
            var itemSize = Marshal.SizeOf<stMatrixItem>();
            var tables = Extensions.Deserialize<stAvgPDTables>(Slice(data, 0, headerSize));
            device.Matrix = new MatrixCollection(device) { Frequency = tables.Frequency };
            var offset = headerSize;
            for (var ch = 0; ch < tables.PDTableParam.Length; ch++)
            {
                var table = tables.PDTableParam[ch];
                if (table.On == 0)
                    continue;
                device.TryGetValue(ch, out var channel);
                var pdMatrix = new DevicePdMatrix(device.Matrix)
                {
                    Channel = ch,
                    IsEnabled = true,
                    Freq = tables.Frequency,
                    Mx = tables.PRPDTablePhaseResolution,
                    My = tables.PRPDTableAmplResolution,
                    Q02mV = table.Q02mV,
                    PDI = table.PDI,
                    Amplitude = table.Amplitude,
                    Energy = table.Energy,
                    MinAmp = table.Min,
                    MaxAmp = table.Max,
                    IsHf = channel?.IsHF ?? false,
                    MeasurementType = channel?.MeasurementType ?? MeasurementType.UHF
                };
                for (var i = 0; i < table.PRPDPackedSize; i++, offset += itemSize)
                {
                    var item = Extensions.Deserialize<stMatrixItem>(Slice(data, offset, itemSize));
                    pdMatrix.Items.Add(new DevicePdMatrixItem { X = item.X, Y = item.Y, Count = item.Count });
                }
                device.Matrix.Add(pdMatrix);
            }
        }

        internal static byte[] Slice(byte[] data, int offset, int length)
        {
            var result = new byte[length];
            System.Array.Copy(data, offset, result, 0, length);
            return result;
        }
    }
}
