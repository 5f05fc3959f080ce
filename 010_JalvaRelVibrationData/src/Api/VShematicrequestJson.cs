/*
 * Schematic request: folder id and wanted image width and height, sent with the inherited auth by
 * GetSchematic.
 */
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public class VShematicrequestJson : VBaseRequestJson
    {
        [JsonPropertyName("folderid")]
        public long FolderId { get; set; }

        [JsonPropertyName("width")]
        public int Width { get; set; }

        [JsonPropertyName("height")]
        public int Height { get; set; }

    }
}
