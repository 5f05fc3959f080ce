/*
 * Calibration coefficients for the analog inputs, laid out byte for byte with no padding.
 * Twenty-two floats (7+7 for temperature, 3+3 for current, 1+1 for humidity) plus 32 reserved
 * bytes make 120 bytes.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stAnalogCalibration
    {
        /// <summary>
        /// When the struct is marshalled back to bytes, each array must hold exactly its SizeConst
        /// elements; a different length makes the marshaller throw.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.TemperatureChannels)]
        public float[] TemperatureK;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.TemperatureChannels)]
        public float[] TemperatureB;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.CurrentChannels)]
        public float[] CurrentK;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.CurrentChannels)]
        public float[] CurrentB;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.CCSides)]
        public float[] HumidityOffset;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.CCSides)]
        public float[] HumiditySlope;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] Reserved;
    }
}
