using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Syrofen.Calculations.Hammer.Support
{
	/// <summary>
	/// Reads a binary HAMMER model file. The format is little-endian throughout:
	/// <list type="bullet">
	/// <item>a raw value is a bare 4-byte integer or float, with nothing in front of it;</item>
	/// <item>a code is one byte, and the code 0 ends the current block;</item>
	/// <item>a typed value is a one-byte tag and its payload: 1 int32, 2 float32, 3 float64,
	/// 4 string (an int32 byte count and the UTF-8 bytes), 5 boolean (one byte), 6 int64;</item>
	/// <item>a block header is the tag 7 and the int32 byte count of the block's body, which is
	/// its items and closing 0 code, or the raw values of an array block.</item>
	/// </list>
	/// A file is the raw key 0xCAFEBABE, the document code 1 and a block header, then the top-level
	/// blocks (each a code and a block) and a closing 0 code.
	/// </summary>
	public class HammerFileIOReader
	{
		#region Constants

		public const byte TAG_INT = 1;
		public const byte TAG_FLOAT = 2;
		public const byte TAG_DOUBLE = 3;
		public const byte TAG_STRING = 4;
		public const byte TAG_BOOLEAN = 5;
		public const byte TAG_LONG = 6;
		public const byte TAG_BLOCK = 7;

		#endregion

		#region Data

		private BinaryReader m_Reader;

		#endregion

		#region Constructor

		/// <summary>
		/// Creates a reader over the given binary reader; the reader owns it and closes it in
		/// <see cref="Close"/>.
		/// </summary>
		public HammerFileIOReader(BinaryReader reader)
		{
			m_Reader = reader;
		}

		#endregion

		#region Public Methods

		/// <summary>The absolute byte offset in the file.</summary>
		public int Position
		{
			get { return (int)m_Reader.BaseStream.Position; }
		}

		public void Seek(long offset, SeekOrigin origin)
		{
			m_Reader.BaseStream.Seek(offset, origin);
		}

		public void Close()
		{
			m_Reader.Close();
		}

		public uint ReadRawUInt32()
		{
			return m_Reader.ReadUInt32();
		}

		public int ReadRawInt32()
		{
			return m_Reader.ReadInt32();
		}

		public float ReadRawFloat()
		{
			return m_Reader.ReadSingle();
		}

		public byte ReadCode()
		{
			return m_Reader.ReadByte();
		}

		/// <summary>Reads the header that follows a block's code.</summary>
		public void SkipBlockHeader()
		{
			ReadBlockHeader();
		}

		/// <summary>Passes over a whole block, header and body, right after its code.</summary>
		public void SkipBlock()
		{
			Seek(ReadBlockHeader(), SeekOrigin.Current);
		}

		/// <summary>Passes over the next typed value or block, whatever its type.</summary>
		public void SkipNextValueInFile()
		{
			ReadValue();
		}

		public int ReadInt()
		{
			return Convert.ToInt32(ReadValue(), CultureInfo.InvariantCulture);
		}

		public long ReadLong()
		{
			return Convert.ToInt64(ReadValue(), CultureInfo.InvariantCulture);
		}

		public float ReadFloat()
		{
			return Convert.ToSingle(ReadValue(), CultureInfo.InvariantCulture);
		}

		public double ReadDouble()
		{
			return Convert.ToDouble(ReadValue(), CultureInfo.InvariantCulture);
		}

		public string ReadString()
		{
			return Convert.ToString(ReadValue(), CultureInfo.InvariantCulture);
		}

		public bool ReadBoolean()
		{
			return Convert.ToBoolean(ReadValue(), CultureInfo.InvariantCulture);
		}

		#endregion

		#region Private Methods

		/// <returns>The byte count of the block's body.</returns>
		private int ReadBlockHeader()
		{
			byte tag = m_Reader.ReadByte();
			if (tag != TAG_BLOCK)
				throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Expected a block header at offset {0}, found tag {1}.", Position - 1, tag));
			return m_Reader.ReadInt32();
		}

		/// <summary>Reads one typed value; a block is passed over and gives null.</summary>
		private object ReadValue()
		{
			byte tag = m_Reader.ReadByte();
			switch (tag)
			{
				case TAG_INT:
					return m_Reader.ReadInt32();
				case TAG_FLOAT:
					return m_Reader.ReadSingle();
				case TAG_DOUBLE:
					return m_Reader.ReadDouble();
				case TAG_STRING:
					return Encoding.UTF8.GetString(m_Reader.ReadBytes(m_Reader.ReadInt32()));
				case TAG_BOOLEAN:
					return m_Reader.ReadByte() != 0;
				case TAG_LONG:
					return m_Reader.ReadInt64();
				case TAG_BLOCK:
					Seek(m_Reader.ReadInt32(), SeekOrigin.Current);
					return null;
				default:
					throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Unknown value tag {0} at offset {1}.", tag, Position - 1));
			}
		}

		#endregion
	}
}
