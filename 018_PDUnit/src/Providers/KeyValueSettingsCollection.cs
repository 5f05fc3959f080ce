/*
 * Keeps string settings in a list of key/value pairs; the indexer reads or updates the first entry
 * whose key matches, appending one when none does.
 */
using System.Collections.Generic;
using System.Linq;

namespace PDUnit.Providers
{
	public class KeyValueSettingsCollection
	{
		public List<KeyValue> Items { get; } = new List<KeyValue>();

		public string this[string key]
		{
			// An unknown key reads as null.
			get => Items?.FirstOrDefault(i => i.Key == key)?.Value;
			set
			{
				var item = Items?.FirstOrDefault(i => i.Key == key);
				if (item == null)
				{
					item = new KeyValue { Key = key };
					Items?.Add(item);
				}

				item.Value = value;
			}
		}
	}
}
