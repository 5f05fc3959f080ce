/*
 * Copies values into and out of their marshalled unmanaged layout, giving raw struct serialization
 * and deep copies.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace netExtensionLib.Std
{
    public static class Extensions
    {

        public static T Deserialize<T>(this System.Collections.Generic.IEnumerable<byte> data)
        {
            return Deserialize<T>(data.ToArray());
        }

        public static T Deserialize<T>(this byte[] data)
        {
            // Pinning keeps the array fixed while PtrToStructure reads from its address. Any
            // marshalling error is swallowed and default(T) is returned.
            var pinnedPacket = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(), typeof(T));
            }
            catch { }
            finally
            {
                pinnedPacket.Free();
            }
            return default(T);
        }

        public static byte[] Serialize<T>(this T str)
        {
            // The unmanaged buffer matches the marshalled size and is freed even on failure.
            var size = Marshal.SizeOf(str);
            byte[] arr = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(str, ptr, false);
                Marshal.Copy(ptr, arr, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return arr;
        }

        public static T CopyObject<T>(this T source)
        {
            // Copies by round-tripping through the marshalled bytes.
            return Deserialize<T>(Serialize(source));
        }
    }
}
