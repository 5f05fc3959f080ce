/*
 * Keeps the time-zone choice for recorded timestamps. It holds a Utc flag and the zone twice: as a
 * TimeZoneInfo and as its serialized string Zone, which is what XML stores. Setting Zone parses
 * the string back into a TimeZoneInfo, and setting TimeZone rebuilds the string. ConvertTime turns
 * a stored time into the chosen zone when Utc is on.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace JalvaRel.IO
{
    public class DateSettings : INotifyPropertyChanged
    {
        private TimeZoneInfo _timeZone = TimeZoneInfo.Local;
        private bool _utc;
        private string _zone;

        public bool Utc
        {
            get => _utc; set
            {
                _utc = value;
                OnPropertyChanged(nameof(Utc));
            }
        }

        /// <summary>
        /// An empty string is filled lazily from the current TimeZone, so serialization always
        /// writes a zone.
        /// </summary>
        public string Zone
        {
            get
            {
                if (string.IsNullOrEmpty(_zone))
                {
                    _zone = TimeZone.ToSerializedString();
                }

                return _zone;
            }
            set
            {
                _zone = value;
                UpdateTimeZone();
            }
        }

        /// <summary>
        /// Parses _zone and prefers the installed system zone with the same Id over the parsed
        /// rules. Any parse error falls back to the local zone.
        /// </summary>
        private void UpdateTimeZone()
        {
            try
            {
                if (string.IsNullOrEmpty(Zone))
                {
                    _timeZone = TimeZoneInfo.Local;
                }

                TimeZoneInfo loaded = TimeZoneInfo.FromSerializedString(_zone);
                TimeZoneInfo tz = TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(z => z.Id == loaded.Id);

                if (tz == null)
                {
                    _timeZone = loaded;
                }
                else
                {
                    _timeZone = tz;
                }
            }
            catch
            {
                _timeZone = TimeZoneInfo.Local;
            }
        }

        [XmlIgnore]
        public TimeZoneInfo TimeZone
        {
            get => _timeZone;
            set
            {
                _timeZone = value;
                if (_timeZone is null)
                {
                    return;
                }

                _zone = _timeZone.ToSerializedString();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// With Utc off, the time is returned unchanged. Otherwise its ticks are read as UTC
        /// whatever its Kind, then converted: 12:00 in a fixed UTC+2 zone gives 14:00.
        /// </summary>
        public DateTime ConvertTime(DateTime time)
        {
            if (!_utc)
            {
                return time;
            }

            DateTime utc = new DateTime(time.Ticks, DateTimeKind.Utc);

            if (_timeZone != null)
            {
                return TimeZoneInfo.ConvertTimeFromUtc(utc, _timeZone);
            }

            return utc.ToLocalTime();
        }

        /// <summary>
        /// TimeZoneInfo is immutable, so sharing the instance is enough, and the TimeZone setter
        /// regenerates the Zone string on the copy.
        /// </summary>
        public DateSettings Clone()
        {
            return new DateSettings()
            {
                Utc = Utc,
                TimeZone = TimeZone
            };
        }
    }
}
