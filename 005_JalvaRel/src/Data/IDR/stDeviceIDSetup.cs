/*
 * Device identification block of 256 marshalled bytes that ends in a private CRC.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.IDR {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
	public struct stDeviceIDSetup { // настройка общая для прибора
		public UInt32 DeviceNumber;                            // номер прибора
		/// <summary>
		/// Under CharSet.Ansi each char marshals as one byte, so 4+20+20+20+190 places CRC at
		/// offset 254.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public char[] CustomerID;              // Название Заказчика
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public char[] PlantID;                 // Название предприятия
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public char[] ObjectID;                // Название объекта
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 190)]
		public char[] reserved;
		/// <summary>
		/// This field is private, so only marshalling fills it.
		/// </summary>
		private UInt16 CRC;                               // CRC прибора
	}
}
