using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Syrofen.Calculations.Hammer.Support;

namespace Syrofen.Calculations.Hammer.Tests
{
	/// <summary>
	/// Writes a binary HAMMER model file in the format that <see cref="HammerFileIOReader"/> reads:
	/// the key, then nested blocks of coded items. Begin opens a block under a code, End closes it.
	/// </summary>
	public class ModelFileWriter
	{
		private readonly Stack<MemoryStream> m_Blocks = new Stack<MemoryStream>();

		public ModelFileWriter(uint key = 0xCAFEBABE, byte documentCode = 1)
		{
			m_Blocks.Push(new MemoryStream());
			Current.Write(key);
			Begin(documentCode);
		}

		private BinaryWriter Current
		{
			get { return new BinaryWriter(m_Blocks.Peek(), Encoding.UTF8, true); }
		}

		public ModelFileWriter Begin(byte code)
		{
			Current.Write(code);
			m_Blocks.Push(new MemoryStream());
			return this;
		}

		/// <summary>Closes the open block with the code 0 (none for an array block).</summary>
		public ModelFileWriter End(bool terminated = true)
		{
			if (terminated)
				Current.Write((byte)0);
			byte[] body = m_Blocks.Pop().ToArray();
			BinaryWriter parent = Current;
			parent.Write(HammerFileIOReader.TAG_BLOCK);
			parent.Write(body.Length);
			parent.Write(body);
			return this;
		}

		public ModelFileWriter Int(byte code, int value)
		{
			return Value(code, HammerFileIOReader.TAG_INT, w => w.Write(value));
		}

		public ModelFileWriter Float(byte code, float value)
		{
			return Value(code, HammerFileIOReader.TAG_FLOAT, w => w.Write(value));
		}

		public ModelFileWriter Double(byte code, double value)
		{
			return Value(code, HammerFileIOReader.TAG_DOUBLE, w => w.Write(value));
		}

		public ModelFileWriter Bool(byte code, bool value)
		{
			return Value(code, HammerFileIOReader.TAG_BOOLEAN, w => w.Write((byte)(value ? 1 : 0)));
		}

		public ModelFileWriter String(byte code, string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			return Value(code, HammerFileIOReader.TAG_STRING, w => { w.Write(bytes.Length); w.Write(bytes); });
		}

		/// <summary>An array block of raw 4-byte values, as pipe colour data holds.</summary>
		public ModelFileWriter RawArray(byte code, params int[] values)
		{
			Begin(code);
			foreach (int value in values)
				Current.Write(value);
			return End(false);
		}

		/// <summary>A node block: the type, then the common items, then its parameter block.</summary>
		public ModelFileWriter Node(int type, int id, string label, double x, double y, float elevation, Action<ModelFileWriter> parameters = null, int state = 0)
		{
			Begin(1).Int(10, type).Int(1, id).Double(2, x).Double(3, y).Float(4, elevation).String(5, label).Int(7, state);
			Begin(11);
			if (parameters != null)
				parameters(this);
			return End().End();
		}

		/// <summary>
		/// A pipe block with its geometry, hydraulics (Darcy f 0.02, Hazen-Williams C 120) and initial
		/// conditions, and with colour data (array blocks) when asked.
		/// </summary>
		public ModelFileWriter Pipe(int id, string label, string from, string to, float length, float diameterInches, float waveSpeed, float flow, float head1, float head2, bool colourData = false)
		{
			Begin(1).Int(1, id).String(2, label).String(13, from).String(14, to).Float(6, length).Float(7, diameterInches)
				.Float(8, 0.02f).Float(20, 120f).Float(9, waveSpeed).Float(10, flow).Float(11, head1).Float(12, head2);
			if (colourData)
				Begin(15).RawArray(1, 2, 7, 9).RawArray(2, 1, 2, 3, 4).Float(3, head1).End();
			return End();
		}

		/// <summary>A table block of (x, y) entries.</summary>
		public ModelFileWriter Table(int id, params float[] xy)
		{
			Begin(1).Int(1, id).String(2, "Table " + id).Begin(3);
			for (int i = 0; i < xy.Length; i += 2)
				Begin(1).Float(1, xy[i]).Float(2, xy[i + 1]).End();
			return End().End();
		}

		public byte[] ToArray()
		{
			End();
			Current.Write((byte)0);
			return m_Blocks.Pop().ToArray();
		}

		public string Save(string path)
		{
			File.WriteAllBytes(path, ToArray());
			return path;
		}

		private ModelFileWriter Value(byte code, byte tag, Action<BinaryWriter> write)
		{
			BinaryWriter writer = Current;
			writer.Write(code);
			writer.Write(tag);
			write(writer);
			return this;
		}
	}
}
