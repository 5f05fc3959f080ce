using System.Collections.Generic;
using System.Runtime.InteropServices;
using JalvaRel.Data.TDM;

namespace JalvaRel.Data.CDMv2
{
    /// <summary>
    /// Device model of a CDM v2 measurement: one channel per PDTableParam entry, enabled by On;
    /// pulses from the pulse block (PulsePackReader format); for each enabled channel a PRPD matrix
    /// of PackedTableSize bytes of stMatrixItem cells at PackedTableShift in the matrix block. The
    /// source block and the extra blocks carry nothing this model holds.
    /// </summary>
    public static class CDMv2DataConverter
    {
        public static IPdDevice<IComplexPulse> GetPdChannelCollection(this stParameters parameters, byte[] pulses, byte[] sourceData, byte[] matrix,
            List<SignalHandlerDataBlock> otherBlocks)
        {
            var pd = parameters.PDParameters;
            var device = PdDeviceBuilder.Create(pd.PDTableParam.Length, pd.Frequency, i => pd.PDTableParam[i].On > 0, (i, channel) =>
            {
                channel.Sens = pd.PDTableParam[i].ChannelSensitivity;
                channel.RatedVoltage = pd.PDTableParam[i].RatedVoltage;
                channel.ChannelPhase = (ChannelPhase)pd.PDTableParam[i].CHPhase;
            });
            device.PhaseShift = pd.PhaseShift;
            PulsePackReader.AddPulses(device, pulses, pd.Frequency);
            if (matrix != null)
                AddMatrix(device, pd, matrix);
            return device;
        }

        private static void AddMatrix(PdChannelCollection<IComplexPulse> device, stPDData pd, byte[] data)
        {
            var itemSize = Marshal.SizeOf<stMatrixItem>();
            device.Matrix = new MatrixCollection(device) { Frequency = pd.Frequency };
            for (var ch = 0; ch < pd.PDTableParam.Length; ch++)
            {
                var table = pd.PDTableParam[ch];
                if (table.On == 0 || table.PackedTableShift + table.PackedTableSize > data.Length)
                    continue;
                var pdMatrix = new DevicePdMatrix(device.Matrix)
                {
                    Channel = ch,
                    IsEnabled = true,
                    Freq = pd.Frequency,
                    Mx = pd.PRPDTablePhaseResolution,
                    My = pd.PRPDTableAmplResolution,
                    Q02mV = table.Q02mV,
                    PDI = table.PDI,
                    RatedVoltage = table.RatedVoltage
                };
                for (var offset = (int)table.PackedTableShift; offset + itemSize <= table.PackedTableShift + table.PackedTableSize; offset += itemSize)
                {
                    var item = Extensions.Deserialize<stMatrixItem>(TdmDataConverter.Slice(data, offset, itemSize));
                    pdMatrix.Items.Add(new DevicePdMatrixItem { X = item.X, Y = item.Y, Count = item.Count });
                }
                device.Matrix.Add(pdMatrix);
            }
        }
    }
}
