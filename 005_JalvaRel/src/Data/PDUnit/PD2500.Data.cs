/*
 * Declares setting codes as enums with explicit one- or two-byte underlying types, so a field of
 * any of these types has a fixed size in a record.
 */
using System;

namespace JalvaRel.Data.PDUnit
{
    /// <summary>
    /// The names follow length = 64 &lt;&lt; value. For example, L1024 = 4 gives 64 × 16 = 1024,
    /// and a zeroed field reads as L64.
    /// </summary>
    public enum RfmLen : byte
    {
        L64 = 0,
        L128 = 1,
        L256 = 2,
        L512 = 3,
        L1024 = 4,
        L2048 = 5,
        L4096 = 6,
        L8192 = 7,
    }

    public enum T_Channel : UInt16
    {
        OFF_Channel = 0,
        UHF_Channel = 1,
        ACO_Channel = 2,
        HF_Channel = 3,
    }

    public enum T_UHFFilter : UInt16
    {
        F440_1500_UHFFilter = 0,
        F1000_1500_UHFFilter = 1,
        F440_700_UHFFilter = 2
    }

    /// <summary>
    /// NO_AS is 0, so a default or zeroed field means no sensor.
    /// </summary>
    public enum ConnectedSensor : byte
    {
        NO_AS = 0,
        RFCT_AS = 1,
        TEV_AS = 2,
        Internal_Aco_AS = 3,
        Passie_Aco_AS = 4,
        V28_Aco_AS = 5,
        V5_Aco_AS = 6,
        SACParabolic = 7,
        SACFlexible = 8
    }
}
