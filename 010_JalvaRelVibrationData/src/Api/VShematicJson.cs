/*
 * Schematic reply for a folder: the image size, the picture as Base64 text, and the sensors placed
 * on it. GetSensorStatus turns these sensors into a VTaskSensorStatus with one incomplete entry
 * per relevant parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Web;

namespace JalvaRel.Vibration.Data.Api
{
    public class VShematicJson : VBaseResponseJson
    {
        [JsonPropertyName("folderid")]
        public long FolderId { get; set; }

        [JsonPropertyName("width")]
        public int Width { get; set; }

        [JsonPropertyName("height")]
        public int Height { get; set; }

        [JsonPropertyName("bitmap")]
        public string Bitmap { get; set; }

        [JsonPropertyName("sensors")]
        public List<VSensorJson> Sensors { get; set; } = new List<VSensorJson>();

        /// <summary>
        /// Convert.FromBase64String throws ArgumentNullException for a null Bitmap and
        /// FormatException for invalid Base64.
        /// </summary>
        public byte[] GetImageData()
        {
            return Convert.FromBase64String(Bitmap);
        }

        /// <summary>
        /// Example: sensor 5 has keys a and b, tag a lists b as a companion, b lists none, and
        /// capableOf holds b. Then a is dropped, and b passes, giving entry (5, b, incomplete).
        /// </summary>
        public VTaskSensorStatus GetSensorStatus(VNodeJson node, bool isViewer, HashSet<string> capableOf)
        {
            var result = new VTaskSensorStatus() { FolderId = FolderId };
            foreach (var s in Sensors)
            {
                var keys = node.GetUniqueTagKeys(s.Parameters.Select(p => p.Key));
                foreach(var k in keys)
                {
                    if(!capableOf.Contains(k))
                    {
                        continue;
                    }
                    result.Set(k, s.Id, false);
                }
            }
            return result;
        }

    }
}
