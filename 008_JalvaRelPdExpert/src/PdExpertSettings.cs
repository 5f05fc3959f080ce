using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data;

namespace JalvaRel.PdExpert
{
	/// <summary>
	/// Settings of the expert, kept as XML: the defect rules, the classifier and its class
	/// mappings, and further classifier settings (one per usage) in Additional.
	/// </summary>
	public class PdExpertSettings
	{
		public List<PdDefect> Defects { get; set; } = new List<PdDefect>();

		/// <summary>
		/// Channels analysed at the phase shifts 0, 120 and 240.
		/// </summary>
		public List<uint> TripeShiftChannels { get; set; } = new List<uint>();

		public GeneralEquipmentType CurrentEquipmentType { get; set; } = GeneralEquipmentType.Any;

		public HalfSplitMode SplitMode { get; set; }

		public ClassifierSettings ClassifierSettings { get; set; }

		public List<PatternTypeMapping> ClassifierMappings { get; set; } = new List<PatternTypeMapping>();

		public List<PdExpertSettings> Additional { get; set; } = new List<PdExpertSettings>();

		/// <summary>
		/// These settings, then each further settings entry that holds a classifier.
		/// </summary>
		public IEnumerable<PdExpertSettings> GetAllSettings()
		{
			yield return this;
			foreach (var item in Additional.Where(a => a?.ClassifierSettings != null))
				yield return item;
		}
	}
}
