/*
 * Converts one threshold definition between its property form and a fixed-size MDThreshold record
 * on a stream, and scales raw Modbus register values with it. Read and Write pack the boolean
 * flags through BitStream into a two-byte field in the same bit order. Any new flag must therefore
 * be added at the same position in both methods.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using netExtensionLib.BitStreams;
using netExtensionLib.Std;

namespace netExtensionLib.Dataset
{
	public class MultipurposeDatasetThrehold
	{
		public byte State { get; set; }
		public bool Warning { get; set; } 
		/// <summary>
		/// These defaults apply only to newly created thresholds; Read overwrites every flag from
		/// the stored bits.
		/// </summary>
		public bool Alarm { get; set; } = true;
		public bool More { get; set; } = true;
		public bool Less { get; set; }
		public bool IsGroup { get; set; } 

		public bool IsReferenceGroup { get; set; }
		public bool IsReferenceValue { get; set; } = true;
		public bool IsReferenceAddress { get; set; } = true;
		public bool Delta { get; set; } = false;
		public bool IsFloat { get; set; } = false;
		public bool Is32Bit { get; set; }
		public bool IsSigned { get; set; }
		public bool IsEnabled { get; set; } = true;
		public ushort Group { get; set; }
		public ushort Address { get; set; }
		public float Reference { get; set; }
		public float A { get; set; } = 1;
		public float B { get; set; } = 0;

		public static MultipurposeDatasetThrehold Read(Stream stream)
		{
			var assemblySize = Marshal.SizeOf(typeof(MDThreshold));
			// A record is read only when a whole MDThreshold fits in what remains, so a short tail
			// yields null rather than a partial record.
			if (stream.Length - stream.Position < assemblySize)
				return null;
			var buffer = new byte[assemblySize];
			stream.Read(buffer, 0, buffer.Length);
			var mdt = buffer.Deserialize<MDThreshold>();
			var result = new MultipurposeDatasetThrehold()
			{
				A = mdt.A,
				B = mdt.B,
				Address = mdt.Address,
				Group = mdt.Group,
				Reference = mdt.Reference
			};
			var bs = BitStream.Create(mdt.Flags, false);
			// Two state bits followed by thirteen one-bit flags use 15 of the 16 bits.
			result.State = bs.ReadByte(2);
			result.Warning = bs.ReadByte(1) > 0;
			result.Alarm = bs.ReadByte(1) > 0;
			result.More = bs.ReadByte(1) > 0;
			result.Less = bs.ReadByte(1) > 0;
			result.IsGroup = bs.ReadByte(1) > 0;
			result.IsReferenceGroup = bs.ReadByte(1) > 0;
			result.IsReferenceValue = bs.ReadByte(1) > 0;
			result.IsReferenceAddress = bs.ReadByte(1) > 0;
			result.Delta = bs.ReadByte(1) > 0;
			result.IsFloat = bs.ReadByte(1) > 0;
			result.Is32Bit = bs.ReadByte(1) > 0;
			result.IsSigned = bs.ReadByte(1) > 0;
			result.IsEnabled = bs.ReadByte(1) > 0;
			return result;
		}

		public void Write(Stream stream)
		{
			var flags = BitStream.Create(new byte[2], false);
			flags.WriteByte(0, 2);
			flags.WriteBoolAsOneBit(Warning);
			flags.WriteBoolAsOneBit(Alarm);
			flags.WriteBoolAsOneBit(More);
			flags.WriteBoolAsOneBit(Less);
			flags.WriteBoolAsOneBit(IsGroup);
			flags.WriteBoolAsOneBit(IsReferenceGroup);
			flags.WriteBoolAsOneBit(IsReferenceValue);
			flags.WriteBoolAsOneBit(IsReferenceAddress);
			flags.WriteBoolAsOneBit(Delta);
			flags.WriteBoolAsOneBit(IsFloat);
			flags.WriteBoolAsOneBit(Is32Bit);
			flags.WriteBoolAsOneBit(IsSigned);
			flags.WriteBoolAsOneBit(IsEnabled);
			var mdt = new MDThreshold
			{
				A = A,
				B = B,
				Address = Address,
				Group = Group,
				Reference = Reference,
				Flags = flags.GetStreamData()
			};
			var buffer = mdt.Serialize<MDThreshold>();
			stream.Write(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Chooses the decoding by priority: IsFloat, then signed 32-bit, then unsigned 32-bit,
		/// then signed 16-bit, and otherwise the first register as unsigned. The 32-bit cases need
		/// at least two registers. The result is value * A + B; for example, register 650 with A =
		/// 0.1 and B = -40 gives 25.
		/// </summary>
		public double ConvertValue(ushort[] modbusData)
		{
			if (IsFloat)
			{
				var value = BitConverter.ToSingle(ToBytes(modbusData), 0);
				return value * A + B;
			}
			if (Is32Bit && IsSigned)
			{
				var value = BitConverter.ToInt32(ToBytes(modbusData), 0);
				return value * A + B;
			}
			if (Is32Bit)
			{
				var value = BitConverter.ToUInt32(ToBytes(modbusData), 0);
				return (float)value * A + B;
			}
			if (IsSigned)
			{
				var value = BitConverter.ToInt16(ToBytes(modbusData), 0);
				return value * A + B;
			}
			return modbusData[0] * A + B;
		}

		/// <summary>
		/// Lays registers out in array order, each in machine byte order, so on a little-endian
		/// machine the first register supplies the low bytes of a 32-bit value.
		/// </summary>
		private static byte[] ToBytes(ushort[] registers)
		{
			var bytes = new byte[registers.Length * 2];
			Buffer.BlockCopy(registers, 0, bytes, 0, bytes.Length);
			return bytes;
		}
	}
}
