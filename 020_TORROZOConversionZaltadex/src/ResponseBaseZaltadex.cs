using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace TORROZO.Conversion.Zaltadex
{
    /// <summary>
    /// Common part of the task server's replies: a status code and its message.
    /// </summary>
    public class ResponseBaseZaltadex
    {
        [JsonProperty("code")]
        [JsonPropertyName("code")]
        public int Code { get; set; }

        [JsonProperty("msg")]
        [JsonPropertyName("msg")]
        public string Message { get; set; }
    }
}
