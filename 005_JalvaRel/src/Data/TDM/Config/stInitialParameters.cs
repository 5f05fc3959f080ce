using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM.Config
{
    /// <summary>
    /// Начальные параметры
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stInitialParameters
    {
        #region DateTimeNow
        /// <summary>
        /// День: 1-31
        /// </summary>
        public byte Day;

        /// <summary>
        /// Месяц: 1-12
        /// </summary>
        public byte Month;

        /// <summary>
        /// Год: 0-255
        /// </summary>
        public byte Year;

        /// <summary>
        /// Часы: 0-23
        /// </summary>
        public byte Hour;

        /// <summary>
        /// Минуты: 0-59
        /// </summary>
        public byte Min;
        #endregion
        /// <summary>
        /// Начальные параметры обмоток
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxTransformerSide)]
        public stInitialSideParameters[] TrSideParam;
        /// <summary>
        /// Резерв
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] Reserved;
    }
}
