/*
 * A string key/value pair for a task parameter, with constants for the known key names and for
 * band codes.
 */
using System.Xml.Serialization;

namespace PDUnit.DataModel
{
    public class TaskParam
    {
        public const string SERIAL = "SN";
        public const string BAND = "BAND";
        public const string HIGH = "HIGH";
        public const string LOW = "LOW";

        /// <summary>
        /// Band codes are strings, so they can be stored directly in Value.
        /// </summary>
        public class Band
        {
            public const string FULL = "1";
            public const string LOW = "2";
            public const string HIGH = "3";
            public const string OTHER = "4";
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }
}
