/*
 * Builds and reads the JSON payload of a QR code that carries a folder id and a fixed source
 * marker. It also adds generic extension methods that turn objects into JSON strings or UTF-8 byte
 * arrays and back. Newtonsoft.Json does the work throughout.
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace JalvaRel.Vibration.Data.Api
{
    public class JsonQR
    {
        [JsonPropertyName("id")]
        public long Id { get; set; }

        [JsonPropertyName("s")]
        public string S { get; set; }

        public static string Create(long folderId)
        {
            return JsonConvert.SerializeObject(new JsonQR
            {
                Id = folderId,
                S = VConsts.QRCode.Source,
            });
        }

        /// <summary>
        /// Has three outcomes. It returns the parsed item when its S equals the source marker, and
        /// null when the payload parses but S differs. It returns an item with Id long.MinValue
        /// when parsing throws, which also covers the JSON text null, whose null item fails the S
        /// check.
        /// </summary>
        public static JsonQR Parse(string qrCodeData)
        {
            try
            {
                var item = JsonConvert.DeserializeObject<JsonQR>(qrCodeData);
                if (item.S != VConsts.QRCode.Source)
                    return null;

                return item;
            }
            catch
            {
                return new JsonQR { Id = long.MinValue };
            }
        }
    }

    public static class JSonTools
    {
        public static Encoding Encoding { get; } = Encoding.UTF8;

        public static string SaveAsJson<T>(this T item) where T : class
        {
            return JsonConvert.SerializeObject(item);
        }

        public static byte[] SaveAsByteArrayJson<T>(this T item) where T : class
        {
            return Encoding.GetBytes(item.SaveAsJson());
        }

        public static T ParseAsJson<T>(this byte[] data) where T : class
        {
            return JsonConvert.DeserializeObject<T>(Encoding.GetString(data));
        }
    }
}
