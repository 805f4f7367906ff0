/*
 * Reads fields in exactly the order the writer puts them, with row lengths taken from the shared
 * layout in HammerResultData, so both classes must change together.
 */
using System;
using System.IO;
using System.Text;

namespace Syrofen.Calculations.Hammer.ResultReader
{
	/// <summary>
	/// Reads a scenario's binary result file (.hmr), which
	/// <see cref="Syrofen.Calculations.Hammer.Writer.HammerBinaryResultFileWriter"/> writes, into
	/// memory.
	/// </summary>
	public class HammerBinaryResultFileReader : HammerResultData, IDisposable
	{
		public const string FILE_KEY = "HMR1";

		/// <summary>Reads the file; false when it is not a result file.</summary>
		public bool Open(string fileName)
		{
			// Clears first, so a second Open replaces the data rather than adding to it, and a
			// file rejected by its key leaves the reader empty.
			Clear();
			using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
			{
				if (Encoding.ASCII.GetString(reader.ReadBytes(FILE_KEY.Length)) != FILE_KEY)
					return false;
				for (int i = 0; i < m_SystemDoubles.Length; i++)
					m_SystemDoubles[i] = reader.ReadDouble();
				for (int i = 0; i < m_SystemIntegers.Length; i++)
					m_SystemIntegers[i] = reader.ReadInt32();
				foreach (ElementType elementType in Enum.GetValues(typeof(ElementType)))
				{
					int count = reader.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						int elementID = reader.ReadInt32();
						// A pipe row holds RowLength(link) values: 11 results plus start and stop
						// of 6 end results, 23 in all; only pipes then carry a point count, and
						// each point is 1 + 8 = 9 values.
						AddElement(elementType, elementID, ReadDoubles(reader, RowLength(elementType)));
						int pointCount = elementType == ElementType.link ? reader.ReadInt32() : 0;
						for (int j = 0; j < pointCount; j++)
							AddPoint(elementID, ReadDoubles(reader, 1 + PointResults.Length));
					}
				}
			}
			return true;
		}

		public void Close()
		{
			Clear();
		}

		public void Dispose()
		{
			Clear();
		}

		private static double[] ReadDoubles(BinaryReader reader, int count)
		{
			double[] values = new double[count];
			for (int i = 0; i < count; i++)
				values[i] = reader.ReadDouble();
			return values;
		}
	}
}
