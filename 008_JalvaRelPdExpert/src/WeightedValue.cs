namespace JalvaRel.PdExpert
{
	/// <summary>
	/// A value with its weight.
	/// </summary>
	public sealed class WeightedValue<TA, TC>
	{
		public WeightedValue(TA value, TC weight)
		{
			Value = value;
			Weight = weight;
		}

		public TA Value { get; }

		public TC Weight { get; }
	}
}
