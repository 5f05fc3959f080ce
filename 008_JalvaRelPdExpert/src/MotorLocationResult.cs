using JalvaRel.Data.Processing;

namespace JalvaRel.PdExpert
{
	/// <summary>
	/// Where a motor's discharge source was located.
	/// </summary>
	public class MotorLocationResult
	{
		public MotorLocationResultType Type { get; set; }
	}
}
