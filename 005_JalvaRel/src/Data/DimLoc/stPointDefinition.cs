using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.DimLoc {
    /// <summary>
    /// Each UInt16 followed by a Single gets 2 padding bytes, after LongDef and after LatDef.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct stPointDefinition {
        public Single Longitude;       // плавающая точка долготы от координат сканирования
        public UInt16 LongDef;
        public Single Latitude;        // плавающая точка широты от координат сканирования
        public UInt16 LatDef;
        public Single PointHeight; // высота плавающей точки сканирования
        public Single azimuth; // азимут
        /// <summary>
        /// The two UInt16 fields after azimuth share 4 bytes without padding.
        /// </summary>
        public UInt16 NaviSystem; // система координат
        public UInt16 EllipseType; // Тип эллипсоида для сканирования
        public UInt16 XPixel; // пиксель X на экране
        public UInt16 YPixel; // пиксель Y на экране
    }
}
