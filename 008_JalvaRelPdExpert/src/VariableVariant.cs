namespace JalvaRel.PdExpert
{
	/// <summary>
	/// An operand of a rule: either the constant Value (Parameter null) or the parameter of one
	/// defect zone.
	/// </summary>
	public class VariableVariant
	{
		public ParameterType? Parameter { get; set; }

		public int Zone { get; set; }

		public double Value { get; set; }
	}
}
