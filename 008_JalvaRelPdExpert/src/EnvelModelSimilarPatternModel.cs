/*
 * Data holders for the similarity search. A device carries its current and previous data, an
 * optional channel filter and the envelopes built during Process. Each envelope keeps its source
 * and the matches CheckSimilar records. Each match record carries amplitude, angle, group and
 * factor, and ShiftBack brings raw phases onto one scale by adding the channel phase shift.
 */
using JalvaRel.Data;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.PdExpert
{
    public class EnvelModelDevice
    {
        /// <summary>
        /// ID объекта
        /// </summary>
        public long UniqueId { get; set; }
        /// <summary>
        /// Данные текущего прибора
        /// </summary>
        public IPdDevice<IComplexPulse> CurrentData { get; set; }
        /// <summary>
        /// Данные предыдущего прибора
        /// </summary>
        public IPdDevice<IComplexPulse> PreviousData { get; set; }
        /// <summary>
        /// Разрешённые каналы
        /// </summary>
        public HashSet<int> AllowedChannels { get; set; } = new HashSet<int>();
        /// <summary>
        /// Результат обработки 
        /// </summary>
        public List<EnvelModelDeviceEnvel> Result { get; } = new List<EnvelModelDeviceEnvel>();

        /// <summary>
        /// Ключ в кеше
        /// </summary>
        public string CacheKey
        {
            get
            {
                // Channels are sorted, so the key does not depend on insertion order. UniqueId 7
                // with channels {3,1} gives "d-7: 1-3", and an empty set gives "d-7: ".
                return $"d-{UniqueId}: {string.Join("-", AllowedChannels.OrderBy(i => i).Select(c => c))}";
            }
        }
    }

    public class EnvelModelDeviceEnvel
    {
        public EnvelModelDeviceEnvel(Envel source, EnvelModelDevice parent)
        {
            Source = source;
            Parent = parent;
        }
        /// <summary>
        /// Прибор
        /// </summary>
        public EnvelModelDevice Parent { get; }
        /// <summary>
        /// Внутренние паттерны
        /// </summary>
        public List<EnvelModelDeviceEnvelPattern> Similarities { get; } = new List<EnvelModelDeviceEnvelPattern>();

        /// <summary>
        /// Adds the channel shift and wraps the result: 350 with a shift of 30 gives 20, and -30
        /// with no shift gives 330. Only one 360 is added, so the result lies in 0 up to 360 only
        /// when the sum is at least -360.
        /// </summary>
        public double ShiftBack(double phase)
        {
            var phaseShift = phase + GetPhaseShift();
            if (phaseShift < 0)
            {
                phaseShift += 360;
            }

            return phaseShift % 360;
        }

        /// <summary>
        /// Envelopes whose source is not an IPdMatrix get no shift; otherwise the value from
        /// ChannelPhase.ToShift is truncated to an int.
        /// </summary>
        public int GetPhaseShift() => Source.Source is IPdMatrix matrix ? (int)matrix.ChannelPhase.ToShift() : 0;

        /// <summary>
        /// Источник данных
        /// </summary>
        public Envel Source { get; }
    }

    public class EnvelModelDeviceEnvelPattern
    {
        /// <summary>
        /// Amplitude becomes the larger of AmpA and AmpB, skipping NaN values. If both are NaN or
        /// source is null, it stays double.MinValue. An object initializer runs after this
        /// constructor, so an Amplitude set there replaces the value computed here.
        /// </summary>
        public EnvelModelDeviceEnvelPattern(EnvelModelDeviceEnvel parent, EnvelPattern source)
        {
            Parent = parent;
            Source = source;
            if (source != null)
            {
                if (!double.IsNaN(source.AmpA))
                {
                    Amplitude = source.AmpA;
                }

                if (!double.IsNaN(source.AmpB))
                {
                    Amplitude = System.Math.Max(Amplitude, source.AmpB);
                }
            }
        }
        /// <summary>
        /// Исходный паттерн
        /// </summary>
        public EnvelPattern Source { get; }
        /// <summary>
        /// Родительский паттерн
        /// </summary>
        public EnvelModelDeviceEnvel Parent { get; }
        /// <summary>
        /// Угол
        /// </summary>
        public int Angle { get; set; }
        /// <summary>
        /// Амплитуда
        /// </summary>
        public double Amplitude { get; set; } = double.MinValue;
        /// <summary>
        /// Группа
        /// </summary>
        public int Group { get; set; } = 0;
        /// <summary>
        /// Фактор подобия
        /// </summary>
        public double Factor { get; set; } = double.NaN;
    }
}
