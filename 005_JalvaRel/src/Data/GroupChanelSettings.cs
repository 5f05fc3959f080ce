/*
 * Stores string settings for one channel of a group and reads them back as typed values.
 */
using System;
using System.Collections.Generic;

namespace JalvaRel.Data
{
    public class GroupChanelSettings
    {
        public uint Channel { get; set; }

        public long GroupId { get; set; }

        private Dictionary<string, string> _settings = new Dictionary<string, string>();

        public Dictionary<string, string> Settings
        {
            get => _settings;
            set => _settings = value;
        }

        /// <summary>
        /// Returns false, with result left at default, when the key is missing or
        /// Convert.ChangeType fails. For example, "12" reads as 12 for int, but "abc" returns
        /// false.
        /// </summary>
        public bool GetValue<T>(string key, out T result)
        {
            result = default(T);
            try
            {
                if (_settings.TryGetValue(key, out var value))
                {
                    result = (T)Convert.ChangeType(value, typeof(T));
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
