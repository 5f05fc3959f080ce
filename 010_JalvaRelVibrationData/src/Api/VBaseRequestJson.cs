/*
 * Base for request bodies: holds the auth object sent as "auth".
 */
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public abstract class VBaseRequestJson
    {
        [JsonPropertyName("auth")]
        public VAuthJson Auth { get; set; }
    }
}
