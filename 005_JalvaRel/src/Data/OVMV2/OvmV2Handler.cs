using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVMV2
{
    /// <summary>
    /// Basic processor for OVM v2: the header block starts with stPDParameters, whose RealStartTime
    /// (seconds since 1970, UTC) gives the start and save time.
    /// </summary>
    public class OvmV2Handler : IBasicSignalHandler
    {
        public string DeviceType => InvaConstants.DeviceTypes.DT_OVMV2;

        /// <summary>
        /// Null for a header shorter than stPDParameters.
        /// </summary>
        public IBasicSignalProcessingResult GetHeaderData(IEnumerable<byte> data)
        {
            var size = Marshal.SizeOf<stPDParameters>();
            var bytes = data.Take(size).ToArray();
            if (bytes.Length < size)
                return null;
            var parameters = bytes.Deserialize<stPDParameters>();
            var time = DateTimeOffset.FromUnixTimeSeconds(parameters.RealStartTime).UtcDateTime;
            return new BaseResult(time, time);
        }
    }
}
