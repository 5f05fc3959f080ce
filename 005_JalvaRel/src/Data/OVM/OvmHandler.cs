using System;
using System.Collections.Generic;

namespace JalvaRel.Data.OVM
{
    /// <summary>
    /// Basic processor for OVM.
    /// </summary>
    public class OvmHandler : IBasicSignalHandler
    {
        /// <summary>
        /// Type of device (OVM) registred.
        /// </summary>
        public const string OVM_TYPE = "OVM";

        /// <summary>
        /// Gets device name registred with this handler.
        /// </summary>
        public string DeviceType => OVM_TYPE;

        /// <summary>
        /// Extracts parameters area from header data.
        /// </summary>
        /// <param name="data">Signal header data.</param>
        /// <returns>Extractred area or null.</returns>
        public IBasicSignalProcessingResult GetHeaderData(IEnumerable<byte> data)
        {
            // Any parsing exception is swallowed, so callers see null for both malformed and
            // unrecognized headers.
            try
            {
                if (OvmDeserializer.GetOvmHeader(data, out stMeasurementsParam result))
                {
                    // The parsed parameters are returned directly as the processing result.
                    return result;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
