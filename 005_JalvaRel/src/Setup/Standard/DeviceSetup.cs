/*
 * Maps a device's software type string to its setup layout and turns raw setup bytes into that
 * layout. GetSetupStructure picks a struct type for each key and copies the bytes into it through
 * marshalling, with a separate loader for TGM-04. GetSetupSize reports how many bytes a key's
 * setup occupies. SetTdmm1Struct is one such layout: its field order and packing decide where each
 * value sits in the byte array. Results come back as IDeviceSetup, so callers cast them to the
 * type that belongs to the key.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    /// <summary>
    ///     Класс для хранения настроек TDMM_1
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTdmm1Struct : IReportBlock, IDeviceSetup
    {
        /// <summary>
        /// Fields are laid out in declaration order with 4-byte packing, and the relay array is
        /// marshalled inline as exactly 12 elements. Reordering or resizing any field moves every
        /// later offset and breaks reading of existing byte data.
        /// </summary>
        public SetupInfoTdmm1Struct SetupInfo;

        /// <summary>
        /// Marshalled inline, so the size of this struct shifts the offsets of all fields after it.
        /// </summary>
        public CalibrationCoeffTdmm1Struct CalibrationCoeff;

        /// <summary>
        ///     Настройки для реле
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public RelayTdmm1Struct[] NumChanRelay;

        /// <summary>
        ///     Настройки для входа состояния изоляции
        /// </summary>
        public InsulationTdmm1Struct Insulation;

        /// <summary>
        ///     Настройки Modbus
        /// </summary>
        public byte ModbusAddress;
    }

    /// <summary>
    ///     Класс для хранения настроек TGM_04
    /// </summary>
    public class SetTgm04Class : IDeviceSetup
    {
        /// <summary>
        /// Holds a TGM-04 setup loaded by StructClassSerializer instead of being marshalled as a
        /// flat struct.
        /// </summary>
        public JalvaRel.Data.TGM04.stSetup Setup;
    }

    /// <summary>
    ///     Класс с методами расширений для классов настроек
    /// </summary>
    public static class SetupExtensions
    {
        /// <summary>
        ///     Возвращает структуру настроек устройства
        /// </summary>
        /// <param name="data">Байт-коды структуры настроек</param>
        private static T DeserializeByteArray<T>(this byte[] data)
        {
            // Pinning keeps the garbage collector from moving the array while PtrToStructure reads
            // from its address. The handle is freed in finally on every path, including the
            // swallowed exception.
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                // PtrToStructure reads Marshal.SizeOf(T) bytes starting at the array, so data
                // should hold at least the size GetSetupSize reports for the key.
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            catch
            {
                // ignored
            }
            finally
            {
                handle.Free();
            }

            // Any marshalling exception is swallowed, so a failure returns default(T). For a
            // struct type such as SetTdmm1Struct that is a zero-filled value rather than null, and
            // callers cannot tell it apart from data that was really read.
            return default(T);
        }

        /// <summary>
        ///     Возвращает объект с реквизитами устройства
        /// </summary>
        /// <param name="softwareType">Тип ПО</param>
        /// <param name="data">Байт-коды структуры настроек</param>
        public static IDeviceSetup GetSetupStructure(string softwareType, byte[] data)
        {
            // Null data returns null before the key is looked at.
            if (data == null)
            {
                return null;
            }
            // Keys are compared as exact, case-sensitive strings, and an unknown key returns null.
            switch (softwareType)
            {
                case "TDMM0MAIN":
                    {
                        return data.DeserializeByteArray<SetTdmm0Struct>();
                    }
                case "TDMM2FR":
                    {
                        // Versioned keys such as TDMM2FR and TDMM2FRv2 map to different layouts,
                        // so the key must match the version that produced the bytes.
                        return data.DeserializeByteArray<SetTdmm2v1Struct>();
                    }
                case "TDMM2FRv2":
                    {
                        return data.DeserializeByteArray<SetTdmm2v2Struct>();
                    }
                case "TDMM3BM":
                    {
                        return data.DeserializeByteArray<SetTdmm3v1Struct>();
                    }
                case "TDMM3BMV2":
                    {
                        return data.DeserializeByteArray<SetTdmm3v2Struct>();
                    }
                case "TDMM4PD":
                    {
                        return data.DeserializeByteArray<SetTdmm4v1Struct>();
                    }
                case "TDMM4PDv2":
                    {
                        return data.DeserializeByteArray<SetTdmm4v2Struct>();
                    }
                case "TDMM4PDv3":
                    {
                        return data.DeserializeByteArray<SetTdmm4v3Struct>();
                    }
                case "CDM-6/15/30/45":
                    {
                        return data.DeserializeByteArray<SetCdmv2Struct>();
                    }
                case "TAP-MONITOR":
                    {
                        return data.DeserializeByteArray<SetTdmm5Struct>();
                    }
                case "TDMM6LOC":
                    {
                        return data.DeserializeByteArray<SetTdmm6Struct>();
                    }
                case "TDMM9":
                    {
                        return data.DeserializeByteArray<SetTdmm9Struct>();
                    }
                case "TDMM10Zk":
                    {
                        return data.DeserializeByteArray<SetTdmm10Struct>();
                    }
                case "BDMMain":
                    {
                        return data.DeserializeByteArray<SetBdmMainStruct>();
                    }
                case "TDMM1TM":
                    {
                        return data.DeserializeByteArray<SetTdmm1Struct>();
                    }
                case "CDR":
                    {
                        return data.DeserializeByteArray<SetCdrStruct>();
                    }
                case "GIS-DM":
                    {
                        return data.DeserializeByteArray<SetGisDmStruct>();
                    }
                case "MDR":
                    {
                        return data.DeserializeByteArray<SetMdrStruct>();
                    }
                case "PDAnalyzer":
                    {
                        return data.DeserializeByteArray<SetPdAnalizerStruct>();
                    }
                case "PDAnalyzer3":
                    {
                        return data.DeserializeByteArray<SetPdAnalizer3Struct>();
                    }
                case "TDMM3F":
                    {
                        return data.DeserializeByteArray<SetTdm3fStruct>();
                    }
                case "TDM-S":
                    {
                        return data.DeserializeByteArray<SetTdmsStruct>();
                    }
                case "TGM-04":
                    {
                        // TGM-04 is the only key that is not read through DeserializeByteArray.
                        // The result is a class wrapping the loaded setup, and exceptions from
                        // Load are not caught in this method.
                        return new SetTgm04Class
                        {
                            Setup = JalvaRel.Data.TGM04.StructClassSerializer.Load<JalvaRel.Data.TGM04.stSetup>(data)
                        };
                    }
                case "TIM3":
                    {
                        return data.DeserializeByteArray<SetTim3Struct>();
                    }
                default:
                    return null;
            }
        }
                
        /// <summary>
        ///     Возвращает размер (в байтах) структуры настроек устройства
        /// </summary>
        /// <param name="deviceType">Тип устройства</param>
        public static int GetSetupSize(string deviceType)
        {
            // Uses the same key strings as GetSetupStructure, but in a separate switch, so a new
            // device type has to be added to both; here an unknown key returns 0. LTC Monitor v2
            // appears only in this switch.
            switch (deviceType)
            {
                case "TDMM0MAIN":
                    {
                        return Marshal.SizeOf<SetTdmm0Struct>();
                    }
                case "TDMM2FR":
                    {
                        return Marshal.SizeOf<SetTdmm2v1Struct>();
                    }
                case "TDMM3BMV2":
                    {
                        return Marshal.SizeOf<SetTdmm3v2Struct>();
                    }
                case "TDMM4PDv2":
                    {
                        return Marshal.SizeOf<SetTdmm4v2Struct>();
                    }
                case "TAP-MONITOR":
                    {
                        return Marshal.SizeOf<SetTdmm5Struct>();
                    }
                case "TDMM6LOC":
                    {
                        return Marshal.SizeOf<SetTdmm6Struct>();
                    }
                case "TDMM9":
                    {
                        return Marshal.SizeOf<SetTdmm9Struct>();
                    }
                case "TDMM10Zk":
                    {
                        return Marshal.SizeOf<SetTdmm10Struct>();
                    }
                case "TDMM1TM":
                    {
                        return Marshal.SizeOf<SetTdmm1Struct>();
                    }
                case "TDMM2FRv2":
                    {
                        return Marshal.SizeOf<SetTdmm2v2Struct>();
                    }
                case "TDMM3BM":
                    {
                        return Marshal.SizeOf<SetTdmm3v1Struct>();
                    }
                case "TDMM4PD":
                    {
                        return Marshal.SizeOf<SetTdmm4v1Struct>();
                    }
                case "BDMMain":
                    {
                        return Marshal.SizeOf<SetBdmMainStruct>();
                    }
                case "TGM-04":
                    {
                        // TGM-04 has no marshalled struct here, so a fixed byte count is returned
                        // instead of a computed size.
                        return 4324;
                    }
                case "LTC Monitor v2":
                    {
                        return Marshal.SizeOf<SetTdmm5v2Struct>();
                    }
                // All seven of these keys report one size, that of SetCdrStruct.
                case "PDAnalyzer3":
                case "TDM-S":
                case "GIS-DM":
                case "TDMM3F":
                case "CDR":
                case "MDR":
                case "PDAnalyzer":
                    {
                        return Marshal.SizeOf<SetCdrStruct>();
                    }
                // TDMM4PDv3 and the CDM key both report the size of SetCdmv2Struct.
                case "TDMM4PDv3":
                case "CDM-6/15/30/45":
                    {
                        return Marshal.SizeOf<SetCdmv2Struct>();
                    }
                case "TIM3":
                    {
                        return Marshal.SizeOf<SetTim3Struct>();
                    }
                default:
                    {
                        return 0;
                    }
            }
        }
    }
}
