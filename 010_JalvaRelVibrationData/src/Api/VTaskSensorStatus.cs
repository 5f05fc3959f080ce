/*
 * Tracks, for one folder, which measurement parameters of which sensors are done, keyed by sensor
 * id and then parameter name in nested concurrent dictionaries. GetSensorStatus seeds entries as
 * incomplete through Set. Later Set calls mark them completed and may record a value and an alarm.
 * The query members report completion per parameter, per sensor or overall.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.Vibration.Data.Api
{
    public class VTaskSensorStatus
    {
        // Идентификатор папки, в которой будем искать сенсоры
        public long FolderId { get; set; } = -1;

        /// <summary>
        /// Первый индекс- номер сенсора, второй Имя измерения
        /// </summary>
        public ConcurrentDictionary<int, ConcurrentDictionary<string, VTaskParameter>> Parameters { get; } = new ConcurrentDictionary<int, ConcurrentDictionary<string, VTaskParameter>>();

        public void Clear()
        {
            Parameters.Clear();
        }

        /// <summary>
        /// False when either the sensor or the parameter has no entry yet.
        /// </summary>
        public  bool IsTaskCompleted(string parameterName, int sensorId)
        {
            if (Parameters.TryGetValue(sensorId, out var sensorDict))
            {
                if (sensorDict.TryGetValue(parameterName, out var parameter))
                {
                    return parameter.IsCompleted;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates entries on demand. If another thread adds the same entry first, the stored
        /// object is the one updated here.
        /// </summary>
        public void Set(string parameterName, int sensorId, bool isCompleted, VSensorJson sensor = null, double? value = null, double? threshold = null)
        {
            if (!Parameters.TryGetValue(sensorId, out var sensorDict))
            { 
                sensorDict = Parameters.GetOrAdd(sensorId, new ConcurrentDictionary<string, VTaskParameter>());
            }    
            if(!sensorDict.TryGetValue(parameterName, out var parameter))
            {
                parameter = sensorDict.GetOrAdd(parameterName, new VTaskParameter() { Name = parameterName });
            }
            // Marking an entry incomplete wipes Alarm and Value. Marking it complete without all
            // of sensor, value and threshold keeps the stored Value and Alarm.
            parameter.IsCompleted = isCompleted;
            if(!isCompleted)
            {
                parameter.Alarm = false;
                parameter.Value = null;
            }
            else
            {
                if (sensor!=null && value.HasValue && threshold.HasValue)
                {
                    // Проверим уровень сигнала
                    parameter.Value = value;
                    // The test is strictly greater: value 5.2 with threshold 5 raises the alarm,
                    // but value 5 with threshold 5 does not.
                    parameter.Alarm = value.Value > threshold.Value;
                }
            }
        }

        /// <summary>
        /// A sensor counts when all its parameters are completed; All over an empty inner
        /// dictionary is true.
        /// </summary>
        public int[] GetCompleted()
        {
            return Parameters
                .Where(p => p.Value.Values.All(i => i.IsCompleted))
                .Select(i => i.Key)
                .ToArray();
        }

        /// <summary>
        /// For each completed sensor, state is 2 if any parameter alarmed, otherwise 0. Value comes
        /// from the valued parameter enumerated last, so with two valued parameters the choice
        /// follows dictionary enumeration order.
        /// </summary>
        public Dictionary<int, KeyValuePair<double?, int>> GetCompletedWithValues()
        {
            var result = new Dictionary<int, KeyValuePair<double?, int>>();
            foreach (var sensor in Parameters.Where(p => p.Value.Values.All(i => i.IsCompleted)))
            {
                if (result.ContainsKey(sensor.Key))
                    continue;

                double? value = null;
                int state = 0;
                foreach (var parameter in sensor.Value.Values)
                {
                    if (parameter.Alarm) state = 2;
                    if (parameter.Value.HasValue) value = parameter.Value.Value;
                }
                result.Add(sensor.Key, new KeyValuePair<double?, int>(value, state));
            }
            return result;
        }

        /// <summary>
        /// Also true when no sensors are registered at all.
        /// </summary>
        public bool IsAllCompleted
        {
            get => Parameters.Values.SelectMany(v => v).All(p => p.Value.IsCompleted);
        }
    }

    public class VTaskParameter
    {
        public string Name { get; set; }
        public double? Value { get; set; }
        public bool IsCompleted { get; set; } = false;
        public bool Alarm { get; set; }
    }
}
