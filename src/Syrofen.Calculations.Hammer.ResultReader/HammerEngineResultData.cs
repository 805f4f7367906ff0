using System;
using System.Globalization;
using System.IO;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.ResultReader
{
	/// <summary>
	/// The results that the engine left in its working folder, in its result table file
	/// (Forrp1.txt): text, one record a line, values separated by blanks, engine indices turned
	/// into element IDs. The records, each a kind, an engine index and the values of a row (see
	/// <see cref="HammerResultData"/>):
	/// <code>
	/// SYSTEM  the double items, then the integer items of the system section (no index)
	/// NODE    node index, node results
	/// PIPE    pipe index, pipe results, then end values
	/// POINT   pipe index, position (%), point results
	/// PUMP    path index, pump results
	/// TURBINE node index, turbine results
	/// TANK    node index, hydropneumatic tank results
	/// </code>
	/// </summary>
	public class HammerEngineResultData : HammerResultData
	{
		public const string RESULT_TABLE_FILENAME = "Forrp1.txt";

		/// <param name="indexToIdManager">Turns engine indices into element IDs; with none, the indices are the IDs.</param>
		public HammerEngineResultData(string fortranResultFilesDirectory, HammerIndexToIDManager indexToIdManager)
		{
			foreach (string line in File.ReadAllLines(Path.Combine(fortranResultFilesDirectory, RESULT_TABLE_FILENAME)))
			{
				string[] tokens = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (tokens.Length == 0)
					continue;
				double[] values = new double[tokens.Length - 1];
				for (int i = 0; i < values.Length; i++)
					values[i] = double.Parse(tokens[i + 1], CultureInfo.InvariantCulture);
				int index = (int)values[0];
				double[] row = new double[Math.Max(0, values.Length - 1)];
				Array.Copy(values, 1, row, 0, row.Length);

				switch (tokens[0])
				{
					case "SYSTEM":
						Array.Copy(values, m_SystemDoubles, m_SystemDoubles.Length);
						for (int i = 0; i < m_SystemIntegers.Length; i++)
							m_SystemIntegers[i] = (int)values[m_SystemDoubles.Length + i];
						break;
					case "NODE":
						AddElement(ElementType.Node, NodeID(indexToIdManager, index), row);
						break;
					case "PIPE":
						AddElement(ElementType.link, indexToIdManager == null ? index : indexToIdManager.LookupPipeElementId(index), row);
						break;
					case "POINT":
						AddPoint(indexToIdManager == null ? index : indexToIdManager.LookupPipeElementId(index), row);
						break;
					case "PUMP":
						AddElement(ElementType.Pump, indexToIdManager == null ? index : indexToIdManager.LookupPathElementId(index), row);
						break;
					case "TURBINE":
						AddElement(ElementType.Junction, NodeID(indexToIdManager, index), row);
						break;
					case "TANK":
						AddElement(ElementType.Tank, NodeID(indexToIdManager, index), row);
						break;
				}
			}
		}

		private static int NodeID(HammerIndexToIDManager indexToIdManager, int index)
		{
			return indexToIdManager == null ? index : indexToIdManager.LookupNodeElementId(index);
		}
	}
}
