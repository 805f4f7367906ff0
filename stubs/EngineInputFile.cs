// Part of the stand-ins for the engine's external programs (HammerPreprocessor.exe and hamm.exe):
// reads the engine input, which the library's exporter writes as the INP file and the
// preprocessor passes on as the .dat file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Syrofen.Stubs.Engine
{
	/// <summary>
	/// An engine input file: sections, each a "[NAME]" line and the lines under it; a line starting
	/// with ';' is a comment. [OPTIONS] has a name and a value a line; the tables have numbers.
	/// </summary>
	internal class EngineInputFile
	{
		/// <summary>The number of columns of each table.</summary>
		public static readonly Dictionary<string, int> TableColumns = new Dictionary<string, int>
		{
			{ "NODES", 3 }, { "PIPES", 10 }, { "PUMPS", 4 }, { "TURBINES", 5 }, { "TANKS", 3 }
		};

		public readonly Dictionary<string, List<string>> Sections = new Dictionary<string, List<string>>();

		public EngineInputFile(string path)
		{
			List<string> section = null;
			foreach (string rawLine in File.ReadAllLines(path))
			{
				string line = rawLine.Trim();
				if (line.StartsWith("[") && line.EndsWith("]"))
					Sections[line.Substring(1, line.Length - 2)] = section = new List<string>();
				else if (line.Length > 0 && !line.StartsWith(";"))
				{
					if (section == null)
						throw new FormatException("A line outside any section: " + line);
					section.Add(line);
				}
			}
		}

		public string Option(string name)
		{
			foreach (string line in Sections["OPTIONS"])
				if (line.StartsWith(name + " "))
					return line.Substring(name.Length + 1).Trim();
			throw new FormatException("No option " + name);
		}

		public double Number(string name)
		{
			return double.Parse(Option(name), CultureInfo.InvariantCulture);
		}

		/// <summary>The rows of a table; a row with another number of columns, or a non-number, throws.</summary>
		public List<double[]> Table(string name)
		{
			List<double[]> rows = new List<double[]>();
			foreach (string line in Sections.ContainsKey(name) ? Sections[name] : new List<string>())
			{
				string[] tokens = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (tokens.Length != TableColumns[name])
					throw new FormatException(name + " row with " + tokens.Length + " columns: " + line);
				rows.Add(Array.ConvertAll(tokens, token => double.Parse(token, CultureInfo.InvariantCulture)));
			}
			return rows;
		}
	}
}
