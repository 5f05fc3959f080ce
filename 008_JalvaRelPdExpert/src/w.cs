namespace JalvaRel.PdExpert
{
	/// <summary>
	/// A value A with its weight C.
	/// </summary>
	public sealed class w<TA, TC>
	{
		public w(TA a, TC c)
		{
			A = a;
			C = c;
		}

		public TA A { get; }

		public TC C { get; }
	}
}
