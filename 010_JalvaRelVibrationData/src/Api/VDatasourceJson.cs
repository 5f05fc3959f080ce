/*
 * A data source of a tree node, with its tags, its settings, and the times its measurement task
 * was last scheduled and completed. IsPending decides from these times whether a new measurement
 * is due.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public class VDatasourceJson
    {
        [JsonPropertyName("id")]
        public long Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("taskscheduled")]
        public DateTime? TaskScheduled { get; set; }

        [JsonPropertyName("taskcompleted")]
        public DateTime? TaskCompleted { get; set; }

        [JsonPropertyName("tags")]
        public List<VTagJson> Tags { get; set; } = new List<VTagJson>();

        [JsonPropertyName("settings")]
        public List<VSettingJson> Settings { get; set; } = new List<VSettingJson>();

        /// <summary>
        /// A measurement is due when the task never completed, when it was scheduled after the last
        /// completion, or when the last completion is older than the interval.
        /// </summary>
        public bool IsPending()
        {
            if (!TaskCompleted.HasValue)
                return true;
            else if (TaskScheduled.HasValue && TaskScheduled.Value > TaskCompleted.Value)
                return true;
            else
            {
                // Проверим интервал измерений. если его нет - использует дефолтный
                var interval = Settings.FirstOrDefault(s => s.Key == "measure-interval");
                if (interval != null)
                {
                    // The setting counts whole days. With "2" and a completion three days ago, the
                    // gap exceeds two days and the source is pending. A non-numeric value makes
                    // Convert.ToInt32 throw FormatException.
                    if (DateTime.Now - TaskCompleted.Value > TimeSpan.FromDays(Convert.ToInt32(interval.Value)))
                        return true;
                }
                else if (DateTime.Now - TaskCompleted.Value > VConsts.MeasurementIntervals.DefaultInterval)
                    return true;
                return false;
            }
        }
    }
}
