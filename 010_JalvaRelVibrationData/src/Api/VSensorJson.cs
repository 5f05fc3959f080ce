/*
 * Sensor entry of a schematic reply: an integer id, four further integer fields sent as ix, x, y
 * and r, and the parameters whose keys GetSensorStatus checks.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public class VSensorJson
    {        
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("ix")]
        public int Ix { get; set; }

        [JsonPropertyName("x")]
        public int X { get; set; }

        [JsonPropertyName("y")]
        public int Y { get; set; }

        [JsonPropertyName("r")]
        public int R { get; set; }

        [JsonPropertyName("parameters")]
        public List<VSensorParameterJson> Parameters { get; set; } = new List<VSensorParameterJson>();
    }
}
