using System.Collections.ObjectModel;

namespace JalvaRel.PdExpert
{
	/// <summary>
	/// Rules that take part in a defect's verdict with one relation (see PdExpert).
	/// </summary>
	public class RuleGroup
	{
		public RuleGroupRelation Relation { get; set; } = RuleGroupRelation.And;

		public ObservableCollection<Rule> Rules { get; set; } = new ObservableCollection<Rule>();
	}
}
