/*
 * Collects comparison results in a thread-safe bag beside the full array of envelopes.
 */
using System.Collections.Concurrent;

namespace JalvaRel.PdExpert
{
	public class EnvelModelResult
	{
		public ConcurrentBag<EnvelComparsionResult> Comparsion { get; internal set; } = new ConcurrentBag<EnvelComparsionResult>();

		public Envel[] All { get; set; }
	}
}
