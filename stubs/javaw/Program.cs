// Stand-in for the Java runtime (javaw.exe) with the two jars that the library starts:
// - "HammerViewer.jar <hof file> <title>": the result viewer. It reads the .hof file and the unit
//   definitions (UnitDefinitions.txt) beside it, writes TransientViewerNotification.dat there to
//   say it is up, and prints what a viewer would show: each pipe's and node's extremes with their
//   units. It exits with 1 when it cannot read the files.
// - "HammerHOF.jar <hof name> <hof folder> <engine files folder> <animation flag>": builds the .hof
//   from the engine's result tables, in the format of the library's HammerHOFWriter; it exits
//   with 1 when it cannot.
// The options before the jar's name (-D..., -jar, -X...) are the Java runtime's and are ignored.
using System;
using System.Globalization;
using System.IO;
using Syrofen.Calculations.Hammer.HOFWriter;
using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Support.User;

namespace Syrofen.Stubs.Java
{
	internal static class Javaw
	{
		/// <summary>The viewer's units, by the unit index of UnitDefinitions.txt.</summary>
		private static readonly string[] s_UnitSymbols = { "ft^3/s", "m^3/s", "ft", "m", "psi", "kPa", "ft^3", "m^3", "ft/s", "m/s", "s",
			"lb-ft^2", "kg-m^2", "rpm", "hp", "kW", "lb-ft", "N-m", "1/s" };

		private const int FLOW_LINE = 0, PRESSURE_LINE = 2, HEAD_LINE = 10;

		private static int Main(string[] args)
		{
			try
			{
				int jar = Array.FindIndex(args, arg => arg.EndsWith(".jar"));
				if (args[jar] == "HammerHOF.jar")
				{
					HammerEngineResultData data = new HammerEngineResultData(args[jar + 3], null);
					return new HammerHOFWriter(args[jar + 4] == "1").BuildHOFFile(Path.Combine(args[jar + 2], args[jar + 1]), data, new NullProgressIndicator()) ? 0 : 1;
				}
				return ShowResults(args[jar + 1], args[jar + 2]);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("javaw: " + e.Message);
				return 1;
			}
		}

		private static int ShowResults(string hofFilename, string title)
		{
			string folder = Path.GetDirectoryName(hofFilename);
			string[] units = File.ReadAllLines(Path.Combine(folder, "UnitDefinitions.txt"));
			string head = s_UnitSymbols[int.Parse(units[HEAD_LINE], CultureInfo.InvariantCulture)];
			string pressure = s_UnitSymbols[int.Parse(units[PRESSURE_LINE], CultureInfo.InvariantCulture)];
			string flow = s_UnitSymbols[int.Parse(units[FLOW_LINE], CultureInfo.InvariantCulture)];
			string[] lines = File.ReadAllLines(hofFilename);
			if (lines.Length == 0 || lines[0] != "HOF 1")
				throw new InvalidDataException(hofFilename + " is not a result viewer file");
			File.WriteAllText(Path.Combine(folder, "TransientViewerNotification.dat"), title);

			Console.WriteLine("Transient results: " + title);
			foreach (string line in lines)
			{
				string[] v = line.Split(' ');
				if (v[0] == "PIPE")
					Console.WriteLine("  Pipe {0}: head {1} to {2} {7}, pressure {3} to {4} {8}, flow {5} to {6} {9}", v[1], Round(v[3]), Round(v[2]), Round(v[5]), Round(v[4]), Round(v[7]), Round(v[6]), head, pressure, flow);
				else if (v[0] == "NODE")
					Console.WriteLine("  Node {0}: head {1} to {2} {5}, pressure {3} to {4} {6}", v[1], Round(v[3]), Round(v[2]), Round(v[5]), Round(v[4]), head, pressure);
			}
			return 0;
		}

		private static string Round(string value)
		{
			return double.Parse(value, CultureInfo.InvariantCulture).ToString("F2", CultureInfo.InvariantCulture);
		}
	}
}
