/*
 * Carries login credentials as a JSON body. Each property has both Newtonsoft and System.Text.Json
 * attributes, so either serializer uses the same key names.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace TORROZO.Conversion.Zaltadex
{
    public class AuthRequestZaltadex
    {
        [JsonProperty("userAccount")]
        [JsonPropertyName("userAccount")]
        public string UserAccount { get; set; }

        /// <summary>
        /// Serialized under the short key "pwd", not "password".
        /// </summary>
        [JsonProperty("pwd")]
        [JsonPropertyName("pwd")]
        public string Password { get; set; }
    }
}
