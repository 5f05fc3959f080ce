/*
 * Plain string key and value pair; data sources and tags look settings up by Key.
 */
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public class VSettingJson
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("value")]
        public string Value { get; set; }

    }
}
