/*
 * Represents one DAT block as a pattern type, an untyped header object and a raw payload. The
 * static helpers decode the payload into doubles according to the element DataType, either as a
 * flat array (ParseArray) or as an x-by-y matrix (Parse). Both reinterpret bytes with
 * Buffer.BlockCopy, which uses the machine's byte order. ParseAsync only moves Parse onto the
 * thread pool.
 */
using System;
using System.Threading.Tasks;
using JalvaRel.Data;

namespace TORROZO.Conversion.Shandong
{
    public class DatFileBlock
    {

        public PatternType Type { get; set; }
        /// <summary>
        /// Stored as object; callers type-test it against the concrete header classes, such as
        /// PRPD_PRPS or ACPhasePattern, before reading fields.
        /// </summary>
        public object Header { get; set;  }

        public byte[] Data { get; set; }

        /// <summary>
        /// A null payload gives an empty array. Element count is raw.Length divided by the element
        /// size, and trailing partial bytes are ignored. For example, 10 bytes yield 5 int16 values
        /// or 2 floats with 2 bytes dropped. DataType values without a case are read as 4-byte
        /// ints.
        /// </summary>
        public static double[] ParseArray(byte[] raw, DataType type)
        {
            if (raw == null)
            {
                return new double[0];
            }
            switch (type)
            {
                case DataType.type_int64:
                {
                    var data = new Int64[raw.Length / 8];
                    Buffer.BlockCopy(raw, 0, data, 0, data.Length * 8);

                    var result = new double[data.Length];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = data[i];
                    }

                    return result;
                }
                case DataType.type_uint8:
                {
                    // Bytes widen directly to doubles, so no intermediate copy is needed.
                    var result = new double[raw.Length];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = raw[i];
                    }

                    return result;
                }
                case DataType.type_int8:
                {
                    var data = new SByte[raw.Length / 1];
                    // The same bytes are reinterpreted as signed, so a stored 200 becomes -56.
                    Buffer.BlockCopy(raw, 0, data, 0, raw.Length);

                    var result = new double[data.Length];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = data[i];
                    }

                    return result;
                }
                case DataType.type_int16:
                {
                    var data = new short[raw.Length / 2];
                    Buffer.BlockCopy(raw, 0, data, 0, data.Length * 2);

                    var result = new double[data.Length];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = data[i];
                    }

                    return result;
                }
                case DataType.type_double:
                {
                    var data = new Double[raw.Length / 8];
                    Buffer.BlockCopy(raw, 0, data, 0, data.Length * 8);

                    var result = new double[data.Length];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = data[i];
                    }

                    return result;
                }
                case DataType.type_float:
                {
                    var data = new float[raw.Length / 4];
                    Buffer.BlockCopy(raw, 0, data, 0, data.Length * 4);

                    var result = new double[data.Length];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = data[i];
                    }

                    return result;
                }
                default:
                {
                    var data = new int[raw.Length / 4];
                    Buffer.BlockCopy(raw, 0, data, 0, data.Length * 4);

                    var result = new double[data.Length];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = data[i];
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Rejects a null buffer, negative dimensions, or more elements than whole elements in raw;
        /// extra trailing bytes are allowed. The product is taken as long so the check itself
        /// cannot overflow. With 100 bytes of floats (25 elements), 5×5 passes and 5×6 throws.
        /// </summary>
        private static void EnsureLength(int x, int y, byte[] raw, int elementSize)
        {
            if (raw == null)
            {
                throw new ArgumentNullException(nameof(raw));
            }

            if (x < 0 || y < 0 || (long) x * y > raw.Length / elementSize)
            {
                throw new ArgumentException("Matrix size exceeds the available data.", nameof(raw));
            }
        }

        /// <summary>
        /// Decodes row-major: element [i, j] comes from byte offset (i·y + j)·size. Because
        /// EnsureLength guarantees x·y·size ≤ raw.Length, the int byte counts passed to BlockCopy
        /// cannot overflow.
        /// </summary>
        public static double[,] Parse(int x,int y,byte[] raw,DataType type)
        {
            switch (type)
            {
                case DataType.type_int64:
                {
                    EnsureLength(x, y, raw, 8);
                    var data = new Int64[x,y];
                    Buffer.BlockCopy(raw, 0, data, 0, x * y * 8);

                    var result = new double[x,y];
                    for (int i = 0; i < x; i++)
                    {
                        for (int j = 0; j < y; j++)
                        {
                            result[i,j] = data[i,j];
                        }
                    }

                    return result;
                }
                case DataType.type_uint8:
                {
                    EnsureLength(x, y, raw, 1);
                    var data = new byte[x, y];
                    Buffer.BlockCopy(raw, 0, data, 0, x * y);

                    var result = new double[x, y];
                    for (int i = 0; i < x; i++)
                    {
                        for (int j = 0; j < y; j++)
                        {
                            result[i, j] = data[i,j];
                        }
                    }

                    return result;
                }
                case DataType.type_int8:
                {
                    EnsureLength(x, y, raw, 1);
                    var data = new SByte[x, y];
                    Buffer.BlockCopy(raw, 0, data, 0, x * y);

                    var result = new double[x, y];
                    for (int i = 0; i < x; i++)
                    {
                        for (int j = 0; j < y; j++)
                        {
                            result[i, j] = data[i, j];
                        }
                    }

                    return result;
                }
                case DataType.type_int16:
                {
                    EnsureLength(x, y, raw, 2);
                    var data = new short[x, y];
                    Buffer.BlockCopy(raw, 0, data, 0, x * y * 2);

                    var result = new double[x, y];
                    for (int i = 0; i < x; i++)
                    {
                        for (int j = 0; j < y; j++)
                        {
                            result[i, j] = data[i, j];
                        }
                    }

                    return result;
                }
                case DataType.type_double:
                {
                    EnsureLength(x, y, raw, 8);
                    var data = new Double[x, y];
                    Buffer.BlockCopy(raw, 0, data, 0, x * y * 8);
                    // Doubles need no widening, so the decoded array is returned as is.
                    return data;
                }
                case DataType.type_float:
                {
                    EnsureLength(x, y, raw, 4);
                    var data = new float[x, y];
                    Buffer.BlockCopy(raw, 0, data, 0, x * y * 4);

                    var result = new double[x, y];
                    for (int i = 0; i < x; i++)
                    {
                        for (int j = 0; j < y; j++)
                        {
                            result[i, j] = data[i, j];
                        }
                    }

                    return result;
                }
                // Any DataType without its own case is treated as 4-byte int.
                default:
                {
                    EnsureLength(x, y, raw, 4);
                    var data = new int[x, y];
                    Buffer.BlockCopy(raw, 0, data, 0, x * y * 4);

                    var result = new double[x, y];
                    for (int i = 0; i < x; i++)
                    {
                        for (int j = 0; j < y; j++)
                        {
                            result[i, j] = data[i, j];
                        }
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Exceptions from Parse, such as the EnsureLength checks, surface when the returned task
        /// is awaited.
        /// </summary>
        public static async Task<double[,]> ParseAsync(int x, int y, byte[] raw, DataType type)
        {
            return await Task.Run(() =>
            {
                return Parse(x, y, raw, type);
            });
        }
    }
}
