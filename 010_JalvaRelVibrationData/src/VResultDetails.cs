/*
 * Collects per-sensor evaluation results and stores them as XML. Append merges repeated reports
 * for the same sensor into one VSensorResult, keeping the highest state and the earliest warning
 * and alarm times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using netExtensionLib.Xml;

namespace JalvaRel.Vibration.Data
{
    public class VResultDetails
    {
        public List<VSensorResult> SensorResults { get; set; } = new List<VSensorResult>();

        public void Append(int? sensorId, string tag, int state, DateTime? warningTime, DateTime? alarmTime, VDirection direction)
        {
            // Matches on SensorId only, so a null id forms one shared entry. Tag is set only when
            // the entry is created; later calls with another tag leave it unchanged.
            var item = SensorResults.FirstOrDefault(i => i.SensorId == sensorId);

            if (item == null)
            {
                item = new VSensorResult
                {
                    SensorId = sensorId,
                    Tag = tag,
                };

                SensorResults.Add(item);
            }

            // The state only ever increases: reporting 1, then 2, then 0 leaves 2. Direction, by
            // contrast, takes the latest call's value.
            item.State = Math.Max(state, item.State);
            item.SetWorseTime(warningTime, alarmTime);
            item.Direction = direction;
        }

        public string ToXml()
        {
            return this.StringSerializeAs();
        }

        public static VResultDetails FromXml(string xml)
        {
            return xml.StringDeserializeAs<VResultDetails>();
        }
    }

    public class VSensorResult
    {
        [XmlAttribute("st")]
        public int State { get; set; }

        [XmlAttribute("dr")]
        public VDirection Direction { get; set; }

        public int? SensorId { get; set; }

        public string Tag { get; set; }

        public DateTime? TimeWarning { get; set; }

        public DateTime? TimeAlarm { get; set; }

        /// <summary>
        /// Each time keeps the earliest non-null value seen, and a null argument leaves the stored
        /// time alone; warnings at 10:00 then 09:00 keep 09:00.
        /// </summary>
        public void SetWorseTime(DateTime? warningTime, DateTime? alarmTime)
        {
            if (warningTime.HasValue)
            {
                if (!TimeWarning.HasValue)
                    TimeWarning = warningTime;
                else if (warningTime.Value < TimeWarning.Value)
                    TimeWarning = warningTime.Value;
            }

            if (alarmTime.HasValue)
            {
                if (!TimeAlarm.HasValue)
                    TimeAlarm = alarmTime;
                else if (alarmTime.Value < TimeAlarm.Value)
                    TimeAlarm = alarmTime.Value;
            }
        }
    }

    public class RepairDetails
    {
        public string ToXml()
        {
            return this.StringSerializeAs();
        }
    }
}
