/*
 * One uploaded dataset: folder and source ids, the measurement time and the values, each written
 * under the lowercase JSON name from its attribute.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public class VValueList
    {
        [JsonPropertyName("folder")]
        public long Folder { get; set; }

        [JsonPropertyName("source")]
        public long Source { get; set; }

        [JsonPropertyName("time")]
        public DateTime Time { get; set; }

        [JsonPropertyName("values")]
        public List<VValueJson> Values { get; set; } = new List<VValueJson>();
    }
}
