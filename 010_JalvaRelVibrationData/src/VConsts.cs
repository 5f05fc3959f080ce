/*
 * Central string and number constants shared across the project. They cover setting keys for data
 * sources, tags and folders, role names, message codes and the tag keys of vibration measurements.
 * A tag key may end in a direction suffix after the :: separator, and
 * Direction.GetDirectionFromTagKey recovers that suffix. The tag setting key strings match the
 * literals TagDescriptinTools reads, such as name, units and with.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;

namespace JalvaRel.Vibration.Data
{
    public class VConsts
    {
        public const double ThresholdRowFactor = 1.5777777777777777;
        public class MeasurementIntervals
        {
            /// <summary>
            /// Computed on each read from DefaultDays, so the two stay in step at 7 days.
            /// </summary>
            public static TimeSpan DefaultInterval => TimeSpan.FromDays(DefaultDays);
            
            public const int DefaultDays = 7;
        }
        
        public class QRCode
        {
            /// <summary>
            /// JsonQR.Create writes this marker into every QR payload, and JsonQR.Parse returns
            /// null for payloads whose marker differs.
            /// </summary>
            public const String Source = "VB";
        }

        public class DataSourceKey
        {
            /// <summary>
            /// Используется для назначения некоторому датчику, DataSource-а, 
            /// который будет спрашивать API и записывать измерения.
            /// Если DataSource-ов с таким обозначением несколько то будет выолнен только первый найденный.
            /// </summary>
            public const string ApiInput = "api-data-source";
        }

        public class StsyemRole
        {
            public const string Admin = "admin";
            public const string User = "user";
            public const string Viewer = "viewer";
        }

        public class FolderSettings
        {
            public const string Type = "type";
        }

        public class FolderTypes
        {
            public const string DEFAULT = "DEFAULT";
            public const string FACTORY = "FACTORY";
            public const string SUB = "SUB";
            public const string EQ = "EQ";
        }

        /// <summary>
        /// Values rise in the order Ok, Warning, Alarm.
        /// </summary>
        public class MessageState
        {
            public const short Ok = 0;
            public const short Warning = 1;
            public const short Alarm = 2;
        }

        public class MessageType
        {
            public const short System = 0;
            public const short DataSource = 1;
            public const short Tag = 2;
        }

        public class TagKeys
        {
            /// <summary>
            /// Joins a base tag key to a qualifier, such as a direction letter or the 2000 in
            /// Spectrum2000.
            /// </summary>
            public const string KeySeparator = "::";

            public const string None = "#";

            public const string VTemperatureEnvitoment = "V_T_ENV";

            public const string VBatteryVoltage = "V_V_BAT";

            public const string VSensorRssi = "V_V_RSSI";

            public const string VACCRms = "V_ACC_RMS";

            public const string VKurtosis = "V_KUR";

            public const string VSpeedRms = "V_V_RMS";

            public class Direction
            {
                public const string V = "V";

                public const string P = "P";

                /// <summary>
                /// Осовая
                /// </summary>
                public const string O = "O";

                /// <summary>
                /// The EndsWith test is only a quick filter; the real check splits on :: and
                /// compares the last segment exactly. V_V_RMS::V gives V, while V_V_RMS::XV gives
                /// Undefined. Keys without ::, or with another suffix such as V_V_SPEC::2000, also
                /// give Undefined.
                /// </summary>
                public static VDirection GetDirectionFromTagKey(string key)
                {
                    if (key.Contains(KeySeparator))
                    {
                        if (key.EndsWith(V) || key.EndsWith(P) || key.EndsWith(O))
                        {
                            var endWiths = Regex.Split(key, KeySeparator).LastOrDefault()?.Trim();

                            if (string.IsNullOrEmpty(endWiths))
                                return VDirection.Undefined;

                            switch (endWiths)
                            {
                                case V: return VDirection.V;
                                case P: return VDirection.P;
                                case O: return VDirection.O;
                                default: return VDirection.Undefined;
                            }
                        }
                    }

                    return VDirection.Undefined;
                }
            }

            /// <summary>
            /// These are compile-time constants, so VSpeedRmsV is V_V_RMS::V, and
            /// GetDirectionFromTagKey maps the three back to V, P and O.
            /// </summary>
            public const string VSpeedRmsV = VSpeedRms + KeySeparator + Direction.V;
            public const string VSpeedRmsP = VSpeedRms + KeySeparator + Direction.P;
            public const string VSpeedRmsO = VSpeedRms + KeySeparator + Direction.O;

            public const string VState = "V_STATE";
            public const string VStateVelocity = "V_STATE_V";
            public const string VStateKurtosis = "V_STATE_K";
            public const string VStateDefect = "V_STATE_D";

            public const string VTimeWarning = "V_TIME_W";
            public const string VTimeAlarm = "V_TIME_A";

            public const string VDefect = "V_DEFECT";
            public const string VDefectLevel = "V_DEFECT_LEVEL";

            /// <summary>
            /// Each numbered defect key from 1 to 3 pairs with a level key of the same number.
            /// </summary>
            public const string VDefect1 = "V_DEFECT_1";
            public const string VDefectLevel1 = "V_DEFECT_LEVEL_1";

            public const string VDefect2 = "V_DEFECT_2";
            public const string VDefectLevel2 = "V_DEFECT_LEVEL_2";

            public const string VDefect3 = "V_DEFECT_3";
            public const string VDefectLevel3 = "V_DEFECT_LEVEL_3";

            public const string Spectrum = "V_V_SPEC";
            /// <summary>
            /// Evaluates to V_V_SPEC::2000, whose suffix yields no direction.
            /// </summary>
            public const string Spectrum2000 = "V_V_SPEC" + KeySeparator + "2000";
        }

        /// <summary>
        /// Keys of data source settings. For some, the constant name and the stored key differ:
        /// Password is stored as pass, and MeasurementIntervalDays as measure-interval.
        /// </summary>
        public class DataSourceSettings
        {

            public const string Ip = "ip";

            public const string Port = "port";

            public const string User = "user";

            public const string PollingInterval = "polling-interval";

            public const string Password = "pass";

            public const string Eui = "eui";

            public const string ModbusAddress = "modbus-address";

            public const string ModbusTcp = "modbus-tcp";

            public const string TcpReadTimeout = "tcp-read-timeout";

            public const string TcpWriteTimeout = "tcp-write-timeout";

            public const string Online = "online";

            /// <summary>
            /// ОБщий интервал измерений
            /// </summary>
            public const string MeasurementIntervalDays = "measure-interval";

            /// <summary>
            /// Порядок измерений
            /// </summary>
            public const string MeasurementOrder = "measure-order";

            /// <summary>
            /// Генерировать QR код
            /// </summary>
            public const string GenerateQrcode = "qrcode";
        }

        /// <summary>
        /// Type tags for key-value parameters; Pass is a type of its own, separate from String.
        /// </summary>
        public class KVParamType
        {
            public const string Bool = "bool";

            public const string String = "string";

            public const string Pass = "pass";

            public const string Int = "int";
        }

        /// <summary>
        /// Tag setting keys. TagName, TagGroup, TagUnits, TagDisableValue, TagCheckedByDefault,
        /// SkipSameValues, TagState, TagTrend, DisabledForTask, TagEnum and With hold the same
        /// strings that TagDescriptinTools passes to GetTagSetting, so renaming one here alone
        /// would split them.
        /// </summary>
        public class TagSettings
        {

            public const string TagName = "name";

            public const string TagState = "state";

            public const string TagUnits = "units";

            public const string TagTrend = "trend";

            public const string TagEnum = "enum";

            public const string TagGroup = "group";

            public const string TagCheckedByDefault = "check";

            public const string TagDisableValue = "disable-value";

            public const string ModbusAddress = "modbus-addr";

            public const string ModbusFunction = "modbus-fn";

            public const string ModbusDataType = "modbus-type";

            public const string ModbusA = "modbus-f-a";

            public const string ModbusB = "modbus-f-b";

            public const string SkipSameValues = "skip-same";

            public const string DisabledForTask = "no-task";

            public const string With = "with";

            /// <summary>
            /// Values grouped for the ModbusDataType setting.
            /// </summary>
            public class ModbusDataTypes
            {
                public const string S16 = "s16";

                public const string U16 = "u16";

                public const string F32 = "f32";
            }

            public class Tools
            {
                /// <summary>
                /// GetWith passes this separator to Regex.Split, so it is read as a regex pattern,
                /// in which / has no special meaning.
                /// </summary>
                public const string WithSeparator = "/";
            }
        }
    }
}
