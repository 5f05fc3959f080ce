using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.PdExpert
{
	/// <summary>
	/// A condition on a defect's zone parameters: (Left Relation Right) Comparison Threshold.
	/// With Relation None the left operand alone is compared.
	/// </summary>
	public class Rule
	{
		public enum VariableRelation
		{
			None = 0,
			Add,
			Substract,
			Devide,
			Multiply,
			PercentOf
		}

		public enum RuleComparison
		{
			Less,
			LessOrEqual,
			Equal,
			GreaterOrEqual,
			Greater
		}

		public int Order { get; set; }

		public VariableVariant Left { get; set; } = new VariableVariant();

		public VariableRelation Relation { get; set; }

		public VariableVariant Right { get; set; } = new VariableVariant();

		public RuleComparison Comparison { get; set; } = RuleComparison.Greater;

		public VariableVariant Threshold { get; set; } = new VariableVariant();

		/// <summary>
		/// The value of an operand: its constant, or its parameter read from the zone of that id.
		/// A zone that was not calculated reads as 0.
		/// </summary>
		public static double GetValue(IEnumerable<DefectParameters.Parameter> parameters, VariableVariant variable)
		{
			if (variable == null)
				return 0;
			if (!variable.Parameter.HasValue)
				return variable.Value;
			var zone = parameters?.FirstOrDefault(p => p != null && p.ZoneId == variable.Zone);
			return zone == null ? 0 : zone[variable.Parameter.Value];
		}

		/// <summary>
		/// Evaluates the rule on the zone parameters. deviceType and groups do not enter the
		/// condition.
		/// </summary>
		public bool Passes(IEnumerable<DefectParameters.Parameter> parameters, string deviceType, List<uint> groups)
		{
			var left = GetValue(parameters, Left);
			if (Relation != VariableRelation.None)
			{
				var defectPower = new DefectPower { V0 = Left, V1 = Right, Relation0 = Relation };
				left = defectPower.Calculate(parameters);
			}
			var threshold = GetValue(parameters, Threshold);

			switch (Comparison)
			{
				case RuleComparison.Less:
					return left < threshold;
				case RuleComparison.LessOrEqual:
					return left <= threshold;
				case RuleComparison.Equal:
					return left == threshold;
				case RuleComparison.GreaterOrEqual:
					return left >= threshold;
				default:
					return left > threshold;
			}
		}
	}
}
