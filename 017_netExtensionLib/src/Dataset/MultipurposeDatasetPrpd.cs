/*
 * Result of GetPrpd: an Mx by My ushort matrix with its Min and Max, the channel, and amplitude,
 * frequency and duration that stay NaN when absent.
 */
namespace netExtensionLib.Dataset
{
	public class MultipurposeDatasetPrpd
	{
		public ushort[,] Data { get; set; }
		public int Mx { get; set; }
		public int My { get; set; }
		public double Min { get; set; }
		public double Max { get; set; }
		public int Channel { get; set; }
		public double Amplitude { get; set; } = double.NaN;
		public double Frequency { get; set; } = double.NaN;
		public double Duration { get; set; } = double.NaN;
	}
}
