using System.Runtime.InteropServices;

namespace JalvaRel.Data.DimLoc
{
    /// <summary>
    /// Device model of a DIMLOC measurement: one channel of the header's measurement type with the
    /// pulses of the pulse block, a run of stUHFPulseData records. The extra amplitude block carries
    /// nothing this model holds.
    /// </summary>
    public static class DimLocDataConverter
    {
        public static IPdDevice<IComplexPulse> GetPdChannelCollection(this stParameters parameters, byte[] pulses, byte[] sourceData)
        {
            var device = PdDeviceBuilder.Create(1, parameters.Frequency, i => true, (i, channel) =>
            {
                switch ((MeasTypes)parameters.MeasType)
                {
                    case MeasTypes.HF_v_Type:
                    case MeasTypes.HF_nc_Type:
                    case MeasTypes.HF_db_Type:
                        channel.IsHF = true;
                        channel.MeasurementType = MeasurementType.HF;
                        break;
                    case MeasTypes.ACO_Type:
                    case MeasTypes.ACO2_Type:
                        channel.MeasurementType = MeasurementType.ACO_mV;
                        break;
                    default:
                        channel.MeasurementType = MeasurementType.UHF;
                        break;
                }
            });
            if (pulses != null)
            {
                var size = Marshal.SizeOf<stUHFPulseData>();
                for (var offset = 0; offset + size <= pulses.Length; offset += size)
                {
                    var data = new byte[size];
                    System.Array.Copy(pulses, offset, data, 0, size);
                    device[0].Add(new DimLocPulse(Extensions.Deserialize<stUHFPulseData>(data), device[0], parameters.Frequency));
                }
            }
            return device;
        }
    }
}
