using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace TORROZO.Conversion.Zaltadex
{
    /// <summary>
    /// A clearance (equipment) with its test points; SN orders it when the server sends one.
    /// </summary>
    public class ClearanceTaskPDUZaltadex
    {
        [JsonProperty("id")]
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonProperty("sn")]
        [JsonPropertyName("sn")]
        public int? SN { get; set; }

        [JsonProperty("testPoints")]
        [JsonPropertyName("testPoints")]
        public List<TestPoingPDUZaltadex> TestPoints { get; set; } = new List<TestPoingPDUZaltadex>();
    }
}
