/*
 * Tests that run a sample pump station model through import and the engine, then open a viewer
 * process on the resulting .hof file. They check the viewer's notification and unit files, its
 * exit code, and that two builders produce the same .hof file. A final test checks the unit
 * indices chosen for US and SI unit systems.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Syrofen.Calculations.Hammer.Domain;
using Syrofen.Calculations.Hammer.HOFWriter;
using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Domain;
using Syrofen.Framework.Manager;
using Syrofen.Support.Units;
using Syrofen.Support.User;
using Xunit;

namespace Syrofen.Calculations.Hammer.Tests
{
	public class ViewerTests
	{
		private static readonly NumericPresentationManager s_UsUnits = new NumericPresentationManager(UnitSystem.UsCustomary);

		/// <summary>
		/// Saves the sample model and imports it again, runs the engine on it, and returns the
		/// engine's output path with its extension changed to .hof.
		/// </summary>
		private static string RunSample(bool useJavaHOFCreator)
		{
			ArrayList notifications;
			DomainDataSet dataSet = ImportTests.Import(ImportTests.Save(SampleModel.PumpStation()), out notifications);
			HammerEngineWrapper wrapper;
			return Path.ChangeExtension(EngineTests.RunWrapper(dataSet, out wrapper, useJavaHOFCreator), ".hof");
		}

		[Fact]
		public void TheViewerOpensOnTheResultsOfARun()
		{
			string hof = RunSample(false);
			string notification = Path.Combine(Path.GetDirectoryName(hof), "TransientViewerNotification.dat");
			// Writes stale text first, so the check below proves that opening the viewer replaced
			// it with the title.
			File.WriteAllText(notification, "an earlier viewer");

			Process viewer = HammerEngineWrapper.OpenJavaViewer(hof, "Pump station", s_UsUnits);

			Assert.Equal("Pump station", File.ReadAllText(notification));
			viewer.WaitForExit();
			Assert.Equal(0, viewer.ExitCode);
			// Matches the US row in UnitIndicesFollowTheUsersUnitSystem, so the viewer gets one
			// index per unit category.
			Assert.Equal(new[] { "0", "2", "4", "6", "8", "4", "10", "11", "13", "0", "2", "14", "16", "18" }, File.ReadAllLines(Path.Combine(Path.GetDirectoryName(hof), "UnitDefinitions.txt")));
		}

		[Fact]
		public void TheViewerNeedsAResultViewerFile()
		{
			DomainDataSet dataSet = new DomainDataSet();
			HammerResultDataConnection connection = new HammerResultDataConnection(dataSet, null);

			// The empty data set has no result file, so the connection throws, while the static
			// call returns null for the same path.
			Assert.Throws<FileNotFoundException>(() => connection.OpenJavaViewer(dataSet.ScenarioManager.ActiveScenarioID, "Pump station", s_UsUnits));
			Assert.Null(HammerEngineWrapper.OpenJavaViewer(connection.GetHammerResultFileName(dataSet.ScenarioManager.ActiveScenarioID, HammerResultFileType.JavaResults), "Pump station", s_UsUnits));
		}

		[Fact]
		public void TheJavaBuilderWritesTheViewerFileFromTheEngineFiles()
		{
			string hof = RunSample(true);
			string expected = Path.GetTempFileName();
			// Rebuilds the file from the engine's .calc output into a temp file, so the text
			// comparison checks both builders agree.
			new HammerHOFWriter(true).BuildHOFFile(expected, new HammerEngineResultData(Path.ChangeExtension(hof, ".calc"), null), new NullProgressIndicator());

			Assert.Equal(File.ReadAllText(expected), File.ReadAllText(hof));
			Process viewer = HammerEngineWrapper.OpenJavaViewer(hof, "Pump station", s_UsUnits);
			viewer.WaitForExit();
			Assert.Equal(0, viewer.ExitCode);
		}

		[Fact]
		public void UnitIndicesFollowTheUsersUnitSystem()
		{
			HammerUnitManager us = new HammerUnitManager(s_UsUnits);
			HammerUnitManager si = new HammerUnitManager(new NumericPresentationManager(UnitSystem.Si));

			// Gives one index per HammerUnitCategory value in enum order; US and SI differ except
			// at categories yielding 10, 13 and 18.
			Assert.Equal(new[] { 0, 2, 4, 6, 8, 4, 10, 11, 13, 0, 2, 14, 16, 18 }, Enum.GetValues(typeof(HammerUnitCategory)).Cast<HammerUnitCategory>().Select(us.GetCurrentHammerUnitIndex));
			Assert.Equal(new[] { 1, 3, 5, 7, 9, 5, 10, 12, 13, 1, 3, 15, 17, 18 }, Enum.GetValues(typeof(HammerUnitCategory)).Cast<HammerUnitCategory>().Select(si.GetCurrentHammerUnitIndex));
		}
	}
}
