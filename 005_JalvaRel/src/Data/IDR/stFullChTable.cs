/*
 * A pair of stChTable blocks stored inline: 2 × 1536 values, 6144 bytes in all.
 */
namespace JalvaRel.Data.IDR
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Ansi, Pack = 4)]
	public struct stFullChTable // описание 16 tg капаситанса
	{
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
		public stChTable[] Values;
	}
}
