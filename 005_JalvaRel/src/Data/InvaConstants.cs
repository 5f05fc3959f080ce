/*
 * Gathers the string and numeric constants used for display options, storage keys, alarm messages,
 * data and setpoint types, object and group kinds, device attributes, protocols and device types,
 * each in its own nested class. Several nested classes pair their constants with an All list to
 * choose from and a FromString method that maps a stored string to an enum. For any unknown or
 * null input these methods fall back to a fixed default instead of failing. The outer class and
 * most nested ones are abstract or static and hold only static members, so they act as groupings
 * rather than objects.
 */
using System.Collections.Generic;

namespace JalvaRel.Data
{
    public abstract class InvaConstants
    {
        #region Display

        public static class Display
        {
            /// <summary>
            /// Plain static property: a value set anywhere is seen by every later reader in the
            /// process.
            /// </summary>
            public static bool LinearScaleForAcoustic { get; set; }
        }

        #endregion

        #region DataStore

        public static class DataStore
        {
            /// <summary>
            /// Appends the key in decimal to a fixed prefix, so the same device key always yields
            /// the same name; key 42 gives "glb-mqtt-reference-42", and a negative key such as -5
            /// gives a doubled dash, "glb-mqtt-reference--5".
            /// </summary>
            public static string GlbMqttReferenceFile(long uniqueDeviceKey)
            {
                return string.Format("glb-mqtt-reference-{0}", uniqueDeviceKey);
            }
        }

        #endregion

        #region AlarmMessage

        /// <summary>
        /// Alarm message type tags; each value equals its constant's name.
        /// </summary>
        public abstract class AlarmMessageTypes
        {
            public const string DEVICE = "DEVICE";
            public const string ITEM = "ITEM";
            public const string OBJECT = "OBJECT";
            public const string LOG = "LOG";
        }

        #endregion

        #region Device&Setpoint values

        /// <summary>
        /// Stored names of data types; DataTypeFromString turns them into DataTypeModbus values and
        /// All lists them for selection.
        /// </summary>
        public abstract class DataTypes
        {
            public const string INT8 = "INT8";
            public const string INT16 = "INT16";
            public const string INT32 = "INT32";
            public const string INT64 = "INT64";
            public const string UINT8 = "UINT8";
            public const string UINT16 = "UINT16";
            public const string UINT32 = "UINT32";
            public const string UINT64 = "UINT64";
            public const string FLOAT32 = "FLOAT32";
            public const string F4_INT8 = "F4_INT8";
            public const string F4_INT16 = "F4_INT16";
            public const string F4_INT32 = "F4_INT32";
            public const string F4_INT64 = "F4_INT64";
            public const string F4_UINT8 = "F4_UINT8";
            public const string F4_UINT16 = "F4_UINT16";
            public const string F4_UINT32 = "F4_UINT32";
            public const string F4_UINT64 = "F4_UINT64";
            public const string F4_FLOAT32 = "F4_FLOAT32";
            public const string F1 = "F1";
            public const string F2 = "F2";
            public const string UINT32I = "UINT32I";
            public const string INT32I = "INT32I";
            public const string FLOAT0123 = "FLOAT0123";
            public const string FLOAT1032 = "FLOAT1032";
            public const string FLOAT2301 = "FLOAT2301";
            public const string FLOAT3210 = "FLOAT3210";
            public const string F4FLOAT0123 = "F4FLOAT0123";
            public const string F4FLOAT1032 = "F4FLOAT1032";
            public const string F4FLOAT2301 = "F4FLOAT2301";
            public const string F4FLOAT3210 = "F4FLOAT3210";

            /// <summary>
            /// Exact, case-sensitive match on the stored values. Each constant maps to the enum
            /// member of the same name, with the F4_ prefixes losing their underscore, e.g.
            /// "F4_INT16" gives F4INT16. Any other string, including null or lower-case "int16",
            /// falls to UINT16.
            /// </summary>
            public static DataTypeModbus DataTypeFromString(string dataType)
            {
                switch (dataType)
                {
                    case INT8: return DataTypeModbus.INT8;
                    case INT16: return DataTypeModbus.INT16;
                    case INT32: return DataTypeModbus.INT32;
                    case INT64: return DataTypeModbus.INT64;
                    case UINT8: return DataTypeModbus.UINT8;
                    case UINT16: return DataTypeModbus.UINT16;
                    case UINT32: return DataTypeModbus.UINT32;
                    case UINT64: return DataTypeModbus.UINT64;
                    case FLOAT32: return DataTypeModbus.FLOAT32;
                    case F4_INT8: return DataTypeModbus.F4INT8;
                    case F4_INT16: return DataTypeModbus.F4INT16;
                    case F4_INT32: return DataTypeModbus.F4INT32;
                    case F4_INT64: return DataTypeModbus.F4INT64;
                    case F4_UINT8: return DataTypeModbus.F4UINT8;
                    case F4_UINT16: return DataTypeModbus.F4UINT16;
                    case F4_UINT32: return DataTypeModbus.F4UINT32;
                    case F4_UINT64: return DataTypeModbus.F4UINT64;
                    case F4_FLOAT32: return DataTypeModbus.F4FLOAT32;
                    case F1: return DataTypeModbus.F1;
                    case F2: return DataTypeModbus.F2;
                    case UINT32I: return DataTypeModbus.UINT32I;
                    case INT32I: return DataTypeModbus.INT32I;
                    case FLOAT0123: return DataTypeModbus.FLOAT0123;
                    case FLOAT1032: return DataTypeModbus.FLOAT1032;
                    case FLOAT2301: return DataTypeModbus.FLOAT2301;
                    case FLOAT3210: return DataTypeModbus.FLOAT3210;
                    case F4FLOAT0123: return DataTypeModbus.F4FLOAT0123;
                    case F4FLOAT1032: return DataTypeModbus.F4FLOAT1032;
                    case F4FLOAT2301: return DataTypeModbus.F4FLOAT2301;
                    case F4FLOAT3210: return DataTypeModbus.F4FLOAT3210;
                    default: return DataTypeModbus.UINT16;
                }
            }

            /// <summary>
            /// Builds a new array on every call, so callers may change it freely. It holds all 30
            /// constants once each, but not in declaration order: INT32I follows INT32 and UINT32I
            /// follows UINT32.
            /// </summary>
            public static string[] All()
            {
                return new string[] { INT8, INT16, INT32, INT32I, INT64, UINT8, UINT16, UINT32, UINT32I, UINT64, FLOAT32, F4_INT8, F4_INT16,
                                        F4_INT32, F4_INT64, F4_UINT8, F4_UINT16, F4_UINT32, F4_UINT64, F4_FLOAT32, F1, F2,
                                        FLOAT0123, FLOAT1032, FLOAT2301, FLOAT3210, F4FLOAT0123, F4FLOAT1032, F4FLOAT2301, F4FLOAT3210};
            }
        }

        /// <summary>
        /// Setpoint severities; SetpointModes.AlarmTypeFromString reads these values.
        /// </summary>
        public abstract class SetpointTypes
        {
            public const string WARNING = "WARNING";
            public const string ALARM = "ALARM";

            /// <summary>
            /// New two-element array per call, WARNING first.
            /// </summary>
            public static string[] All() { return new string[] { WARNING, ALARM }; }
        }
        /// <summary>
        /// Comparison directions for setpoints, stored as the symbols "&gt;" and "&lt;".
        /// </summary>
        public abstract class SetpointModes
        {
            public const string More = ">";
            public const string Less = "<";

            public static string[] All() { return new string[] { More, Less }; }

            /// <summary>
            /// Reads SetpointTypes values rather than the mode symbols: "WARNING" gives WARNING,
            /// and "ALARM", null or any other string give ALARM.
            /// </summary>
            public static AlarmType AlarmTypeFromString(string value)
            {
                switch (value)
                {
                    case SetpointTypes.ALARM:
                        return AlarmType.ALARM;
                    case SetpointTypes.WARNING:
                        return AlarmType.WARNING;
                    default:
                        return AlarmType.ALARM;
                }
            }
            /// <summary>
            /// Only "&lt;" gives LESS; "&gt;", null and any other string give MORE.
            /// </summary>
            public static AlarmMode AlarmModeFromString(string value)
            {
                switch (value)
                {
                    case Less:
                        return AlarmMode.LESS;
                    case More:
                        return AlarmMode.MORE;
                    default:
                        return AlarmMode.MORE;
                }
            }
        }

        #endregion

        #region ObjectType

        /// <summary>
        /// Object kinds; CanAddDevice decides from the kind whether a device may be attached.
        /// </summary>
        public abstract class ObjectTypes
        {
            public const string COMPANY = "COMPANY";
            public const string SUBDIVISION = "SUBDIVISION";
            public const string AGGREGATE = "AGGREGATE";
            public const string BLANK = "BLANK";

            public static bool CanAddDevice(string type)
            {
                // Exact, case-sensitive match: only AGGREGATE and BLANK accept devices, while
                // COMPANY, SUBDIVISION, null and unknown strings return false.
                if (type == ObjectTypes.AGGREGATE || type == ObjectTypes.BLANK)
                    return true;
                return false;
            }
        }

        #endregion

        #region GroupType
        /// <summary>
        /// Group kinds; the stored value for MONITORING_CURRENT has a space, "MONITORING CURRENT",
        /// which GroupTypeFromString matches.
        /// </summary>
        public abstract class GroupTypes
        {
            public const string DIAGNOSTIC = "DIAGNOSTIC";
            public const string ARCHIVE = "ARCHIVE";
            public const string CURRENT = "CURRENT";
            public const string SETUP = "SETUP";
            public const string MONITORING = "MONITORING";
            public const string MONITORING_CURRENT = "MONITORING CURRENT";
            /// <summary>
            /// New six-element array per call.
            /// </summary>
            public static string[] All() { return new string[] { DIAGNOSTIC, ARCHIVE, CURRENT, SETUP, MONITORING, MONITORING_CURRENT }; }

            public static GroupType GroupTypeFromString(string type)
            {
                // CURRENT has no case of its own, so "CURRENT", null and unknown strings all reach
                // the default and give Monitoring; "MONITORING CURRENT" gives MonitoringCurrent.
                switch (type)
                {
                    case SETUP:
                        return GroupType.Setup;
                    case MONITORING_CURRENT:
                        return GroupType.MonitoringCurrent;
                    case MONITORING:
                        return GroupType.Monitoring;
                    case ARCHIVE:
                        return GroupType.Archive;
                    case DIAGNOSTIC:
                        return GroupType.Diagnostic;
                    default:
                        return GroupType.Monitoring;
                }
            }
        }

        public class GroupSettings
        {
            /// <summary>
            /// Key name for a group setting.
            /// </summary>
            public const string GROUP_ACTIVITY = "GROUP_ACTIVITY";
        }

        #endregion

        #region Attributes, Protocols and Device Types
        /// <summary>
        /// Attribute values are kept as strings, so flags use "1" and "0" rather than booleans.
        /// </summary>
        public abstract class AttributeValue
        {
            public const string ON = "1";
            public const string OFF = "0";
            public const string USB_CHILD = "USB_CHILD";
        }

        /// <summary>
        /// Numeric attribute identifiers; they are fixed codes, not a sequence: USB is 11 although
        /// declared third, and 1, 4, 10 and 12 to 14 are not used in this class.
        /// </summary>
        public abstract class DeviceAttributes
        {
            public const ushort IP = 2;
            public const ushort PORT_TCP = 3;
            public const ushort USB = 11;
            public const ushort COM_NAME = 5;
            public const ushort COM_SPEED = 6;
            public const ushort COM_BITS = 7;
            public const ushort COM_STOP = 8;
            public const ushort COM_PATITY = 9;
            public const ushort IEC608705104MASTER = 15;
            public const ushort CLOCKSYNCBLOCK = 16;
            public const ushort CLOCKSYNCSOURCE = 17;
            public const ushort ALTERNATIVE_PORT = 18;
            public const ushort PROTOCOL = 19;
            public const ushort IGNOREDETAILS = 20;
            public const ushort STRINGID = 21;
            public const ushort SITEID = 22;
            public const ushort MySql = 23;
            /// <summary>Переподключаться всегда вне зависимости от параметра Mysql</summary>
            public const ushort MySqlAndTcp = 24;
            public const ushort MySqlRemoteUN = 25;
            public const ushort MySqlOriginalTunnel = 26;
            /// <summary>Устройства, в которых после выполнения измерений необходимо дополнительно считать время измерений, считают его только в случае, если у устройства установлен данный атрибут.</summary>
            public const ushort UseReadTime = 27;
            public const ushort MySqlRemoteProvider = 28;

            /// <summary>
            /// Connection-related ids only, widened from ushort to uint. As an iterator it restarts
            /// on each enumeration and yields twelve ids. PROTOCOL, ALTERNATIVE_PORT, the ids 15 to
            /// 22, 27 and 28 are left out.
            /// </summary>
            public static IEnumerable<uint> ConnectionAttributes
            {
                get
                {
                    yield return IP;
                    yield return PORT_TCP;
                    yield return USB;
                    yield return COM_NAME;
                    yield return COM_SPEED;
                    yield return COM_BITS;
                    yield return COM_STOP;
                    yield return COM_PATITY;
                    yield return MySql;
                    yield return MySqlAndTcp;
                    yield return MySqlRemoteUN;
                    yield return MySqlOriginalTunnel;
                }
            }
        }
        /// <summary>
        /// Protocol names as stored; several values differ from their constant names and contain
        /// spaces, e.g. MODBUS_TCP is "MODBUS TCP".
        /// </summary>
        public abstract class Protocol
        {
            public const string DEFAULT = "DEFAULT";
            public const string MODBUS_TCP = "MODBUS TCP";
            public const string MODBUS_RTU = "MODBUS RTU";
            public const string IEC61850 = "IEC 61850 MMS Client";
            public const string IEC608705104 = "IEC 60870-5-104 Master";
            public const string DATABASE = "DATABASE";

            /// <summary>
            /// Yields all six names lazily, DEFAULT first.
            /// </summary>
            public static IEnumerable<string> All
            {
                get
                {
                    yield return DEFAULT;
                    yield return MODBUS_TCP;
                    yield return MODBUS_RTU;
                    yield return IEC61850;
                    yield return IEC608705104;
                    yield return DATABASE;
                }
            }

            /// <summary>
            /// Same order as All, without DATABASE, so five names.
            /// </summary>
            public static IEnumerable<string> AllExceptDatabase
            {
                get
                {
                    yield return DEFAULT;
                    yield return MODBUS_TCP;
                    yield return MODBUS_RTU;
                    yield return IEC61850;
                    yield return IEC608705104;
                }
            }
        }

        /// <summary>
        /// Device type identifiers as stored strings. Some constants share a value: DT_PD_72 and
        /// DT_PD72 are both "PD72", and DT_PD_61 and DT_PD61 are both "PD61", so either constant
        /// matches the same devices. Values may contain spaces or a slash, e.g. DT_DIDO is "DI/DO".
        /// </summary>
        public abstract class DeviceTypes
        {

            public const string DT_MODBUS_ANY = "MODBUS DEVICE";
            public const string DT_IDR10 = "IDR-10";
            public const string DT_TDMM3F = "TDMM3F";
            public const string DT_DIMLOC = "DIMLOC";
            public const string DT_AR700 = "AR700";
            public const string DT_PDAnalyzer = "PDAnalyzer";
            public const string DT_PDAnalyzer3 = "PDAnalyzer3";
            public const string DT_PD_72 = "PD72";
            public const string DT_PD_61 = "PD61";
            public const string DT_MDR = "MDR";
            public const string DT_GIS_DM = "GIS-DM";
            public const string DT_CDR = "CDR";
            public const string DT_3I = "3I";
            public const string DT_VMD_10 = "VMD-10";
            public const string DT_R2200 = "R2200";
            public const string DT_CDM15 = "CDM-15";
            public const string DT_CDM30 = "CDM-30";
            public const string DT_CDM45 = "CDM-45";
            public const string DT_CDM6_15_30_45 = "CDM-6/15/30/45";
            public const string DT_CDM3_FILTERPD = "FILTERPD";
            public const string DT_ADS03 = "ADS-03";
            public const string DT_LTC_V2 = "LTC Monitor v2";
            public const string DT_TDMM0MAIN = "TDMM0MAIN";
            public const string DT_TDMM1TM = "TDMM1TM";
            public const string DT_TDMM2FR = "TDMM2FR";
            public const string DT_TDMM2FRV2 = "TDMM2FRv2";
            public const string DT_TDMM3BM = "TDMM3BM";
            public const string DT_TDMM3BMV2 = "TDMM3BMV2";
            public const string DT_TAPMONITOR = "TAP-MONITOR";
            public const string DT_TDMM6LOC = "TDMM6LOC";
            public const string DT_TDMM8OPN = "TDMM8OPN";
            public const string DT_TDMM9 = "TDMM9";
            public const string DT_TDMM10ZK = "TDMM10Zk";
            public const string DT_M3_1GPS = "M3_1GPS";
            public const string DT_BDMMain = "BDMMain";
            public const string DT_BDMCB = "BDM_CB";
            public const string DT_PD71T = "PD71T";
            public const string DT_PD72 = "PD72";
            public const string DT_PD61 = "PD61";
            public const string DT_TIM3 = "TIM3";
            public const string DT_CT_Relay = "CT-Relay";
            public const string DT_TDMM4PD = "TDMM4PD";
            public const string DT_TDMM4PDv2 = "TDMM4PDv2";
            public const string DT_TDMM4PDv3 = "TDMM4PDv3";
            public const string DT_TDMM8OVM = "TDMM8OVM";
            public const string DT_ADM9 = "ADM9";
            public const string DT_PDWS = "PDWS";

            /// <summary>TDM Transformer oil(m)</summary>
            public const string DT_TDMOIL = "TDMOIL";
            public const string DT_SPDS = "SPDS";
            public const string DT_GLB_VM100 = "GLB-VM100";
            public const string DT_GLB_CB100 = "GLB-CB100";
            public const string DT_GLB_DATMQTT = "GLB-DATMQTT";

            #region Transformer bushings v4/5/6
            /// <summary>Transformer bushings magnetic</summary>
            public const string DT_TDMTR = "TDM-TR";
            /// <summary>Transformer bushings optical(s)</summary>
            public const string DT_TDMS = "TDM-S";
            /// <summary>Transformer bushings gas(tg04)</summary>
            public const string DT_TGM04 = "TGM-04";
            /// <summary>Transformer bushings LIN(dilin)</summary>
            public const string DT_DILIN = "DILIN";
            #endregion

            public const string DT_OVM = "OVM";
            public const string DT_OVMV2 = "OVMV2";

            public const string DT_R1500 = "R1500";

            public const string DT_HYDROCAL1002 = "HYDROCAL 1002";
            public const string DT_HYDROCAL1003 = "HYDROCAL 1003";
            public const string DT_HYDROCAL1005 = "HYDROCAL 1005";
            public const string DT_HYDROCAL1008 = "HYDROCAL 1008";

            public const string DT_7X = "7X";
            public const string DT_7X2 = "7X2";
            public const string DT_7X72 = "7X72";


            public const string DT_ZTRTAP = "ZTRTAP";
            public const string DT_TRANSFIX = "TRANSFIX";
            public const string DT_MINITRANS = "MINITRANS";
            public const string DT_SITRAM_M9 = "SITRAM_M9";

            public const string DT_DGA900 = "DGA900";

            public const string DT_KIV1103 = "KIV110/3";
            public const string DT_KIV1106 = "KIV110/6";
            public const string DT_TGA8 = "TGA-8";
            public const string DT_TGA7 = "TGA-7";
            public const string DT_M3 = "M3";
            public const string DT_GDM = "GDM";

            public const string DT_DIDO = "DI/DO";
            public const string DT_PCI1761 = "PCI-1761";

            public const string DT_ASTRO = "ASTRO";
            public const string DT_ASTROV2 = "ASTROV2";
            public const string DT_ASTROV3 = "ASTROV3";

            public const string DT_BLE = "BLE";
            public const string DT_VEGAServer = "VEGA-Server";
            public const string DT_T400 = "T-400";
            public const string DT_STATECEM132 = "STATEC EM-132";
            public const string DT_TDMM3BMV3 = "TDMM3BMV3";
            public const string DT_IRT = "IRT";
        }

        /// <summary>
        /// Device Universal Models
        /// </summary>
        public enum Dum : int
        {
            /// <summary>
            /// Values are explicit, 0 to 10, so a stored number keeps its meaning if members are
            /// reordered; Any is the zero default.
            /// </summary>
            Any = 0,
            GISBay = 1,
            Cable = 2,
            Transformer = 3,
            Panel = 4,
            Generator = 5,
            Motor = 6,
            Bushing = 7,
            SurgeArrester = 8,
            AIS = 9,
            OverheadLine = 10
        }
        #endregion

        #region Sensors
        /// <summary>
        /// Implicit values 0 to 4 in declaration order, so inserting a member before the end shifts
        /// the numbers of those after it.
        /// </summary>
        public enum StatSensorType : int
        {
            PdUHF,
            PdHF,
            PdAE,
            PdAA,
            PdTEV
        }
        #endregion

        #region Vendors
        /// <summary>
        /// Vendor name, compared as a plain string.
        /// </summary>
        public static class Vendor
        {
            public const string TORROZO = "TORROZO";
        }
        #endregion
    }
}
