// Stand-in for the transient engine (hamm.exe). It takes no arguments and works in its working
// folder: it reads the engine input Forhyd.TMP and, instead of a full transient analysis, takes
// each pipe's surge as the Joukowsky head rise dH = a*V/g of stopping its initial flow, around the
// initial heads along the pipe (cut off at vapour pressure, where a vapour pocket opens, or air
// where the pipe ends at an air valve), with pressures from heads and elevations. It writes:
// - Forrp1.txt: the result tables that the library's HammerEngineResultData reads;
// - ForOut.tmp (log) and Forrpt.tmp (report), naming elements by quoted index tokens: '1n' node,
//   '2n' pipe, '3n' path (pump), 'p:n' pipe p at node n, '1nCV' the check valve of pipe n;
// - ForOutC.tmp, one message a line: W2258 for a pipe whose initial flow is zero, I4323 for
//   each pump, E0589 for a pipe whose length or wave speed is not positive;
// - Forerr0.tmp when the run succeeded, or Forerr1.tmp (and no results) when it failed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Syrofen.Stubs.Engine
{
	internal static class Hamm
	{
		private const int AIR_VALVE = 301, SAV_SRV = 303, DISCHARGE_TO_ATMOSPHERE = 305;
		private static readonly double[] s_PointFractions = { 0, 0.25, 0.5, 0.75, 1 };

		private static int Main()
		{
			EngineInputFile input = new EngineInputFile("Forhyd.TMP");
			bool si = input.Option("Units") == "SI";
			double g = si ? 9.80665 : 32.174;
			double gamma = (si ? 9.80665 : 0.4335) * input.Number("SpecificGravity");   // pressure of a unit of head
			double atmosphere = si ? 101.325 : 14.696;
			double diameterScale = si ? 0.001 : 1.0 / 12.0;
			double timeStep = input.Number("TimeStep"), duration = input.Number("Duration");
			double vapourHead = input.Number("VaporPressure") / gamma;

			Dictionary<int, double[]> nodes = input.Table("NODES").ToDictionary(row => (int)row[0]);
			List<double[]> pipes = input.Table("PIPES");
			List<string> messages = new List<string>();
			foreach (double[] pipe in pipes)
				if (!(pipe[3] > 0) || !(pipe[5] > 0))
					messages.Add(string.Format(CultureInfo.InvariantCulture, "E0589,'2{0}',LENGTH {1} WAVE SPEED {2}", pipe[0], pipe[3], pipe[5]));
			if (messages.Count > 0)
			{
				File.WriteAllLines("ForOutC.tmp", messages);
				File.WriteAllText("Forerr1.tmp", string.Empty);
				return 1;
			}

			StringBuilder results = new StringBuilder(), log = new StringBuilder(), report = new StringBuilder();
			results.AppendLine(Record("SYSTEM", timeStep, duration, input.Number("SpecificGravity"), input.Number("WaveSpeed"), input.Number("VaporPressure"),
				Math.Ceiling(duration / timeStep), nodes.Count, pipes.Count, input.Number("ReportPaths")));
			log.AppendLine(" Transient analysis").AppendLine(" Title: " + string.Join(" ", input.Sections["TITLE"]));
			log.AppendLine(string.Format(CultureInfo.InvariantCulture, " Time step {0} s, {1} time steps", timeStep, Math.Ceiling(duration / timeStep)));
			log.AppendLine(" Pipe           Reaches  Wave speed adjustment (%)");
			report.AppendLine(" Pipe end        Maximum head  Minimum head");

			// Per node: the heads, surges and air volumes at the pipe ends there.
			Dictionary<int, List<double[]>> nodeEnds = nodes.Keys.ToDictionary(node => node, node => new List<double[]>());
			foreach (double[] pipe in pipes)
			{
				int index = (int)pipe[0];
				int from = (int)pipe[1], to = (int)pipe[2];
				double length = pipe[3], waveSpeed = pipe[5], flow = pipe[6], startHead = pipe[7], stopHead = pipe[8];
				double area = Math.PI * Math.Pow(pipe[4] * diameterScale, 2) / 4;
				double velocity = flow / area, surge = waveSpeed * Math.Abs(velocity) / g;
				double reaches = Math.Max(1, Math.Round(length / (waveSpeed * timeStep)));
				double waveSpeedAdjustment = (length / (reaches * timeStep) - waveSpeed) / waveSpeed * 100;
				if (flow == 0)
					messages.Add("W2258,'2" + index + "',0");

				List<double[]> points = new List<double[]>();
				foreach (double fraction in s_PointFractions)
				{
					double head = startHead + (stopHead - startHead) * fraction;
					double elevation = nodes[from][2] + (nodes[to][2] - nodes[from][2]) * fraction;
					double minimumHead = Math.Max(head - surge, elevation + vapourHead);
					double deficit = elevation + vapourHead - (head - surge);
					double pocket = deficit > 0 ? area * g * deficit / waveSpeed * 2 * length / waveSpeed : 0;
					bool air = (fraction == 0 && nodes[from][1] == AIR_VALVE) || (fraction == 1 && nodes[to][1] == AIR_VALVE);
					points.Add(new[] { fraction * 100, head + surge, minimumHead, (head + surge - elevation) * gamma, (minimumHead - elevation) * gamma,
						pocket, pocket > 0 ? (air ? 2 : 1) : 0, pocket, pocket > 0 ? 1 : 0, head, elevation });
				}
				double[] start = points[0], stop = points[points.Count - 1];
				results.AppendLine(Record("PIPE", index, points.Max(p => p[1]), points.Min(p => p[2]), Math.Abs(flow), -Math.Abs(flow), points.Max(p => p[3]), points.Min(p => p[4]),
					Math.Abs(velocity), -Math.Abs(velocity), waveSpeedAdjustment, (reaches * waveSpeed * timeStep - length) / length * 100, Math.Abs(velocity),
					start[3], stop[3], start[4], stop[4], start[1], stop[1], start[2], stop[2],
					(start[1] - start[10]) / (startHead - start[10]), (stop[1] - stop[10]) / (stopHead - stop[10]), startHead, stopHead));
				foreach (double[] point in points)
					results.AppendLine(Record("POINT", index, point[0], point[1], point[2], point[3], point[4], point[5], point[6], point[7], point[8]));
				nodeEnds[from].Add(new[] { start[1], start[2], surge, start[5], startHead });
				nodeEnds[to].Add(new[] { stop[1], stop[2], surge, stop[5], stopHead });

				log.AppendLine(string.Format(CultureInfo.InvariantCulture, " {0,-14}{1,8}{2,12:F2}", "'2" + index + "'", reaches, waveSpeedAdjustment));
				if (pipe[9] != 0)
					log.AppendLine(string.Format(CultureInfo.InvariantCulture, " Check valve {0,-14} closes at time step {1}", "'1" + index + "CV'", 2 * reaches));
				report.AppendLine(string.Format(CultureInfo.InvariantCulture, " {0,-14}{1,14:F2}{2,14:F2}", "'" + index + ":" + from + "'", start[1], start[2]));
				report.AppendLine(string.Format(CultureInfo.InvariantCulture, " {0,-14}{1,14:F2}{2,14:F2}", "'" + index + ":" + to + "'", stop[1], stop[2]));
			}

			report.AppendLine(" Node            Maximum head  Minimum head");
			foreach (KeyValuePair<int, double[]> node in nodes)
			{
				List<double[]> ends = nodeEnds[node.Key];
				double elevation = node.Value[2], maximumHead = ends.Max(e => e[0]), minimumHead = ends.Min(e => e[1]);
				int valveType = node.Value[1] == AIR_VALVE || node.Value[1] == DISCHARGE_TO_ATMOSPHERE ? 1 : node.Value[1] == SAV_SRV ? 2 : 0;
				results.AppendLine(Record("NODE", node.Key, maximumHead, minimumHead, (maximumHead - elevation) * gamma, (minimumHead - elevation) * gamma,
					valveType, valveType == 0 ? 0 : ends.Sum(e => e[3])));
				report.AppendLine(string.Format(CultureInfo.InvariantCulture, " {0,-14}{1,14:F2}{2,14:F2}", "'1" + node.Key + "'", maximumHead, minimumHead));
			}

			report.AppendLine(" Pump            Maximum speed Minimum speed");
			foreach (double[] pump in input.Table("PUMPS"))
			{
				double surge = nodeEnds[(int)pump[1]].Max(e => e[2]);
				double minimumSpeed = pump[2] * Math.Sqrt(Math.Max(0, 1 - surge / pump[3]));
				results.AppendLine(Record("PUMP", pump[0], pump[2], minimumSpeed));
				report.AppendLine(string.Format(CultureInfo.InvariantCulture, " {0,-14}{1,14:F2}{2,14:F2}", "'3" + pump[0] + "'", pump[2], minimumSpeed));
				messages.Add("I4323,'3" + pump[0] + "'");
			}
			foreach (double[] turbine in input.Table("TURBINES"))
			{
				double surge = nodeEnds[(int)turbine[0]].Max(e => e[2]);
				results.AppendLine(Record("TURBINE", turbine[0], turbine[3], turbine[4], turbine[2] * Math.Sqrt(1 + surge / turbine[1]), turbine[2] * Math.Sqrt(Math.Max(0, 1 - surge / turbine[1]))));
			}
			foreach (double[] tank in input.Table("TANKS"))
			{
				// The gas follows p * V^n = constant between the initial head and the surge heads.
				List<double[]> ends = nodeEnds[(int)tank[0]];
				double head = ends.Average(e => e[4]), surge = ends.Max(e => e[2]), elevation = nodes[(int)tank[0]][2];
				double initialPressure = (head - elevation) * gamma + atmosphere;
				double maximumPressure = (head + surge - elevation) * gamma + atmosphere;
				double minimumPressure = Math.Max((head - surge - elevation) * gamma + atmosphere, atmosphere / 100);
				results.AppendLine(Record("TANK", tank[0], maximumPressure - atmosphere, minimumPressure - atmosphere,
					tank[1] * Math.Pow(initialPressure / minimumPressure, 1 / tank[2]), tank[1] * Math.Pow(initialPressure / maximumPressure, 1 / tank[2]), head + surge, head - surge));
			}

			File.WriteAllText("Forrp1.txt", results.ToString());
			File.WriteAllText("ForOut.tmp", log.ToString());
			File.WriteAllText("Forrpt.tmp", report.ToString());
			File.WriteAllLines("ForOutC.tmp", messages);
			File.WriteAllText("Forerr0.tmp", string.Empty);
			return 0;
		}

		private static string Record(string kind, params double[] values)
		{
			return kind + " " + string.Join(" ", values.Select(value => value.ToString("R", CultureInfo.InvariantCulture)));
		}
	}
}
