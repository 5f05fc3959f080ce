using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVM
{
    /// <summary>
    /// Reads the OVM record header from the start of the header block.
    /// </summary>
    public static class OvmDeserializer
    {
        /// <summary>
        /// False when the data is shorter than the header.
        /// </summary>
        public static bool GetOvmHeader(IEnumerable<byte> data, out stMeasurementsParam result)
        {
            var size = Marshal.SizeOf<stMeasurementsParam>();
            var bytes = data.Take(size).ToArray();
            if (bytes.Length < size)
            {
                result = default(stMeasurementsParam);
                return false;
            }
            result = bytes.Deserialize<stMeasurementsParam>();
            return true;
        }
    }
}
