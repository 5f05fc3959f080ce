/*
 * Codes for the data type used to read a Modbus value, numbered from 1, so 0 matches no member.
 */
namespace JalvaRel.Data
{
    /// <summary>
    /// Тип данных Modbus
    /// </summary>
    public enum DataTypeModbus
    {
        INT8 = 1,
        INT16 = 2,
        INT32 = 3,
        INT64 = 4,
        UINT8 = 5,
        UINT16 = 6,
        UINT32 = 7,
        UINT64 = 8,
        FLOAT32 = 9,
        /// <summary>
        /// Each F4-prefixed member repeats a plain type name with its code shifted by 9; for
        /// example, INT8 is 1 and F4INT8 is 10.
        /// </summary>
        F4INT8 = 10,
        F4INT16 = 11,
        F4INT32 = 12,
        F4INT64 = 13,
        F4UINT8 = 14,
        F4UINT16 = 15,
        F4UINT32 = 16,
        F4UINT64 = 17,
        F4FLOAT32 = 18,
        F1 = 19,
        F2 = 20,
        UINT32I = 21,
        INT32I = 22,
        /// <summary>
        /// Four float variants whose names differ only in digit order; their F4 forms follow at
        /// codes 27 to 30.
        /// </summary>
        FLOAT0123 = 23,
        FLOAT1032 = 24,
        FLOAT2301 = 25,
        FLOAT3210 = 26,
        F4FLOAT0123 = 27,
        F4FLOAT1032 = 28,
        F4FLOAT2301 = 29,
        F4FLOAT3210 = 30,
    }
}
