/*
 * A tag on a data source, with its key and settings. GetWith reads the "with" setting as a
 * slash-separated list of companion keys, and GetSetting reads any setting by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace JalvaRel.Vibration.Data.Api
{
    public class VTagJson
    {
        [JsonPropertyName("id")]
        public long Id { get; set; }

        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("settings")]
        public List<VSettingJson> Settings { get; set; } = new List<VSettingJson>();

        /// <summary>
        /// "vel / acc" gives ["vel", "acc"]. Empty pieces survive, so "a//b" yields an empty middle
        /// entry. On an exception, the entries gathered so far are returned.
        /// </summary>
        public List<string> GetWith()
        {
            var result = new List<string>();
            try
            {
                var with = Settings.FirstOrDefault(s => s.Key == "with");
                if (!string.IsNullOrEmpty(with?.Value))
                {
                    foreach (var i in Regex.Split(with.Value, "/"))
                    {
                        result.Add(i.Trim());
                    }
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Returns the first setting with this key, or null when there is none.
        /// </summary>
        public string GetSetting(string key)
        {
            var setting = Settings.FirstOrDefault(s => s.Key == key);
            return setting?.Value;
        }

        public override string ToString() => Key;
    }
}
