/*
 * Models a login reply whose token sits one level down, under "data", beside the fields the base
 * response class adds.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace TORROZO.Conversion.Zaltadex
{
    public class AuthResponseZaltadex : ResponseBaseZaltadex
    {
        [JsonPropertyName("data")]
        [JsonProperty("data")]
        public AuthResponseDataZaltadex Data { get; set; }
    }

    /// <summary>
    /// Read as Data.Token; Data stays null when the reply has no "data" object.
    /// </summary>
    public class AuthResponseDataZaltadex
    {
        [JsonPropertyName("token")]
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
