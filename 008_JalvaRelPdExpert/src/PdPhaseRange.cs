namespace JalvaRel.PdExpert
{
	/// <summary>
	/// A phase window of a found pattern: Center ± Width / 2 degrees.
	/// </summary>
	public class PdPhaseRange
	{
		public PdPhaseRange(double center, double width)
		{
			Center = center;
			Width = width;
		}

		public double Center { get; }

		public double Width { get; }
	}
}
