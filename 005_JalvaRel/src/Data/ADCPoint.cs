/*
 * Wraps one float sample in a sequential-layout struct whose ToString prints the value.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data
{
	[StructLayout(LayoutKind.Sequential)]
	public struct ADCPoint
	{
		public float Y;

		public override string ToString()
		{
			return Y.ToString();
		}
	}
}
