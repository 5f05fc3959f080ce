using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace TORROZO.Conversion.Zaltadex
{
    /// <summary>
    /// A main task of the task server with its sub tasks, as downloaded and as uploaded with the
    /// results.
    /// </summary>
    public class MainTaskPDUZaltadex
    {
        [JsonProperty("id")]
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonProperty("subTasks")]
        [JsonPropertyName("subTasks")]
        public List<SubTaskPDUZaltadex> SubTasks { get; set; } = new List<SubTaskPDUZaltadex>();
    }
}
