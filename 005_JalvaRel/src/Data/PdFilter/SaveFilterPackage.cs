/*
 * Saves and restores filter state as one serialized string of SaveFilterItem records keyed by
 * filter Id. Filters that do not implement IFilterSave are neither saved nor restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using netExtensionLib.Xml;

namespace JalvaRel.Data.PdFilter
{
    public class SaveFilterPackage
    {
        private List<SaveFilterItem> _items = new List<SaveFilterItem>();

        public List<SaveFilterItem> Items { get => _items; set => _items = value; }

        public static string GetSaveString(IEnumerable<IPDFilter> filters)
        {
            var fp = new SaveFilterPackage();

            foreach (var filter in filters)
            {
                if (filter is IFilterSave f)
                {
                    fp.Items.Add(new SaveFilterItem
                    {
                        IsChecked = filter.IsChecked,
                        Relations = filter.Relations,
                        Id = filter.Id,
                        Settings = f.SaveSettings()
                    });
                }
            }

            // Relations are serialized as they stand at this moment, together with each filter's
            // own settings string.
            return fp.StringSerializeAs();
        }

        public static void InitFilters(IEnumerable<IPDFilter> filters, string settings, int maxChannels)
        {
            if (string.IsNullOrEmpty(settings))
            {
                return;
            }

            // This is an inner join on Id: saved items with no matching filter are skipped, and so
            // are filters with no saved item. Duplicate Ids yield one pass per pair, and the last
            // pass wins.
            foreach (var item in settings.StringDeserializeAs<SaveFilterPackage>().Items.Join(filters.OfType<IFilterSave>(), a => a.Id, b => b.Id, (a, b) => new { i = a, f = b }))
            {
                // A failure on one filter is swallowed so the remaining filters still load. For
                // example, a saved item without relations fails before its settings load.
                try
                {
                    // Relations and the checked state are restored only when the saved grid has no
                    // more rows than maxChannels. For example, 8 saved rows with maxChannels 6
                    // keeps the current relations, but the filter's own settings still load.
                    if (item.f is IPDFilter f && item.i.Relations.Items.Count <= maxChannels)
                    {
                        f.Relations = item.i.Relations;
                        f.IsChecked = item.i.IsChecked;
                    }

                    item.f.LoadSettings(item.i.Settings);
                }
                catch { }
            }
        }
    }

    public class SaveFilterItem
    {
        public bool IsChecked { get; set; }

        public int Id { get; set; }

        public string Settings { get; set; }

        public FilterChannelRelationCollection Relations { get; set; }
    }
}
