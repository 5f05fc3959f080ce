using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TGM04
{
    /// <summary>
    /// Fills a class record from bytes field by field in declaration order, little endian, with no
    /// padding: primitives as they are, arrays of MarshalAs SizeConst elements, nested structs
    /// marshaled by their own layout.
    /// </summary>
    public static class StructClassSerializer
    {
        public static T Load<T>(byte[] data) where T : new()
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                return (T)Read(reader, typeof(T));
            }
        }

        private static object Read(BinaryReader reader, Type type)
        {
            var result = Activator.CreateInstance(type);
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(f => f.MetadataToken))
            {
                if (field.FieldType.IsArray)
                {
                    var size = field.GetCustomAttribute<MarshalAsAttribute>()?.SizeConst ?? 0;
                    var elementType = field.FieldType.GetElementType();
                    var array = Array.CreateInstance(elementType, size);
                    for (var i = 0; i < size; i++)
                        array.SetValue(ReadValue(reader, elementType), i);
                    field.SetValue(result, array);
                }
                else
                {
                    field.SetValue(result, ReadValue(reader, field.FieldType));
                }
            }
            return result;
        }

        private static object ReadValue(BinaryReader reader, Type type)
        {
            if (type.IsEnum)
                return Enum.ToObject(type, ReadValue(reader, Enum.GetUnderlyingType(type)));
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte: return reader.ReadByte();
                case TypeCode.SByte: return reader.ReadSByte();
                case TypeCode.Boolean: return reader.ReadByte() != 0;
                case TypeCode.Char: return (char)reader.ReadByte();
                case TypeCode.Int16: return reader.ReadInt16();
                case TypeCode.UInt16: return reader.ReadUInt16();
                case TypeCode.Int32: return reader.ReadInt32();
                case TypeCode.UInt32: return reader.ReadUInt32();
                case TypeCode.Int64: return reader.ReadInt64();
                case TypeCode.UInt64: return reader.ReadUInt64();
                case TypeCode.Single: return reader.ReadSingle();
                case TypeCode.Double: return reader.ReadDouble();
            }
            if (type.IsValueType)
            {
                var bytes = reader.ReadBytes(Marshal.SizeOf(type));
                var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                try
                {
                    return Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type);
                }
                finally
                {
                    handle.Free();
                }
            }
            return Read(reader, type);
        }
    }
}
