using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace TORROZO.Conversion.Zaltadex
{
    /// <summary>
    /// A sub task: one kind of measurement ("02" … "07") over a list of clearances.
    /// </summary>
    public class SubTaskPDUZaltadex
    {
        [JsonProperty("id")]
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonProperty("clearances")]
        [JsonPropertyName("clearances")]
        public List<ClearanceTaskPDUZaltadex> Clearances { get; set; } = new List<ClearanceTaskPDUZaltadex>();
    }
}
