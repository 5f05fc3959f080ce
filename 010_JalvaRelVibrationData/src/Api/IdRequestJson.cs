/*
 * Request body carrying auth plus an optional numeric id, sent as "id".
 */
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public class IdRequestJson : VBaseRequestJson
    {
        [JsonPropertyName("id")]
        public long? Id { get; set; }
    }
}
