/*
 * Tree request: the node id from IdRequestJson plus flags and a source-key filter.
 * RequestTreeNodes sets every field, overwriting these initial values.
 */
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public class VNodeRequestJson : IdRequestJson
    {
        [JsonPropertyName("recursive")]
        public bool Recursive { get; set; }  = true;
        
        [JsonPropertyName("loadsettings")]
        public bool Loadsettings { get; set; }  = true;

        [JsonPropertyName("sourcekeyfilter")]
        public string SourceKeyFilter { get; set; }  = null;

        [JsonPropertyName("all")]
        public bool All { get; set; } = false;
    }
}
