/*
 * Exercises the transient engine and its wrapper on models that ImportTests writes and imports,
 * from the Run and Validate calls that end in the licence refusal, through the timestep estimate,
 * to full wrapper runs. NewEngine and RunWrapper set both up with US customary presentation units.
 * RunWrapper runs the active scenario and returns the result file path; callers strip its
 * extension to reach the .rpt, .hut, .hof and .calc outputs beside it. SetOption changes the
 * active scenario's calculation options and has to come before the run that reads them. Two tests
 * call the wrapper's label substitution and message parsing directly, with fixed index-to-ID
 * tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Syrofen.Calculations.Hammer.Domain;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Calculations.Pressure.Domain;
using Syrofen.Calculations.Support;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects.Water;
using Syrofen.Framework.Manager;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Idaho.HAMMER.Integration.Support;
using Syrofen.LicensingFacade;
using Syrofen.Support.Support;
using Syrofen.Support.Units;
using Syrofen.Support.User;
using Xunit;

// Runs of the wrapper share the application folder (syrofen.ini), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Syrofen.Calculations.Hammer.Tests
{
	public class EngineTests
	{
		/// <summary>
		/// Gives the engine the unit reference and the licence object that these tests set on every
		/// engine before Run, Validate or RunTimestepCalculator.
		/// </summary>
		public static HammerNumericalEngine NewEngine(DomainDataSet dataSet)
		{
			HammerNumericalEngine engine = new HammerNumericalEngine(dataSet, "HammerNumericalEngine");
			engine.SetUnitReference(new NumericPresentationManager(UnitSystem.UsCustomary));
			engine.SetLicensingInfo(new License());
			return engine;
		}

		/// <summary>Runs the wrapper on the data set's active scenario, as the engine does behind its licence check.</summary>
		public static string RunWrapper(DomainDataSet dataSet, out HammerEngineWrapper wrapper, bool useJavaHOFCreator = false)
		{
			int scenarioID = dataSet.ScenarioManager.ActiveScenarioID;
			// The input gets the same active scenario that is passed to Run below, so the wrapper
			// and its input work on one scenario.
			GenericNumericalEngineInput input = new GenericNumericalEngineInput(dataSet);
			input.SetActiveScenario(scenarioID);
			wrapper = new HammerEngineWrapper(dataSet, string.Empty, new HammerUnitManager(new NumericPresentationManager(UnitSystem.UsCustomary)), useJavaHOFCreator, false);
			// The Hammer result file name is used only as a path; callers swap its extension to
			// find the run's other outputs.
			string hmr = new HammerResultDataConnection(dataSet, null).GetHammerResultFileName(scenarioID, HammerResultFileType.Hammer);
			// A run that returns false fails the test here, while one that throws
			// EngineFatalErrorException passes the exception to the caller, as the wave speed test
			// expects.
			Assert.True(wrapper.Run(input, hmr, scenarioID, new NullProgressIndicator(), new NullProgressIndicator()));
			return hmr;
		}

		/// <summary>
		/// Run and Validate take a collection of scenarios; this one holds only the active
		/// scenario, so just that scenario is calculated.
		/// </summary>
		private static ModelingElementCollection ActiveScenario(DomainDataSet dataSet)
		{
			ModelingElementCollection scenarios = new ModelingElementCollection();
			scenarios.Add(dataSet.ScenarioManager.Element(dataSet.ScenarioManager.ActiveScenarioID));
			return scenarios;
		}

		private static void SetOption(DomainDataSet dataSet, string engineName, string fieldName, object value)
		{
			// The value goes into the options record that the active scenario uses for engineName,
			// so later runs of that scenario read it.
			IScenario scenario = (IScenario)dataSet.ScenarioManager.Element(dataSet.ScenarioManager.ActiveScenarioID);
			((IEditField)dataSet.ScenarioManager.CalculationOptionsManager(engineName).CalculationOptionsField(fieldName)).SetValue(scenario.CalculationOptionsID(engineName), value);
		}

		[Fact]
		public void RunComputesInitialConditionsThenEndsInTheLicenceRefusal()
		{
			ArrayList notifications;
			DomainDataSet dataSet = ImportTests.Import(ImportTests.Save(SampleModel.PumpStation()), out notifications);
			// Initial conditions are not given and the run starts at 5000 s, so the engine takes
			// them from a pressure calculation, which the assertions below check.
			SetOption(dataSet, "HammerNumericalEngine", "HammerNumericalEngine_SpecifyInitialConditions", false);
			SetOption(dataSet, "HammerNumericalEngine", "HammerNumericalEngine_InitializeHammerRunAtTime", 5000.0);
			HammerNumericalEngine engine = NewEngine(dataSet);
			engine.ComputeInitialConditionsSetting = ComputeInitialConditionSetting.OnlyComputeIfRequired;
			List<string> events = new List<string>();
			engine.CalculationStarted += delegate { events.Add("started"); };
			engine.ScenarioCalculationStarted += delegate(object sender, ScenarioCalculationEventArgs e) { events.Add("scenario started " + e.ScenarioID); };
			engine.ScenarioCalculationFinished += delegate(object sender, ScenarioCalculationEventArgs e) { events.Add("scenario finished " + e.ScenarioID); };
			engine.CalculationFinished += delegate { events.Add("finished"); };
			int scenarioID = dataSet.ScenarioManager.ActiveScenarioID;

			// The initial conditions are worked out before the licence check ends the run with
			// EngineFatalErrorException.
			EngineFatalErrorException e = Assert.Throws<EngineFatalErrorException>(() => engine.Run(ActiveScenario(dataSet)));

			IUserNotification refusal = Assert.Single(e.UserNotifications);
			Assert.Equal(MessageKeys.HammerAndWgPermissionFailure.ToString(), refusal.MessageKey);
			// The refusal is tied to the scenario, not to an element.
			Assert.Equal(scenarioID, refusal.ElementId);
			// All four events fire in this order even though the run ends by throwing.
			Assert.Equal(new[] { "started", "scenario started " + scenarioID, "scenario finished " + scenarioID, "finished" }, events);
			EpaNetEngine pressureEngine = (EpaNetEngine)dataSet.NumericalEngine("EpaNetEngine");
			// The pressure engine last ran a snapshot of its time series, while its stored
			// calculation type stays extended period, so the run leaves the option as it was.
			Assert.Equal(EpaNetEngine_CalculationTypeEnum.STATIC_TIMESERIES_SNAPSHOT, pressureEngine.LastCalculationType);
			IScenario scenario = (IScenario)dataSet.ScenarioManager.Element(scenarioID);
			Assert.Equal(EpaNetEngine_CalculationTypeEnum.EXTENDED_PERIOD, dataSet.ScenarioManager.CalculationOptionsManager("EpaNetEngine")
				.CalculationOptionsField("CalculationType").GetValue(scenario.CalculationOptionsID("EpaNetEngine")));
			Assert.Equal(1, scenario.ActiveTimeStep);   // 3600 s is the pressure time step closest to 5000 s
			// After the run, the initial conditions no longer need computing for this scenario.
			Assert.False(engine.RequireComputationOfInitialCondition(scenario));
		}

		[Fact]
		public void ValidateEndsInTheLicenceRefusal()
		{
			ArrayList notifications;
			DomainDataSet dataSet = ImportTests.Import(ImportTests.Save(SampleModel.PumpStation()), out notifications);

			// Validate ends in the same refusal as Run, with exactly one notification.
			EngineFatalErrorException e = Assert.Throws<EngineFatalErrorException>(() => NewEngine(dataSet).Validate(ActiveScenario(dataSet)));
			Assert.Equal(MessageKeys.HammerAndWgPermissionFailure.ToString(), Assert.Single(e.UserNotifications).MessageKey);
		}

		[Fact]
		public void TimestepCalculatorEstimatesTheStepAndTheIncludedPipes()
		{
			ArrayList notifications;
			DomainDataSet dataSet = ImportTests.Import(ImportTests.Save(SampleModel.PumpStation()), out notifications);
			// A limit of 10 % is below the 25 % that P-5 and P-6 need, so both drop out of the
			// estimate.
			SetOption(dataSet, "HammerNumericalEngine", "HammerNumericalEngine_MaxAdjustment", 10.0);

			// 30 ft divided by 3000 ft/s gives the 0.01 s step.
			TimestepInfo info = NewEngine(dataSet).RunTimestepCalculator(dataSet.ScenarioManager.ActiveScenarioID, new NullProgressIndicator());

			// The shortest travel time is P-1's 30 ft at 3000 ft/s; P-5 and P-6 need 25 % wave speed adjustments.
			Assert.Equal(0.01, info.Timestep, 12);
			// Six pipes less the two excluded ones give 4.
			Assert.Equal(4, info.IncludedPipeCount);
		}

		[Fact]
		public void WrapperRunWritesLabelledReportsNotificationsAndResultFiles()
		{
			ArrayList notifications;
			DomainDataSet dataSet = ImportTests.Import(ImportTests.Save(SampleModel.PumpStation()), out notifications);
			HammerEngineWrapper wrapper;

			// Removes .hmr from the result file name, so each output is reached by appending its
			// own extension.
			string baseName = Path.ChangeExtension(RunWrapper(dataSet, out wrapper), null);

			string report = File.ReadAllText(baseName + ".rpt");
			// A pipe-at-node token comes out as the pipe label, a colon and the node label, and
			// none of the engine's quote marks remain.
			Assert.Contains(" P-2:PMP-1 ", report);
			Assert.Contains(" J-1 ", report);
			Assert.DoesNotContain("'", report);
			Assert.Contains(" P-4 ", File.ReadAllText(baseName + ".hut"));
			// The only notification is the information message for the pump, tied to PMP-1's ID;
			// any further message, such as a warning for a pipe with zero initial flow, would fail
			// the Single.
			IUserNotification pumpInfo = Assert.Single(wrapper.UserNotificationList.Cast<IUserNotification>());
			Assert.Equal(NotificationLevel.Info, pumpInfo.Level);
			Assert.Equal(ImportTests.ID(dataSet, "PMP-1"), pumpInfo.ElementId);
			Assert.True(File.Exists(baseName + ".hmr"));
			// The .hof has to begin with the HOF 1 header that the result viewer checks for.
			Assert.StartsWith("HOF 1", File.ReadAllText(baseName + ".hof"));
		}

		[Fact]
		public void WrapperRunFailsOnAPipeWithoutWaveSpeed()
		{
			ArrayList notifications;
			// Both wave speeds are set to zero, yet only one error comes back, and it names P-4.
			DomainDataSet dataSet = ImportTests.Import(ImportTests.Save(SampleModel.PumpStation(waveSpeed: 0f, p4WaveSpeed: 0f)), out notifications);
			HammerEngineWrapper wrapper;

			// The failed run throws from inside RunWrapper's Run call, before its assertion is
			// reached.
			EngineFatalErrorException e = Assert.Throws<EngineFatalErrorException>(() => RunWrapper(dataSet, out wrapper));

			IUserNotification error = Assert.Single(e.UserNotifications);
			Assert.Equal(NotificationLevel.Error, error.Level);
			// The error is tied to P-4's element ID rather than to the scenario.
			Assert.Equal(ImportTests.ID(dataSet, "P-4"), error.ElementId);
		}

		[Fact]
		public void IniSettingsChooseTheInpLayoutAndTheCleanup()
		{
			// The file sits beside the test assembly; the first pass runs without it, the second
			// with it.
			string ini = Path.Combine(AppContext.BaseDirectory, "syrofen.ini");
			foreach (bool withIni in new[] { false, true })
			{
				if (withIni)
					File.WriteAllText(ini, "[HAMMER]\nUseShortInpFormat=1\nDeleteNonImportantFiles=0\n");
				try
				{
					ArrayList notifications;
					DomainDataSet dataSet = ImportTests.Import(ImportTests.Save(SampleModel.PumpStation()), out notifications);
					HammerEngineWrapper wrapper;
					string baseName = Path.ChangeExtension(RunWrapper(dataSet, out wrapper), null);
					// The engine input lies in a folder named after the result file with .calc
					// appended.
					string inp = Path.Combine(baseName + ".calc", Path.GetFileName(baseName) + ".inp");

					// Without the ini, the .inp contains the ';Index From To' header line;
					// UseShortInpFormat=1 leaves it out.
					Assert.Equal(!withIni, File.ReadAllText(inp).Contains(";Index From To"));
					// The .txt beside the .inp is removed by default and kept only when
					// DeleteNonImportantFiles is 0.
					Assert.Equal(withIni, File.Exists(Path.ChangeExtension(inp, ".txt")));
				}
				finally
				{
					// File.Delete does not throw when the file is absent, so the pass without an
					// ini can delete as well, and a failing pass still removes the file before the
					// next test.
					File.Delete(ini);
				}
			}
		}

		[Fact]
		public void LabelSubstitutionReplacesIndexTokensAndKeepsColumns()
		{
			// Labels are keyed by element ID, while the engine's tokens carry indices that the
			// manager maps to IDs: node 1 is 11, pipe 2 is 22, path 1 is 31.
			HmIDToObjectHashtable labels = new HmIDToObjectHashtable { { 11, "J-1" }, { 12, "Node-12" }, { 21, "P-1" }, { 22, "Pipe-22" }, { 31, "PMP" } };
			HammerIndexToIDManager indices = new HammerIndexToIDManager(new[] { 11, 12 }, new[] { 21, 22 }, new[] { 31 });
			// Traced: '1:2' is pipe 1 (ID 21) at node 2 (ID 12); '11' is type 1, node 1; '12CV' is
			// the check valve of pipe 2; '22' is pipe 2; '31' is path 1.
			string[] lines =
			{
				" '1:2'            9.00",
				" '11'             1.00",
				" '12CV'           2.00",
				" '22'             3.00",
				" '31'             4.00",
				" '19'             5.00",
				" '4B'             6.00",
				" O'Brien pump     7.00"
			};
			// An index out of range ('19') or an unknown type ('4B') only loses its quotes, and a
			// lone apostrophe is left as it is; values keep their column, since the 6-character
			// token with 12 spaces and the 12-character label with 6 spaces both end at 18.
			string[] expected =
			{
				" P-1:Node-12      9.00",
				" J-1              1.00",
				" Pipe-22CV        2.00",
				" Pipe-22          3.00",
				" PMP              4.00",
				" 19               5.00",
				" 4B               6.00",
				" O'Brien pump     7.00"
			};
			// A null unit manager is passed because only the private substitution method is
			// called.
			HammerEngineWrapper wrapper = new HammerEngineWrapper(new DomainDataSet(), string.Empty, null, false, false);
			StringWriter output = new StringWriter();
			using (StreamReader reader = new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(string.Join("\n", lines)))))
			using (StreamWriter writer = new StreamWriter(new MemoryStream()))
			{
				// The method is looked up by its exact private name, so renaming it makes
				// GetMethod return null and the test fail.
				MethodInfo replace = typeof(HammerEngineWrapper).GetMethod("ReplaceIndiciesWithLabels", BindingFlags.NonPublic | BindingFlags.Instance);
				replace.Invoke(wrapper, new object[] { reader, writer, labels, indices });
				// The writer is flushed before the stream is rewound; otherwise buffered text
				// would be missing from the read.
				writer.Flush();
				writer.BaseStream.Position = 0;
				// Lines are split on the writer's own newline with empty entries dropped, so a
				// trailing newline adds no line.
				Assert.Equal(expected, new StreamReader(writer.BaseStream).ReadToEnd().Split(new[] { writer.NewLine }, StringSplitOptions.RemoveEmptyEntries));
			}
		}

		[Fact]
		public void EngineMessagesBecomeNotificationsOfElementsOrTheScenario()
		{
			DomainDataSet dataSet = new DomainDataSet();
			GenericNumericalEngineInput input = new GenericNumericalEngineInput(dataSet);
			input.SetActiveScenario(dataSet.ScenarioManager.ActiveScenarioID);
			string messages = Path.GetTempFileName();
			// Of these seven lines, the empty one and 'X12' give no notification, so five are
			// built.
			File.WriteAllLines(messages, new[] { "E0529,1:2,45", "W2258,'22',120", "I4323,'31'", "E0599", "W9999", "", "X12" });
			ArrayList notifications = new ArrayList();

			new HammerMessageBuilder(dataSet, new HammerIndexToIDManager(new[] { 11, 12 }, new[] { 21, 22 }, new[] { 31 }), UnitType.USCustomaryUnits)
				.BuildUserNotificationsFromEngineOutput(input, messages, notifications);

			StandardUserNotification[] built = notifications.Cast<StandardUserNotification>().ToArray();
			Assert.Equal(new[] { NotificationLevel.Error, NotificationLevel.Warning, NotificationLevel.Info, NotificationLevel.Error, NotificationLevel.Warning }, built.Select(n => n.Level));
			// A message that names an element goes to that element's ID, and unquoted '1:2' also
			// gives pipe 1 (21); a message that names none goes to the active scenario.
			Assert.Equal(new[] { 21, 22, 31, input.ActiveScenario, input.ActiveScenario }, built.Select(n => n.ElementId));
			// The key is 45000 plus the four digits, whatever the letter: E0529 gives 45529, W2258
			// gives 47258, W9999 gives 54999.
			Assert.Equal(new[] { "45529", "47258", "49323", "45599", "54999" }, built.Select(n => n.MessageKey));
			// The third field is the time step; a message without it gets -1.
			Assert.Equal(new[] { 45, 120, -1, -1, -1 }, built.Select(n => n.TimeStep));
		}
	}
}
