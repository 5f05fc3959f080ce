/*
 * Defines HF and UHF matrix resolutions for a device. Default uses 32 by 32 for HF and 24 by 24
 * for UHF; Reduced uses 16 by 16 for HF and 32 by 32 for UHF. Each call to either static property
 * builds a new instance.
 */
using System;
namespace JalvaRel.Data
{
	public class PdMatixSettings
	{

		private MatrixResolution _hf=new MatrixResolution(32,32);

		private MatrixResolution _uhf=new MatrixResolution(24,24);

		public MatrixResolution Hf => _hf;

		public MatrixResolution Uhf => _uhf;

		public static PdMatixSettings Default => new PdMatixSettings();

		public static PdMatixSettings Reduced => new PdMatixSettings
		{
			_hf = new MatrixResolution(16, 16),
			_uhf = new MatrixResolution(32, 32)
		};
	}

	/// <summary>
	/// Exposes its two sizes read-only, so a resolution keeps the values it was built with.
	/// </summary>
	public class MatrixResolution
	{
		private readonly Int32 _mx;

		private Int32 _my;

		public MatrixResolution(Int32 mx, Int32 my)
		{
			_mx = mx;
			_my = my;
		}

		public Int32 Mx => _mx;

		public Int32 My => _my;
	}
}
