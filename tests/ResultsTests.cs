/*
 * Builds a seven-pipe plant model in memory, runs the HAMMER engine on it and checks the results
 * served by the result data connection and the binary result file reader. Plant writes the model
 * with ModelFileWriter. RunPlant saves and imports it through ImportTests, runs it through
 * EngineTests and returns a fresh engine's result connection. Most expected values are worked by
 * hand from s_Surge, the head rise for the steady 5 ft^3/s flow. These checks hold only while
 * Plant's flows, diameters, heads and wave speeds stay as written.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Syrofen.Calculations.Hammer.Domain;
using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Support.Support;
using Xunit;

namespace Syrofen.Calculations.Hammer.Tests
{
	public class ResultsTests
	{
		/// <summary>
		/// A main from reservoir R-1 past an air valve AV-1, an orifice to atmosphere OR-1, a surge
		/// anticipator SV-1, a turbine T-1 (gate 100 % to 40 %), a gas vessel GV-1 and a pump PMP-1
		/// to reservoir R-2; 5 ft^3/s in 24 in pipes P-1 to P-7 at 3000 ft/s.
		/// </summary>
		public static ModelFileWriter Plant(float p1WaveSpeed = 3000f)
		{
			// The constructor writes the key and opens the document block, so every block begun
			// below is nested inside it.
			ModelFileWriter file = new ModelFileWriter();
			// Settings block: item 21 is the 3000 ft/s wave speed that
			// HmiScenarioResultRecord_WaveSpeed must report back. End closes the block before the
			// next one begins.
			file.Begin(1).Float(21, 3000f).Float(19, 1f).Int(20, 0).Int(18, 10).Float(27, -14f).End();
			// Table 2 runs from (0, 100) to (5, 40). T-1's operating rule ID is 2, which is why
			// the turbine's gate position is expected to fall from 1.0 to 0.4.
			file.Begin(4).Table(2, 0f, 100f, 5f, 40f).End();
			// Nodes block: eight nodes, the count the scenario record must report. Their
			// elevations feed the pressure checks; for example GV-1 sits at 20 ft under a 41 ft
			// initial head.
			file.Begin(2)
				.Node(5, 1, "R-1", 0, 0, 100f, p => p.Float(Keywords.WATER_LEVEL, 200f))
				.Node(76, 2, "AV-1", 1000, 0, 195f)
				.Node(6, 3, "OR-1", 2000, 0, 150f)
				.Node(28, 4, "SV-1", 3000, 0, 140f)
				.Node(27, 5, "T-1", 4000, 0, 20f, p => p.Float(Keywords.RATED_HEAD, 150f).Float(Keywords.TBN_ROTATIONAL_SPEED, 600f).Int(Keywords.OPERATING_RULE_ID, 2))
				.Node(23, 6, "GV-1", 4100, 0, 20f, p => p.Float(Keywords.AIR_INITIAL_VOLUME, 50f).Float(Keywords.GAS_LAW_EXPONENT, 1.2f))
				.Node(14, 7, "PMP-1", 4200, 0, 20f, p => p.Float(Keywords.NOMINAL_FLOW, 5f).Float(Keywords.NOMINAL_HEAD, 80f).String(Keywords.PMP_OUTPUT_PIPE_LABEL, "P-6"))
				.Node(5, 8, "R-2", 5000, 0, 90f, p => p.Float(Keywords.WATER_LEVEL, 100f))
				.End();
			// Pipes block: only P-1 takes p1WaveSpeed, so a slower run changes P-1 alone. Each
			// pipe's initial end heads are the bases the maximum-head checks add the surge to.
			return file.Begin(3)
				.Pipe(1, "P-1", "R-1", "AV-1", 1000f, 24f, p1WaveSpeed, 5f, 200f, 198f)
				.Pipe(2, "P-2", "AV-1", "OR-1", 1000f, 24f, 3000f, 5f, 198f, 196f)
				.Pipe(3, "P-3", "OR-1", "SV-1", 1000f, 24f, 3000f, 5f, 196f, 194f)
				.Pipe(4, "P-4", "SV-1", "T-1", 1000f, 24f, 3000f, 5f, 194f, 192f)
				.Pipe(5, "P-5", "T-1", "GV-1", 100f, 24f, 3000f, 5f, 42f, 41f)
				.Pipe(6, "P-6", "GV-1", "PMP-1", 100f, 24f, 3000f, 5f, 41f, 40f)
				.Pipe(7, "P-7", "PMP-1", "R-2", 800f, 24f, 3000f, 5f, 120f, 100f)
				.End();
		}

		/// <summary>
		/// A 24 in pipe has a 1 ft radius and π ft^2 area, so V = 5/π ≈ 1.59 ft/s and the rise is
		/// 3000 × 1.59 / 32.174 ≈ 148.4 ft.
		/// </summary>
		private static readonly double s_Surge = 3000 * (5 / Math.PI) / 32.174;   // a*V/g in the 24 in pipes

		private static HammerResultDataConnection RunPlant(out DomainDataSet dataSet, out string resultFilename, float p1WaveSpeed = 3000f)
		{
			ArrayList notifications;
			// The model goes to a file and back through the importer, so the run starts from what
			// the importer built; the import notifications are not checked.
			dataSet = ImportTests.Import(ImportTests.Save(Plant(p1WaveSpeed)), out notifications);
			HammerEngineWrapper wrapper;
			// The run's result file name comes back here; the tests that delete or copy result
			// files rely on it.
			resultFilename = EngineTests.RunWrapper(dataSet, out wrapper);
			// The connection comes from a new engine on the same data set and starts with the
			// scenario inactive.
			return (HammerResultDataConnection)EngineTests.NewEngine(dataSet).ResultDataConnection;
		}

		private static double Value(HammerResultDataConnection connection, string recordType, string field, DomainDataSet dataSet, string label)
		{
			// A null label stands for scenario-level records such as HmiScenarioResultRecord, read
			// under element ID 0.
			return (double)connection.ResultRecordDataBroker(recordType).GetValue(label == null ? 0 : ImportTests.ID(dataSet, label), dataSet.ScenarioManager.ActiveScenarioID, field, 0);
		}

		[Fact]
		public void EveryBrokerGivesTheResultsOfTheRun()
		{
			DomainDataSet dataSet;
			string resultFilename;
			HammerResultDataConnection connection = RunPlant(out dataSet, out resultFilename);
			int scenarioID = dataSet.ScenarioManager.ActiveScenarioID;
			// The brokers below are read only after the active scenario is opened.
			connection.Open(scenarioID);

			string[] pipeFields = { "MaximumHead", "MinimumHead", "MaximumFlow", "MinimumFlow", "MaximumPressure", "MinimumPressure", "MaximumVelocity", "MinimumVelocity",
				"WaveSpeedAdjustment", "WaveSpeedAdjustmentPercent", "LengthAdjustment", "LengthAdjustmentPercent", "TransientVelocity", "MaximumTransientVaporVolume",
				"MaxPresureAtStartNode", "MaxPresureAtStopNode", "MinPresureAtStartNode", "MinPresureAtStopNode", "MaxHeadAtStartNode", "MaxHeadAtStopNode",
				"MinHeadAtStartNode", "MinHeadAtStopNode", "UpsurgeRatioAtStartNode", "UpsurgeRatioAtStopNode", "InitialHeadAtStartNode", "InitialHeadAtStopNode" };
			// Every listed field must hold a number for P-2; NaN is what a broker gives once
			// results are gone, as the deactivation test shows.
			foreach (string field in pipeFields)
				Assert.False(double.IsNaN(Value(connection, "HammerPipeResults", "HammerPipeResults_" + field, dataSet, "P-2")), field);
			// P-1 starts at 200 ft, so its maximum head is 200 + 148.4 ≈ 348.4 ft; the next check
			// adds the same rise to the 198 ft at its stop node.
			Assert.Equal(200 + s_Surge, Value(connection, "HammerPipeResults", "HammerPipeResults_MaximumHead", dataSet, "P-1"), 6);
			Assert.Equal(198 + s_Surge, Value(connection, "HammerPipeResults", "HammerPipeResults_MaxHeadAtStopNode", dataSet, "P-1"), 6);
			Assert.Equal(0.0, Value(connection, "HammerPipeResults", "HammerPipeResults_LengthAdjustment", dataSet, "P-1"), 6);   // 1000 ft is 10 whole reaches
			// P-1 reports five points, from 0 to 100 along the pipe in steps of 25, and its
			// minimum pressure profile holds one value per point.
			Assert.Equal(new[] { 0.0, 25, 50, 75, 100 }, (double[])connection.ResultRecordDataBroker("HammerPipeResults").GetValue(ImportTests.ID(dataSet, "P-1"), scenarioID, "PointsFromPipeStart", 0));
			Assert.Equal(5, ((double[])connection.ResultRecordDataBroker("HammerPipeResults").GetValue(ImportTests.ID(dataSet, "P-1"), scenarioID, "MinPressureValues", 0)).Length);

			foreach (string field in new[] { "MaximumTransientHead", "MinimumTransientHead", "MaximumTransientPressure", "MinimumTransientPressure" })
				Assert.False(double.IsNaN(Value(connection, "HammerNodeResults", "HammerNodeResults_" + field, dataSet, "OR-1")), field);
			// OR-1 sits where P-2 ends at 196 ft, so it peaks near 196 + 148.4 ≈ 344.4 ft.
			Assert.Equal(196 + s_Surge, Value(connection, "HammerNodeResults", "HammerNodeResults_MaximumTransientHead", dataSet, "OR-1"), 6);
			// The pump's speed is read as a fraction of rated speed and starts the run at 1.0.
			Assert.Equal(1.0, Value(connection, "HammerPumpResults", "HammerPumpResults_MaximumTransientSpeed", dataSet, "PMP-1"));
			Assert.Equal(0.0, Value(connection, "HammerPumpResults", "HammerPumpResults_MinimumTransientSpeed", dataSet, "PMP-1"));   // the surge exceeds the pump's head
			// Gate positions are fractions, so table 2's 100 to 40 reads as 1.0 to 0.4.
			Assert.Equal(1.0, Value(connection, "HammerTurbineResults", "HammerTurbineResults_MaximumTransientGatePosition", dataSet, "T-1"), 6);
			Assert.Equal(0.4, Value(connection, "HammerTurbineResults", "HammerTurbineResults_MinimumTransientGatePosition", dataSet, "T-1"), 6);
			// Turbine speed scales with the square root of head over the 150 rated head: 600 × √(1
			// + 148.4/150) ≈ 846 up and 600 × √(1 − 148.4/150) ≈ 62 down.
			Assert.Equal(600 * Math.Sqrt(1 + s_Surge / 150), Value(connection, "HammerTurbineResults", "HammerTurbineResults_MaximumTransientSpeed", dataSet, "T-1"), 6);
			Assert.Equal(600 * Math.Sqrt(1 - s_Surge / 150), Value(connection, "HammerTurbineResults", "HammerTurbineResults_MinimumTransientSpeed", dataSet, "T-1"), 6);
			// gamma turns feet of water into psi and 14.696 psi is standard atmosphere, so the
			// pressures below are absolute.
			double head = 41, atmosphere = 14.696, gamma = 0.4335;
			// With GV-1 at 20 ft, the initial pressure is 21 × 0.4335 + 14.696 ≈ 23.8 psi and the
			// peak is (41 + 148.4 − 20) × 0.4335 + 14.696 ≈ 88.1 psi.
			double initialPressure = (head - 20) * gamma + atmosphere, maximumPressure = (head + s_Surge - 20) * gamma + atmosphere;
			// The broker reports gauge pressure, so the atmosphere is taken back off the peak.
			Assert.Equal(maximumPressure - atmosphere, Value(connection, "HammerHydroTankResults", "HammerHydroTankResults_MaximumTransientGasPressure", dataSet, "GV-1"), 6);
			// The gas keeps pV^1.2 constant, so its 50 ft^3 shrinks to 50 × (23.8/88.1)^(1/1.2) ≈
			// 16.8 ft^3.
			Assert.Equal(50 * Math.Pow(initialPressure / maximumPressure, 1 / 1.2), Value(connection, "HammerHydroTankResults", "HammerHydroTankResults_MinimumTransientGasVolume", dataSet, "GV-1"), 4);
			// The water level falls by the full rise: 41 − 148.4 ≈ −107.4 ft.
			Assert.Equal(head - s_Surge, Value(connection, "HammerHydroTankResults", "HammerHydroTankResults_MinimumTransientWaterLevel", dataSet, "GV-1"), 6);
			foreach (string field in new[] { "MaximumTransientGasPressure", "MinimumTransientGasPressure", "MaximumTransientGasVolume", "MaximumTransientWaterLevel" })
				Assert.False(double.IsNaN(Value(connection, "HammerHydroTankResults", "HammerHydroTankResults_" + field, dataSet, "GV-1")), field);

			Assert.Equal(3000.0, Value(connection, "HmiScenarioResultRecord", "HmiScenarioResultRecord_WaveSpeed", dataSet, null));
			// The time step is reach length over wave speed: 1000 ft in 10 reaches gives 100 ft,
			// and 100 / 3000 ≈ 0.0333 s.
			Assert.Equal(100 / 3000.0, Value(connection, "HmiScenarioResultRecord", "HmiScenarioResultRecord_TimeStep", dataSet, null), 9);
			// These counts match Plant's seven pipes and eight nodes and are compared as returned,
			// not through Value's cast to double.
			Assert.Equal(7, connection.ResultRecordDataBroker("HmiScenarioResultRecord").GetValue(0, scenarioID, "HmiScenarioResultRecord_NumberOfPipes", 0));
			Assert.Equal(8, connection.ResultRecordDataBroker("HmiScenarioResultRecord").GetValue(0, scenarioID, "HmiScenarioResultRecord_NumberOfNodes", 0));
		}

		[Fact]
		public void TheResultFileKeepsWhatTheEngineComputed()
		{
			DomainDataSet dataSet;
			string resultFilename;
			RunPlant(out dataSet, out resultFilename);
			// The .calc file that shares the result file's base name is the reference the binary
			// reader must agree with.
			HammerEngineResultData engineData = new HammerEngineResultData(Path.ChangeExtension(resultFilename, ".calc"), null);
			HammerBinaryResultFileReader reader = new HammerBinaryResultFileReader();

			Assert.True(reader.Open(resultFilename));

			// Every member of the enum is compared, so a new system item is checked without
			// changing the test.
			foreach (SystemDataSectionDoubleItem item in Enum.GetValues(typeof(SystemDataSectionDoubleItem)))
				Assert.Equal(engineData.GetSystemDoubleValue(item), reader.GetSystemDoubleValue(item));
			// The 7 and 8 are Plant's pipes and nodes; each remaining element type has one
			// element.
			Assert.Equal(new[] { 7, 8, 1, 1, 1 }, Enum.GetValues(typeof(ElementType)).Cast<ElementType>().Select(type => reader.GetElementIDs(type).Length));
			int[] pipeIDs = reader.GetElementIDs(ElementType.link);
			for (int i = 0; i < pipeIDs.Length; i++)
			{
				double start, stop, engineStart, engineStop;
				reader.GetPipeEndPointResultsForElementID(ResultType.UpsurgeRatio, pipeIDs[i], out start, out stop);
				// Engine data is addressed by 1-based position, while the reader takes the element
				// ID. The loop therefore expects the reader to list pipes in the engine's order.
				engineData.GetPipeEndPointResultsForElementID(ResultType.UpsurgeRatio, i + 1, out engineStart, out engineStop);
				Assert.Equal(new[] { engineStart, engineStop }, new[] { start, stop });
				Assert.Equal(engineData.GetPointResultForLinkID(ResultType.Point_HmAirPocketType, i + 1), reader.GetPointResultForLinkID(ResultType.Point_HmAirPocketType, pipeIDs[i]));
				Assert.Equal(engineData.GetResultForElementID(ResultType.MinimumPressure, ElementType.link, i + 1), reader.GetResultForElementID(ResultType.MinimumPressure, ElementType.link, pipeIDs[i]));
			}
			// An ID the file lacks gives index −1 and, on the next line, an empty point array, not
			// an exception.
			Assert.Equal(-1, reader.GetElementIndexForElementID(ElementType.link, -5));
			Assert.Empty(reader.GetPointResultForLinkID(ResultType.MaximumHead, -5));
			// A pipe ID asked for among pumps is not found, so the value is NaN.
			Assert.True(double.IsNaN(reader.GetResultForElementID(ResultType.MaximumHead, ElementType.Pump, pipeIDs[0])));
			// A model file is not a result file, so Open returns false.
			Assert.False(reader.Open(ImportTests.Save(Plant())));
		}

		[Fact]
		public void TheConnectionOpensClosesAndDeactivatesAScenariosResults()
		{
			DomainDataSet dataSet;
			string resultFilename;
			HammerResultDataConnection connection = RunPlant(out dataSet, out resultFilename);
			int scenarioID = dataSet.ScenarioManager.ActiveScenarioID;
			IResultRecordDataBroker pipes = connection.ResultRecordDataBroker("HammerPipeResults");

			// The results are there before the scenario is opened, but the scenario becomes active
			// only with Open.
			Assert.True(connection.HasResults(scenarioID));
			Assert.False(connection.IsActive(scenarioID));
			connection.Open(scenarioID);
			Assert.True(connection.IsActive(scenarioID));
			// A second Open of a scenario that is already active throws.
			Assert.Throws<ApplicationException>(() => connection.Open(scenarioID));
			// The run yields a single time step, at 0 s.
			Assert.Equal(new double[1], connection.TimeStepsInSeconds(scenarioID));
			// A record type the connection does not serve throws.
			Assert.Throws<ApplicationException>(() => connection.ResultRecordDataBroker("HammerValveResults"));

			connection.Deactivate(scenarioID);

			// Deactivate deletes the scenario's result file, so HasResults turns false.
			Assert.False(File.Exists(resultFilename));
			Assert.False(connection.HasResults(scenarioID));
			// A broker fetched before deactivation still answers, but with NaN.
			Assert.True(double.IsNaN((double)pipes.GetValue(ImportTests.ID(dataSet, "P-1"), scenarioID, "HammerPipeResults_MaximumHead", 0)));
			// Batched node reads come back empty rather than throwing.
			Assert.Empty(connection.ResultRecordDataBroker("HammerNodeResults").GetValuesForElementIDs(dataSet.DomainElementManager(55).ElementIDs(), scenarioID, "HammerNodeResults_MaximumTransientHead", 0));
		}

		/// <summary>A second scenario's results, here those of a run with a slower P-1, are not served from the first one's caches.</summary>
		[Fact]
		public void EachScenarioGetsItsOwnPipeResults()
		{
			DomainDataSet dataSet, slowerDataSet;
			string resultFilename, slowerResultFilename;
			HammerResultDataConnection connection = RunPlant(out dataSet, out resultFilename);
			RunPlant(out slowerDataSet, out slowerResultFilename, 1500f);
			int scenarioID = dataSet.ScenarioManager.ActiveScenarioID, otherScenarioID = scenarioID + 1, p1 = ImportTests.ID(dataSet, "P-1");
			// Copying the slower run's file to the name this connection gives the next scenario ID
			// provides a second scenario with results of its own.
			File.Copy(slowerResultFilename, connection.GetHammerResultFileName(otherScenarioID, HammerResultFileType.Hammer), true);
			// A separate connection that opens only the second scenario has nothing from the first
			// to reuse, so its values serve as the expectation.
			HammerResultDataConnection otherConnection = new HammerResultDataConnection(dataSet, null);
			connection.Open(scenarioID);
			connection.Open(otherScenarioID);
			otherConnection.Open(otherScenarioID);

			foreach (string field in new[] { "HammerPipeResults_MaxHeadAtStopNode", "MaxHeadValues" })
			{
				object expected = otherConnection.ResultRecordDataBroker("HammerPipeResults").GetValue(p1, otherScenarioID, field, 0);
				// Reading the first scenario beforehand fills whatever the connection keeps for
				// P-1, so the next read shows whether the second scenario is served from it.
				connection.ResultRecordDataBroker("HammerPipeResults").GetValue(p1, scenarioID, field, 0);
				Assert.Equal(expected, connection.ResultRecordDataBroker("HammerPipeResults").GetValue(p1, otherScenarioID, field, 0));
			}
		}

		[Fact]
		public void ResultFilesAreNamedAfterTheProjectFile()
		{
			// A new random temporary folder keeps these names apart from other runs.
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			DomainDataSet file = new DomainDataSet(Path.Combine(folder, "Plant.wtg"));
			DomainDataSet sqlServer = new DomainDataSet(Path.Combine(folder, "Plant.mdf"), ConnectionType.SqlServer);
			HammerResultDataConnection fileConnection = new HammerResultDataConnection(file, null);
			int scenarioID = file.ScenarioManager.ActiveScenarioID;

			// A file-based project keeps its extension in the result name, giving
			// Plant.wtg_1_<scenario ID>.hof.
			Assert.Equal(Path.Combine(folder, "Plant.wtg_1_" + scenarioID + ".hof"), fileConnection.GetHammerResultFileName(scenarioID, HammerResultFileType.JavaResults));
			// A SQL Server project drops the .mdf extension, giving Plant_1_<scenario ID>.hut.
			Assert.Equal(Path.Combine(folder, "Plant_1_" + scenarioID + ".hut"), new HammerResultDataConnection(sqlServer, null).GetHammerResultFileName(scenarioID, HammerResultFileType.WaterGemsResults));

			File.WriteAllText(fileConnection.GetHammerResultFileName(scenarioID, HammerResultFileType.Report), "report");
			File.WriteAllText(fileConnection.GetHammerResultFileName(scenarioID, HammerResultFileType.Hammer), "results");
			// Only the two files written above are listed: the Hammer results as .hmr and the
			// report as .rpt.
			Assert.Equal(new[] { "Plant.wtg_1_" + scenarioID + ".hmr", "Plant.wtg_1_" + scenarioID + ".rpt" },
				fileConnection.ResultPathAndFileNamesFor(Path.Combine(folder, "Plant.wtg")).Select(Path.GetFileName));
		}

		[Fact]
		public void PocketResultsHaveARowPerPipePointAndKeepAirApartFromVapour()
		{
			DomainDataSet dataSet;
			string resultFilename;
			HammerResultDataConnection connection = RunPlant(out dataSet, out resultFilename);
			int scenarioID = dataSet.ScenarioManager.ActiveScenarioID, p1 = ImportTests.ID(dataSet, "P-1");
			connection.Open(scenarioID);
			IResultRecordDataBroker pipes = connection.ResultRecordDataBroker("HammerPipeResults");

			// P-1 ends at the air valve AV-1: its last point has an air pocket, the others vapour.
			DataTableList pockets = (DataTableList)pipes.GetValue(p1, scenarioID, "AirAndVaporPocketValues", 0);
			// The table has one row per reported point of P-1, and its rows are numbered from 1.
			Assert.Equal(5, pockets.Count);
			// The pipe ID and point count sit on the first row only; later rows hold null.
			Assert.Equal(p1, pockets.Field("AirAndVaporPocketValues_PipeID").GetValue(1));
			Assert.Equal(5, pockets.Field("AirAndVaporPocketValues_PointCount").GetValue(1));
			Assert.Null(pockets.Field("AirAndVaporPocketValues_PipeID").GetValue(2));
			Assert.Equal(new object[] { TypeOfVolumeEnum.Vapor, TypeOfVolumeEnum.Vapor, TypeOfVolumeEnum.Vapor, TypeOfVolumeEnum.Vapor, TypeOfVolumeEnum.Air },
				Enumerable.Range(1, 5).Select(row => pockets.Field("TypeOfVolume").GetValue(row)));
			double[] vapour = (double[])pipes.GetValue(p1, scenarioID, "MaxVaporValues", 0);
			double[] air = (double[])pipes.GetValue(p1, scenarioID, "MaxAirVolumeValues", 0);
			// Each point holds one kind of volume, matching the pocket types above.
			Assert.Equal(new[] { true, true, true, true, false }, vapour.Select(volume => volume > 0));
			Assert.Equal(new[] { false, false, false, false, true }, air.Select(volume => volume > 0));

			HmIDCollection twoPipes = new HmIDCollection { p1, ImportTests.ID(dataSet, "P-2") };
			// The batched read returns a table keyed by scenario ID, with five rows for each of
			// the two pipes.
			Assert.Equal(10, ((DataTableList)pipes.GetValuesForElementIDs(twoPipes, scenarioID, "MaxHeadValues", 0)[scenarioID]).Count);
			// A single-pipe read in between must not disturb the batched read that follows.
			pipes.GetValue(p1, scenarioID, "MaxVaporValues", 0);
			// Row 5 of the batched table is P-1's last point, which is air[4] in the 0-based
			// array, where the air pocket sits.
			Assert.Equal(air[4], ((DataTableList)pipes.GetValuesForElementIDs(twoPipes, scenarioID, "MaxAirVolumeValues", 0)[scenarioID]).Field("MaxAirVolumeValues_MaxAirVolume").GetValue(5));

			// Air volume at a node with an air-type valve that is not an air valve, vapour volume at a vacuum-type one.
			IResultRecordDataBroker nodes = connection.ResultRecordDataBroker("HammerNodeResults");
			// Reads a node field by label and casts it to double.
			Func<string, string, double> node = (label, field) => (double)nodes.GetValue(ImportTests.ID(dataSet, label), scenarioID, "HammerNodeResults_" + field, 0);
			Assert.True(node("OR-1", "MaximumTransientAirVolume") > 0);
			Assert.True(double.IsNaN(node("OR-1", "MaximumTransientVaporVolume")));
			Assert.True(node("SV-1", "MaximumTransientVaporVolume") > 0);
			Assert.True(double.IsNaN(node("SV-1", "MaximumTransientAirVolume")));
			// P-1's last point carries air, yet the node AV-1 itself reports NaN.
			Assert.True(double.IsNaN(node("AV-1", "MaximumTransientAirVolume")));
		}
	}
}
