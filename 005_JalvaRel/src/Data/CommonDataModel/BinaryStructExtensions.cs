using System.IO;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CommonDataModel
{
    /// <summary>
    /// Reads and writes a fixed-layout header or item of the transport formats.
    /// </summary>
    internal static class BinaryStructExtensions
    {
        public static T ReadStruct<T>(this BinaryReader reader) where T : struct
        {
            var bytes = reader.ReadBytes(Marshal.SizeOf<T>());
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }

        public static void WriteStruct<T>(this BinaryWriter writer, T value) where T : struct
        {
            var bytes = new byte[Marshal.SizeOf<T>()];
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            writer.Write(bytes);
        }
    }
}
