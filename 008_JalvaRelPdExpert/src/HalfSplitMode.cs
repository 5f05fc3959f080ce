namespace JalvaRel.PdExpert
{
	/// <summary>
	/// How a 256-column device matrix is analysed: whole, or as its two half-periods.
	/// </summary>
	public enum HalfSplitMode
	{
		None = 0,
		SplitInto256colums = 1
	}
}
