/*
 * One sensor parameter: its key, which GetSensorStatus matches against tag keys, and an optional
 * number sent as th.
 */
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public class VSensorParameterJson
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("th")]
        public double? Th { get => th; set => th = value; }
    
        [JsonIgnore]
        private double? th = null;
    }
}
