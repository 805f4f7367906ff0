// Stand-in for the engine's preprocessor (HammerPreprocessor.exe), which turns the INP file into
// the engine's input. Arguments: the INP file, the unit setting, the output folder, the output
// base name, then the ini folder and the time step flag. It checks the INP (the options, every
// table row, the nodes of every pipe) and writes <output folder>/<base name>.dat, the engine input
// without comments, and a listing (the INP's name with the extension .txt) of what it read; for an
// INP it cannot read it writes nothing and exits with 1.
using System;
using System.Collections.Generic;
using System.IO;

namespace Syrofen.Stubs.Engine
{
	internal static class Preprocessor
	{
		private static int Main(string[] args)
		{
			try
			{
				EngineInputFile input = new EngineInputFile(args[0]);
				if (input.Option("Units") != "US" && input.Option("Units") != "SI")
					throw new FormatException("Unknown units " + input.Option("Units"));
				foreach (string option in new[] { "TimeStep", "Duration", "WaveSpeed", "SpecificGravity", "VaporPressure", "ReportPaths" })
					input.Number(option);
				HashSet<double> nodes = new HashSet<double>();
				foreach (double[] node in input.Table("NODES"))
					nodes.Add(node[0]);
				foreach (double[] pipe in input.Table("PIPES"))
					if (!nodes.Contains(pipe[1]) || !nodes.Contains(pipe[2]))
						throw new FormatException("Pipe " + pipe[0] + " joins a node that is not in NODES");
				foreach (string table in new[] { "PUMPS", "TURBINES", "TANKS" })
					input.Table(table);

				using (StreamWriter writer = new StreamWriter(Path.Combine(args[2], args[3] + ".dat")))
				using (StreamWriter listing = new StreamWriter(Path.ChangeExtension(args[0], ".txt")))
				{
					foreach (KeyValuePair<string, List<string>> section in input.Sections)
					{
						writer.WriteLine("[" + section.Key + "]");
						foreach (string line in section.Value)
							writer.WriteLine(line);
						listing.WriteLine("{0}: {1} lines", section.Key, section.Value.Count);
					}
				}
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("HammerPreprocessor: " + e.Message);
				return 1;
			}
		}
	}
}
