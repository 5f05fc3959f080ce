/*
 * Stores calibration factor arrays per bank and channel, split into logical and physical sets.
 * Fast lookups go through dictionaries rebuilt from the serialized lists. The index dictionaries
 * are XmlIgnore, so after FromFile, or after adding entries through BankById or
 * ResetLogical/ResetPhysical, Reindex must run before Logical or Physical can find them. An item
 * already indexed picks up a new factor array at once, because the index holds that same item
 * object.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using netExtensionLib.Xml;

namespace JalvaRel.Data
{
    public class CalibrationBankCollection
    {
        public static CalibrationBankCollection FromFile(string path)
        {
            return path.FileDeserializeAs<CalibrationBankCollection>();
        }

        public List<CalibrationBank> Banks { get; set; } = new List<CalibrationBank>();

        [System.Xml.Serialization.XmlIgnore]
        public System.Collections.Generic.Dictionary<long, CalibrationBank> BanksIndex { get; } = new System.Collections.Generic.Dictionary<long, CalibrationBank>();

        [System.Xml.Serialization.XmlIgnore]
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Returns null when lookups are disabled, the bank id is not indexed, or the channel is
        /// not indexed. Callers must treat null as no calibration.
        /// </summary>
        public double[] Logical(long bankId, int channel)
        {
            if (IsEnabled && BanksIndex.TryGetValue(bankId, out var b) && b.LogicalIndex.TryGetValue(channel, out var item))
                return item.Value;

            return null;
        }

        public double[] Physical(long bankId, int channel)
        {
            if (IsEnabled && BanksIndex.TryGetValue(bankId, out var b) && b.PhysicalIndex.TryGetValue(channel, out var item))
                return item.Value;

            return null;
        }

        public void Reindex()
        {
            CalibrationBank.Reindex(Banks, BanksIndex, i => i.Id);
            foreach (var bank in Banks)
                bank.Reindex();
        }

        /// <summary>
        /// Linear search of Banks that appends a new empty bank when the id is absent. That new
        /// bank stays out of BanksIndex until Reindex.
        /// </summary>
        public CalibrationBank BankById(long id)
        {
            var result = Banks.FirstOrDefault(i => i.Id == id);
            if (result == null)
            {
                result = new CalibrationBank()
                {
                    Id = id
                };
                Banks.Add(result);
            }

            return result;
        }

        /// <summary>
        /// Runs the synchronous load on a thread-pool thread; calling Reindex afterwards is still
        /// the caller's job.
        /// </summary>
        public static async Task<CalibrationBankCollection> FromFileAsync(string path)
        {
            return await Task.Run(() => FromFile(path));
        }

        public void SaveFile(string path)
        {
            this.FileSerializeAs(path);
        }

        public async Task SaveFileAsync(string path)
        {
            await Task.Run(() =>
            {
                SaveFile(path);
            });
        }
    }

    public class CalibrationBank
    {
        public long Id { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public System.Collections.Generic.Dictionary<int, CalibrationBankItem> LogicalIndex { get; } = new System.Collections.Generic.Dictionary<int, CalibrationBankItem>();

        [System.Xml.Serialization.XmlIgnore]
        public System.Collections.Generic.Dictionary<int, CalibrationBankItem> PhysicalIndex { get; } = new System.Collections.Generic.Dictionary<int, CalibrationBankItem>();

        public System.Collections.Generic.List<CalibrationBankItem> Logical { get; } = new System.Collections.Generic.List<CalibrationBankItem>();

        public System.Collections.Generic.List<CalibrationBankItem> Physical { get; } = new System.Collections.Generic.List<CalibrationBankItem>();

        /// <summary>
        /// Finds or creates the item for channel and stores the given array itself, not a copy, so
        /// later changes to that array show through lookups.
        /// </summary>
        private static CalibrationBankItem Reset(int channel, double[] factors, System.Collections.Generic.List<CalibrationBankItem> items)
        {
            var result = items.FirstOrDefault(i => i.Channel == channel);

            if (result == null)
            {
                result = new CalibrationBankItem()
                {
                    Channel = channel
                };
                items.Add(result);
            }

            result.Value = factors;

            return result;
        }

        public void ResetLogical(int channel, double[] factors)
        {
            Reset(channel, factors, Logical);
        }

        public void ResetPhysical(int channel, double[] factors)
        {
            Reset(channel, factors, Physical);
        }

        /// <summary>
        /// Clears and refills index from items. When two items share a key, the first in list order
        /// wins, so later duplicates are never returned by lookups.
        /// </summary>
        public static void Reindex<T, TK>(IEnumerable<T> items, Dictionary<TK, T> index, Func<T, TK> keySelector) { 
            index.Clear();
            foreach (var i in items)
            {
                var k = keySelector(i);
                if (!index.ContainsKey(k))
                    index.Add(k, i);
            }
        }

        public void Reindex()
        {
            Reindex(Logical, LogicalIndex, i => i.Channel);
            Reindex(Physical, PhysicalIndex, i => i.Channel);
        }
    }

    public class CalibrationBankItem
    {
        public int Channel { get; set; }

        public double[] Value{ get; set; }
    }
}
