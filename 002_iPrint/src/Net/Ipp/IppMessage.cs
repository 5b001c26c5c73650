/*
 * Converts between raw IPP byte fields and .NET values. IPPValue wraps one attribute value's bytes
 * and decodes them as text, flag or integer. iPrintBinaryReader reads integers and fixed-length
 * strings from a stream. Utils holds the byte-order swaps that both of them call, plus UTF-8
 * helpers and the page-range encoder. The swaps reverse byte order whatever the host is, so
 * big-endian wire values come out right on a little-endian host.
 */
using System;
using System.IO;
using System.Text;

namespace iPrint.Net.Ipp
{
	internal class IPPValue
	{
		byte[] value;

		/// <summary>
		/// Return the length of the value in bytes.
		/// </summary>
		internal short Length
		{
			get
			{
				// Cast to short, the width of an IPP value-length field; the length is read from
				// the held array at each call.
				return (short)value.Length;
			}
		}

		internal IPPValue(byte[] value)
		{
			this.value = value;
		}

		internal byte[] GetBytes()
		{
			return value;
		}

		internal bool GetBool()
		{
			// True when the first byte is non-zero; any further bytes are ignored.
			return BitConverter.ToBoolean(value, 0);
		}

		internal string GetString()
		{
			return System.Text.Encoding.UTF8.GetString(value);
		}

		internal short GetInt16()
		{
			// BitConverter reads in host order, then the swap reverses it: bytes {0x01, 0x02} read
			// as 0x0201 on a little-endian host, and the swap returns 0x0102 = 258.
			return Utils.ConvertToLittleEndian(BitConverter.ToInt16(value, 0));
		}

		internal int GetInt32()
		{
			return (int)Utils.ConvertToLittleEndian((uint)BitConverter.ToInt32(value, 0));
		}
	}


	public class iPrintBinaryReader : BinaryReader
	{
		public iPrintBinaryReader(Stream stream) : base(stream, Encoding.UTF8)
		{

		}

		public override short ReadInt16()
		{
			// BinaryReader always reads little-endian, so reversing gives the big-endian value
			// from the stream: bytes 00 2A read as 0x2A00 and come back as 42.
			return Utils.ConvertToLittleEndian(base.ReadInt16());
		}

		public override int ReadInt32()
		{
			return (int)Utils.ConvertToLittleEndian((uint)base.ReadInt32());
		}

		public string ReadString(int length)
		{
            // ReadBytes returns fewer than length bytes at end of stream, so decoding uses the
            // count actually read.
            byte[] bytes = base.ReadBytes(length);

            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
		}
	}

	public class Utils
	{
		public static byte[] GetBytes(string str)
		{
			byte[] charBytes = Encoding.UTF8.GetBytes(str);

			byte[] temp = new byte[charBytes.Length];
			int index = 0;
			try
			{
				// Zero bytes are dropped and the rest are packed to the front; the result keeps
				// the input length, so each dropped byte leaves a zero at the end.
				foreach(byte b in charBytes)
				{
					if (b != 0)
					{
						temp[index++] = b;
					}
				}
			}
			catch (Exception) { }
			return temp;
		}

		public static string GetString(byte[] bytes)
		{
			string retStr = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
			return retStr;
		}

		public static Int16 ConvertToBigEndian(Int16 value)
		{
			// Swaps the bytes whatever the host order; ConvertToLittleEndian does the same thing,
			// so each direction is the inverse of the other.
			byte[] bytes = BitConverter.GetBytes(value);
			Array.Reverse(bytes);
			value = BitConverter.ToInt16(bytes, 0);
			return value;
		}

		public static UInt32 ConvertToBigEndian(UInt32 value)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			Array.Reverse(bytes);
			value = (uint)BitConverter.ToInt32(bytes, 0);
			return value;
		}

		public static Int16 ConvertToLittleEndian(Int16 value)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			Array.Reverse(bytes);
			value = BitConverter.ToInt16(bytes, 0);
			return value;
		}

		public static UInt32 ConvertToLittleEndian(UInt32 value)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			Array.Reverse(bytes);
			value = (uint)BitConverter.ToInt32(bytes, 0);
			return value;
		}

		public static Boolean ConvertToBigEndian(Boolean value)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			Array.Reverse(bytes);
			value = BitConverter.ToBoolean(bytes, 0);
			return value;
		}

		/// <summary>
		/// Convert 'from' and 'to' to a byte[] in big-endian format. 
		/// </summary>
		/// <param name="from">beginning</param>
		/// <param name="to">ending</param>
		/// <returns>byte[] for the range values</returns>
		public static byte[] createPageRange(int from, int to)
		{
			// Each int is reversed to big-endian: from 1 and to 5 give {0,0,0,1, 0,0,0,5}, eight
			// bytes in all.
			byte[] bytesFrom = BitConverter.GetBytes(from);
			Array.Reverse(bytesFrom);

			byte[] bytesTo = BitConverter.GetBytes(to);
			Array.Reverse(bytesTo);

			byte[] rangeBytes = new byte[bytesFrom.Length + bytesTo.Length];

			// Copy to the range array
			Buffer.BlockCopy(bytesFrom, 0, rangeBytes, 0, bytesFrom.Length);
			Buffer.BlockCopy(bytesTo, 0, rangeBytes, bytesFrom.Length, bytesTo.Length);

			return rangeBytes;
		}
	}
}
