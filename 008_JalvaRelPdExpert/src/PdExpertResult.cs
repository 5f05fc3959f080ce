using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.PdExpert
{
	/// <summary>
	/// The domains found per channel by one analysis. AddDomain may be called from several
	/// threads at once.
	/// </summary>
	public sealed class PdExpertResult
	{
		private readonly SortedDictionary<int, List<PDDomain>> _domains = new SortedDictionary<int, List<PDDomain>>();

		public PdExpertResult(PdExpertSettings settings)
		{
			Settings = settings;
		}

		public PdExpertSettings Settings { get; }

		public void AddDomain(int channel, PDDomain domain)
		{
			lock (_domains)
			{
				if (!_domains.TryGetValue(channel, out var list))
					_domains.Add(channel, list = new List<PDDomain>());
				list.Add(domain);
			}
		}

		/// <summary>
		/// Every domain, in channel order.
		/// </summary>
		public PDDomain[] All
		{
			get
			{
				lock (_domains)
					return _domains.Values.SelectMany(d => d).ToArray();
			}
		}
	}
}
