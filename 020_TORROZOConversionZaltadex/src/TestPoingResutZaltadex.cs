/*
 * Holds one classification result from JSON: a numeric type code, its probability, and a typed
 * view of that code.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace TORROZO.Conversion.Zaltadex
{
    public class TestPoingResutZaltadex
    {
        [JsonProperty("pdtype")]
        [JsonPropertyName("pdtype")]
        public int Type { get; set; }

        [JsonProperty("prob")]
        [JsonPropertyName("prob")]
        public float Prob { get; set; }

        /// <summary>
        /// A plain cast of Type, so a code with no named PdType member still converts, to an
        /// unnamed value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public PdType PDType => (PdType)Type;
    }
}
