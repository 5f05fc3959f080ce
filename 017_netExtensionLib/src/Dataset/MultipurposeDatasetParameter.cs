/*
 * Stores one typed dataset value as raw bytes plus a DeviceDataType tag, and belongs to the
 * channel given at construction. The Create factories and SetDouble fill Data with the value's
 * bytes in the machine byte order used by BitConverter. The Get methods read those bytes back by
 * switching on Type. Scalar types take one, two or four bytes; array and string types are kept as
 * plain byte blocks, and the scalar getters return null for them.
 */
using System;
using System.Text;

namespace netExtensionLib.Dataset
{
	public class MultipurposeDatasetParameter
	{
		/// <summary>
		/// Defaults to Float, so a parameter whose Type is never set is read as four float bytes.
		/// </summary>
		public DeviceDataType Type { get; set; } = DeviceDataType.Float;
		
		public MultipurposeDatasetParameter(MultipurposeDatasetChannel parent)
		{
			Parent = parent;
		}

		public MultipurposeDatasetChannel Parent { get; }
		
		public byte[] Data { get; set; }
		
		public bool IsOneByteDataSize => IsOneByteSize(Type); 
		
		#region static methods
		
		/// <summary>
		/// Only Byte and SByte count as one byte long; every other type, including arrays, returns
		/// false.
		/// </summary>
		public static bool IsOneByteSize(DeviceDataType type)
		{
			switch (type)
			{
				case DeviceDataType.Byte:
				case DeviceDataType.SByte:
					return true;
				default:
					return false;
			}
		}

		#endregion

		/// <summary>
		/// Same decoding as GetDouble, but keeps the native type boxed as IConvertible; types not
		/// listed return null.
		/// </summary>
		public IConvertible GetConvertable()
		{
			switch (Type)
			{
				case DeviceDataType.Byte:
					return Data[0];
				case DeviceDataType.SByte:
					return (sbyte)Data[0];
				case DeviceDataType.Short:
					return BitConverter.ToInt16(Data, 0);
				case DeviceDataType.UShort:
					return BitConverter.ToUInt16(Data, 0);
				case DeviceDataType.Float:
					return BitConverter.ToSingle(Data, 0);
				case DeviceDataType.Int:
					return BitConverter.ToInt32(Data, 0);
				case DeviceDataType.Uint:
					return BitConverter.ToUInt32(Data, 0);
			}
			return null;
		}

		/// <summary>
		/// Replaces Data with a new array sized for Type. The fractional part is dropped for
		/// integer types, so 3.7 stored as Int becomes 3. SByte -1 is stored as byte 0xFF, which
		/// the getters read back as -1. For types not listed, Data is left as it was.
		/// </summary>
		public void SetDouble(double value)
		{
			switch (Type)
			{
				case DeviceDataType.Byte:
					Data = new []{ (byte)value};
					break;
				case DeviceDataType.SByte:
					Data = new[] { (byte)(sbyte)value };
					break;
				case DeviceDataType.Short:
					Data = BitConverter.GetBytes((short)value);
					break;
				case DeviceDataType.UShort:
					Data = BitConverter.GetBytes((ushort)value);
					break;
				case DeviceDataType.Float:
					Data = BitConverter.GetBytes((float)value);
					break;
				case DeviceDataType.Int:
					Data = BitConverter.GetBytes((int)value);
					break;
				case DeviceDataType.Uint:
					Data = BitConverter.GetBytes((uint)value);
					break;
			}
		}

		/// <summary>
		/// Negative values and types with no scalar reading (null) both give false.
		/// </summary>
		public bool GetBool()
		{
			return GetLong() > 0;
		}
		
		public double? GetDouble()
		{
			switch (Type)
			{
				case DeviceDataType.Byte:
					return Data[0];
				case DeviceDataType.SByte:
					return (sbyte)Data[0];
				case DeviceDataType.Short:
					return BitConverter.ToInt16(Data, 0);
				case DeviceDataType.UShort:
					return BitConverter.ToUInt16(Data, 0);
				case DeviceDataType.Float:
					return BitConverter.ToSingle(Data, 0);
				case DeviceDataType.Int:
					return BitConverter.ToInt32(Data, 0);
				case DeviceDataType.Uint:
					return BitConverter.ToUInt32(Data, 0);
			}
			return null;
		}
		
		/// <summary>
		/// Int and Uint values above 2^24 lose precision here; for example, 16777217 comes back as
		/// 16777216.
		/// </summary>
		public float? GetFloat()
		{
			switch (Type)
			{
				case DeviceDataType.Byte:
					return Data[0];
				case DeviceDataType.SByte:
					return (sbyte)Data[0];
				case DeviceDataType.Short:
					return BitConverter.ToInt16(Data, 0);
				case DeviceDataType.UShort:
					return BitConverter.ToUInt16(Data, 0);
				case DeviceDataType.Float:
					return BitConverter.ToSingle(Data, 0);
				case DeviceDataType.Int:
					return BitConverter.ToInt32(Data, 0);
				case DeviceDataType.Uint:
					return BitConverter.ToUInt32(Data, 0);
			}
			return null;
		}

		/// <summary>
		/// Float values are truncated toward zero, so 2.9 gives 2 and -2.9 gives -2.
		/// </summary>
		public long? GetLong()
		{
			switch (Type)
			{
				case DeviceDataType.Byte:
					return Data[0];
				case DeviceDataType.SByte:
					return (sbyte)Data[0];
				case DeviceDataType.Short:
					return BitConverter.ToInt16(Data, 0);
				case DeviceDataType.UShort:
					return BitConverter.ToUInt16(Data, 0);
				case DeviceDataType.Float:
					return (long)BitConverter.ToSingle(Data, 0);
				case DeviceDataType.Int:
					return BitConverter.ToInt32(Data, 0);
				case DeviceDataType.Uint:
					return BitConverter.ToUInt32(Data, 0);
			}
			return null;
		}

		public static MultipurposeDatasetParameter CreateFloat(MultipurposeDatasetChannel channel, float value)
		{
			return new MultipurposeDatasetParameter(channel) { Data = BitConverter.GetBytes(value), Type = DeviceDataType.Float };
		}
		
		public static MultipurposeDatasetParameter CreateInt(MultipurposeDatasetChannel channel, int value)
		{
			return new MultipurposeDatasetParameter(channel) { Data = BitConverter.GetBytes(value), Type = DeviceDataType.Int };
		}
		public static MultipurposeDatasetParameter CreateUInt(MultipurposeDatasetChannel channel, uint value)
		{
			return new MultipurposeDatasetParameter(channel) { Data = BitConverter.GetBytes(value), Type = DeviceDataType.Uint };
		}
		public static MultipurposeDatasetParameter CreateShort(MultipurposeDatasetChannel channel, short value)
		{
			return new MultipurposeDatasetParameter(channel) { Data = BitConverter.GetBytes(value), Type = DeviceDataType.Short };
		}
		public static MultipurposeDatasetParameter CreateUShort(MultipurposeDatasetChannel channel, ushort value)
		{
			return new MultipurposeDatasetParameter(channel) { Data = BitConverter.GetBytes(value), Type = DeviceDataType.UShort };
		}
		public static MultipurposeDatasetParameter CreateSByte(MultipurposeDatasetChannel channel, sbyte value)
		{
			return new MultipurposeDatasetParameter(channel) { Data = new [] {(byte)value}, Type = DeviceDataType.SByte };
		}
		public static MultipurposeDatasetParameter CreateByte(MultipurposeDatasetChannel channel, byte value)
		{
			return new MultipurposeDatasetParameter(channel) { Data = new [] { value}, Type = DeviceDataType.Byte };
		}
		
		/// <summary>
		/// Keeps the caller's array itself, so later changes to its contents show up in this
		/// parameter.
		/// </summary>
		public static MultipurposeDatasetParameter CreateByteArray(MultipurposeDatasetChannel channel, byte[] value)
		{
			return new MultipurposeDatasetParameter(channel) { Data = value, Type = DeviceDataType.ByteArray };
		}
		
		/// <summary>
		/// Encoding.ASCII encodes characters outside ASCII as '?'.
		/// </summary>
		public static MultipurposeDatasetParameter CreateAsciiString(MultipurposeDatasetChannel channel, string text)
		{
			return new MultipurposeDatasetParameter(channel) { Data = Encoding.ASCII.GetBytes(text), Type = DeviceDataType.AsciiString };
		}
		
		/// <summary>
		/// Four bytes per float; for example, three floats give a 12-byte Data.
		/// </summary>
		public static MultipurposeDatasetParameter CreateFloatArray(MultipurposeDatasetChannel channel, float[] value)
		{
			var result = new MultipurposeDatasetParameter(channel) { Data = new byte[value.Length * 4], Type = DeviceDataType.FloatArray };
			Buffer.BlockCopy(value, 0, result.Data, 0, result.Data.Length);
			return result;
		}

		/// <summary>
		/// Shares the source's Data array rather than copying it. SetDouble on either side assigns
		/// a new array and so does not affect the other.
		/// </summary>
		public static MultipurposeDatasetParameter CreateFromParameter(
			MultipurposeDatasetChannel channel,
			MultipurposeDatasetParameter source)
		{
			var result = new MultipurposeDatasetParameter(channel) { Data = source.Data, Type = source.Type };
			return result;
		}

		/// <summary>
		/// Byte-for-byte comparison that also requires equal Type; if either side has null Data the
		/// result is false, even when both are null.
		/// </summary>
		public bool IsSame(MultipurposeDatasetParameter other)
		{
			if (other == null)
				return false;
			if (Type != other.Type)
				return false;
			if (Data == null || other.Data == null)
				return false;
			if (Data.Length != other.Data.Length)
				return false;
			for (int i = 0; i < Data.Length; i++)
			{
				if (Data[i] != other.Data[i])
					return false;
			}
			return true;
		}

		/// <summary>
		/// Array types show an element count, so 12 bytes of FloatArray read as count = 3. Other
		/// types show GetDouble to four decimals, which is blank for types GetDouble does not
		/// handle.
		/// </summary>
		public override string ToString()
		{
			if (Data == null)
				return "N/A";
			switch (Type)
			{
				case DeviceDataType.FloatArray:
					return $"{Type}, count = {Data.Length / 4}";
				case DeviceDataType.ByteArray:
					return $"{Type}, count = {Data.Length}";
				default:
					return $"{Type}, value = {GetDouble():0.0000}";
			}
		}
	}
}
