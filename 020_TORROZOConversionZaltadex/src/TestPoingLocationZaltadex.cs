/*
 * Holds a test point's coordinates as strings, as exchanged in JSON, and adds a computed check
 * that a usable position is present.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace TORROZO.Conversion.Zaltadex
{
    public class TestPoingLocationZaltadex
    {
        [JsonProperty("longitude")]
        [JsonPropertyName("longitude")]
        public string Longitude { get; set; }

        [JsonProperty("latitude")]
        [JsonPropertyName("latitude")]
        public string Latitude { get; set; }

        /// <summary>
        /// Altitude is optional, since IsValid does not look at it.
        /// </summary>
        [JsonProperty("altitude")]
        [JsonPropertyName("altitude")]
        public string Altitude { get; set; }

        /// <summary>
        /// Both serializers skip this derived flag. It is true only when longitude and latitude are
        /// both non-null and non-empty, so an empty latitude "" gives false.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsValid => !string.IsNullOrEmpty(Longitude) && !string.IsNullOrEmpty(Latitude);
    }
}
