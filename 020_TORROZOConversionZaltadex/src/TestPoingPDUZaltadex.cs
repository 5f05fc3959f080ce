using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace TORROZO.Conversion.Zaltadex
{
    /// <summary>
    /// A test point: the DAT file sent for it, its noise files, location, and the diagnosis the
    /// server returns (DiagResult, Details).
    /// </summary>
    public class TestPoingPDUZaltadex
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

        [JsonProperty("testFileName")]
        [JsonPropertyName("testFileName")]
        public string TestFileName { get; set; }

        [JsonProperty("bgFileName")]
        [JsonPropertyName("bgFileName")]
        public string BgFileName { get; set; }

        [JsonProperty("location")]
        [JsonPropertyName("location")]
        public TestPoingLocationZaltadex Location { get; set; }

        [JsonProperty("diagResult")]
        [JsonPropertyName("diagResult")]
        public int DiagResult { get; set; }

        [JsonProperty("details")]
        [JsonPropertyName("details")]
        public List<TestPoingResutZaltadex> Details { get; set; }
    }
}
