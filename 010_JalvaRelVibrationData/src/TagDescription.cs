/*
 * Models per-tag configuration stored as XML. A TagInfo holds a tag's own settings, thresholds and
 * enum labels, while TagDescription entries loaded from .tdcl files supply defaults keyed by tag
 * key. A description can name a base description: ToDictionary links them, and lookups on a
 * description fall back along that Base chain. The TagDescriptinTools extensions resolve each
 * setting by checking the TagInfo first and then the matching description chain, converting raw
 * strings to ints, bools or lists. TagDescriptionCollection.Current is a static slot where such a
 * dictionary can be kept for shared use.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using netExtensionLib.Xml;

namespace JalvaRel.Vibration.Data
{
    /// <summary>
    /// XML-stored threshold entry; every property is an attribute, and IsRow stays false when its
    /// attribute is absent.
    /// </summary>
    public class Threshold
    {
        [XmlAttribute("state")]
        public int State { get; set; }

        [XmlAttribute("value")]
        public double Value { get; set; }

        /// <summary>
        /// -1 Меньше то | 1 Больше то
        /// </summary>
        [XmlAttribute("sign")]
        public int Sign { get; set; }

        [XmlAttribute("row")]
        public bool IsRow { get; set; } = false;
    }

    public class TagEnumSettings : BaseSettings
    {
        /// <summary>
        /// Converts each item key to an int, silently skipping keys that fail conversion and any
        /// later duplicates, so the first label for a number wins. Returns true only when at least
        /// one entry survives; keys 1, x, 1 give one entry.
        /// </summary>
        public bool GetDictionary(out Dictionary<int, string> result)
        {
            result = new Dictionary<int, string>();

            try
            {
                foreach (var item in Items)
                {
                    try
                    {
                        var key = Convert.ToInt32(item.Key);

                        if(!result.ContainsKey(key))
                            result.Add(key, item.Value);
                    }
                    catch
                    {
                    }
                }

                return result.Count > 0;
            }
            catch
            {
                return false;
            }
        }
    }

    public class TagSettings : BaseSettings
    {
        /// <summary>
        /// Starts with empty thresholds and an empty enum, so resolution code can read their Count
        /// without null checks.
        /// </summary>
        public TagSettings()
        {
            Thresholds = new List<Threshold>();
            Enum = new TagEnumSettings();
        }

        public List<Threshold> Thresholds { get; set; }

        public TagEnumSettings Enum { get; set; }
    }

    public class TagInfo
    {
        [XmlAttribute("key")]
        public string Key { get; set; }

        public static TagInfo FromXml(string xml)
        {
            return xml.StringDeserializeAs<TagInfo>();
        }

        public string ToXml()
        {
            return this.StringSerializeAs();
        }

        public TagSettings Settings { get; set; } = new TagSettings();
    }

    public class TagDescriptionCollection
    {
        public const string EXT = "tdcl";

        [XmlAttribute("culture")]
        public string Cunture { get; set; }

        /// <summary>
        /// Process-wide shared dictionary that is set from outside; nothing in this class fills it.
        /// </summary>
        public static ConcurrentDictionary<string, TagDescription> Current { get; set; }

        public static TagDescriptionCollection FromFile(string path)
        {
            return path.FileDeserializeAs<TagDescriptionCollection>();
        }

        public void SaveFile(string path)
        {
            this.FileSerializeAs(path);
        }

        public ConcurrentDictionary<string, TagDescription> ToDictionary()
        {
            return Items.ToDictionary();
        }

        public static List<TagDescriptionCollection> LoadDescriptions(string path)
        {
            var result = new List<TagDescriptionCollection>();

            // Only the top directory is scanned. A file that fails to deserialize is skipped
            // without notice, so a broken .tdcl file just drops its descriptions.
            foreach (var file in Directory.EnumerateFiles(path, $"*.{EXT}", SearchOption.TopDirectoryOnly))
            {
                try
                {
                    result.Add(TagDescriptionCollection.FromFile(file));
                }
                catch
                {
                }
            }

            return result;
        }

        public List<TagDescription> Items { get; set; } = new List<TagDescription>();
    }

    public class TagDescription
    {
        [XmlAttribute("key")]
        public string Key { get; set; }

        /// <summary>
        /// Ключ тэга на основе которого будет строадться этот тэг.
        /// </summary>
        [XmlAttribute("base")]
        public string BasedOn { get; set; }

        [XmlIgnore]
        public TagDescription Base { get; set; }

        /// <summary>
        /// Looks in this description's own items first, then recurses into Base. A derived
        /// description therefore overrides single keys and inherits the rest. Returns null when no
        /// level defines the key.
        /// </summary>
        public KVParam GetSetting(string key)
        {
            var setting = Settings.Items?.FirstOrDefault(p => p.Key == key);
            if (setting != null)
                return setting;

            if (Base != null)
                return Base.GetSetting(key);


            return null;
        }

        public HashSet<string> GetAllKeys()
        {
            var result = new HashSet<string>();

            AllKeys(result);

            return result;
        }

        /// <summary>
        /// Gathers keys from this level and then every base level into one set, so a key defined at
        /// several levels appears once.
        /// </summary>
        private void AllKeys(HashSet<string> keys)
        {
            foreach (var key in Settings.Items.Select(i => i.Key))
            {
                if (!keys.Contains(key))
                    keys.Add(key);
            }

            if (Base != null)
            {
                Base.AllKeys(keys);
            }
        }

        /// <summary>
        /// The first level with a non-empty threshold list supplies the whole list; lists are not
        /// merged across levels. Null means no level has any thresholds.
        /// </summary>
        public List<Threshold> GetThresholds()
        {
            if (Settings.Thresholds.Count > 0)
                return Settings.Thresholds;

            if (Base != null)
                return Base.GetThresholds();
            
            return null;
        }

        /// <summary>
        /// Same rule as GetThresholds: the nearest level with enum items wins outright, else the
        /// result is null.
        /// </summary>
        public TagEnumSettings GetEnum()
        {
            if (Settings.Enum != null && Settings.Enum.Items.Count > 0)
                return Settings.Enum;
            
            if (Base != null)
                return Base.GetEnum();
            
            return null;
        }

        public TagSettings Settings { get; set; } = new TagSettings();


    }

    public static class TagDescriptinTools
    {
        /// <summary>
        /// When two descriptions share a key, TryAdd keeps the first. The second pass sets Base
        /// from BasedOn; a BasedOn that names no loaded key leaves Base null, so that description
        /// resolves on its own.
        /// </summary>
        public static ConcurrentDictionary<string, TagDescription> ToDictionary(this IEnumerable<TagDescription> items)
        {
            var result = new ConcurrentDictionary<string, TagDescription>();

            foreach (var item in items)
                result.TryAdd(item.Key, item);

            //Связываем базовые элементы.
            foreach (var item in result)
            {
                if (string.IsNullOrEmpty(item.Value.BasedOn))
                    continue;

                TagDescription basedOn;

                if (result.TryGetValue(item.Value.BasedOn, out basedOn))
                {
                    item.Value.Base = basedOn;
                }
            }

            return result;
        }

        /// <summary>
        /// Fixes the decimal separator to a dot for GetDisableValue's conversion, whatever the
        /// current culture.
        /// </summary>
        private static NumberFormatInfo Nfi = new NumberFormatInfo { NumberDecimalSeparator = "." };

        public static string GetName(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults) => info.GetTagSetting("name", defaults);

        public static string GetGroup(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults) => info.GetTagSetting("group", defaults);

        public static string GetUnits(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults) => info.GetTagSetting("units", defaults);

        /// <summary>
        /// Returns null when the setting is absent or not an integer: 12 gives 12, while 1.5 or abc
        /// gives null.
        /// </summary>
        public static int? GetDisableValue(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults)
        {
            try
            {
                var data = info.GetTagSetting("disable-value", defaults);
                if (!string.IsNullOrEmpty(data))
                    return Convert.ToInt32(data, Nfi);
                return null;
            }
            catch
            {
                return null;
            }
        }

        public static bool GetCheckedByDefault(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults) => info.GetTagSettingBool("check", defaults);

        public static bool GetSkipSameValues(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults) => info.GetTagSettingBool("skip-same", defaults);

        public static bool IsState(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults) => info.GetTagSettingBool("state", defaults);

        public static bool IsTrend(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults) => info.GetTagSettingBool("trend", defaults);

        /// <summary>
        /// The tag's own list wins when it is non-empty. Otherwise the description chain's list is
        /// used, and if that is also empty the tag's own empty list comes back, not null.
        /// </summary>
        public static List<Threshold> GetThresholds(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults)
        {
            if (info.Settings.Thresholds.Count == 0)
            {
                TagDescription description;

                if (defaults.TryGetValue(info.Key, out description))
                {
                    var items = description.GetThresholds();

                    if (items != null && items.Count > 0)
                        return items;

                }
            }

            return info.Settings.Thresholds;
        }

        public static bool HasThresholds(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults)
        {
            var items = info.GetThresholds(defaults);
            return items != null && items.Count > 0;
        }

        public static bool IsDisabledForTask(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults) => info.GetTagSettingBool("no-task", defaults);

        public static bool IsEnum(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults) => info.GetTagSettingBool("enum", defaults);

        /// <summary>
        /// Same fallback as GetThresholds; it returns the tag's own empty enum settings when no
        /// description has items.
        /// </summary>
        public static TagEnumSettings GetEnum(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults)
        {
            if (info.Settings.Enum.Items.Count == 0)
            {
                TagDescription description;

                if (defaults.TryGetValue(info.Key, out description))
                {
                    var items = description.GetEnum();

                    if (items != null && items.Items.Count > 0)
                        return items;
                }
            }

            return info.Settings.Enum;
        }

        /// <summary>
        /// Splits on the / separator and trims each part, so a / b gives a and b. Empty parts
        /// between doubled separators are kept.
        /// </summary>
        public static List<string> GetWith(this TagInfo info, ConcurrentDictionary<string, TagDescription> defaults)
        {
            var result = new List<string>();
            var with = info.GetTagSetting("with", defaults);
            if (!string.IsNullOrEmpty(with))
            {
                foreach (var kind in Regex.Split(with, VConsts.TagSettings.Tools.WithSeparator))
                {
                    result.Add(kind.Trim());
                }
            }

            return result;
        }

        /// <summary>
        /// A setting counts as true only when it parses as an integer above zero. 1 or 5 is true,
        /// while 0, -1, the text true or an unset key is false.
        /// </summary>
        public static bool GetTagSettingBool(this TagInfo info, string key, ConcurrentDictionary<string, TagDescription> defaults)
        {
            try
            {
                var data = info.GetTagSetting(key, defaults);
                if (string.IsNullOrEmpty(data))
                    return false;

                return Convert.ToInt32(data) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The tag's own value wins when it is non-empty. Otherwise, if a description exists under
        /// the tag's key, that description chain's value is returned even when it is null. With no
        /// description or no defaults, the tag's own, possibly empty, value is returned.
        /// </summary>
        public static string GetTagSetting(this TagInfo info, string key, ConcurrentDictionary<string, TagDescription> defaults)
        {
            var result = info.Settings.ByKey(key);
            if (string.IsNullOrEmpty(result) && defaults != null)
            {
                TagDescription description;
                if (defaults.TryGetValue(info.Key, out description))
                    return description.GetSetting(key)?.Value;
            }

            return result;
        }
    }
}
