/*
 * Reads the model's unit system before importing, because that unit system later feeds the
 * NumericPresentationManager shared by the engine and the result viewer. The import fills one
 * DomainDataSet through a HammerDomainBuilder, and that data set is then used by the element
 * listing, the engine and the result printing. Calls run in a fixed order: units are set on the
 * engine before the time step estimate, the license before Run, and Open on the result connection
 * before any result is read. Exit code 2 means bad arguments, 1 any exception, and 0 success.
 */
using System;
using System.Collections;
using System.IO;
using Syrofen.Calculations.Hammer.Domain;
using Syrofen.Calculations.Hammer.Domain.Import;
using Syrofen.Calculations.Support;
using Syrofen.Domain;
using Syrofen.Framework.Manager;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.LicensingFacade;
using Syrofen.Support.Support;
using Syrofen.Support.Units;
using Syrofen.Support.User;

namespace Syrofen.Calculations.Hammer.Example
{
	/// <summary>
	/// Does the host application's part: makes a domain data set, imports the model file named on
	/// the command line into it and shows what the import made, then has the transient engine
	/// estimate the time step and run the scenario, and shows what came back: the notifications,
	/// and the results, in the result viewer too, when there are any.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Parallel to s_ElementTypeNames: both hold 19 entries, and the name at index i labels the
		/// element type ID at index i, so 69 is pipe and 55 is junction.
		/// </summary>
		private static readonly int[] s_ElementTypeIDs = { 55, 56, 60, 61, 64, 65, 68, 69, 300, 301, 302, 303, 305, 306, 307, 308, 309, 310, 321 };
		private static readonly string[] s_ElementTypeNames = { "junction", "reservoir", "FCV", "TCV", "PRV", "PSV", "pump", "pipe", "turbine", "air valve",
			"gas vessel", "SAV/SRV", "discharge to atmosphere", "rupture disk", "orifice", "surge tank", "check valve", "valve", "periodic head/flow" };

		public static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: Example <model file>");
				return 2;
			}

			try
			{
				string modelFile = args[0];
				HammerImporter importer = new HammerImporter();
				UnitSystem unitSystem = importer.ReadUnitSystem(modelFile);
				Console.WriteLine("Model: {0} ({1} units)", Path.GetFileName(modelFile), unitSystem);

				DomainDataSet dataSet = new DomainDataSet();
				ArrayList notifications;
				importer.ImportHammerFile(modelFile, new HammerDomainBuilder(dataSet), new NullProgressIndicator(), out notifications);

				// Types with no elements are left out; each line pads the name to 24 characters,
				// right-aligns the count in 3 and lists the labels sorted.
				for (int i = 0; i < s_ElementTypeIDs.Length; i++)
				{
					IDomainElementManager manager = dataSet.DomainElementManager(s_ElementTypeIDs[i]);
					if (manager.Count > 0)
						Console.WriteLine("  {0,-24} {1,3}: {2}", s_ElementTypeNames[i], manager.Count, string.Join(", ", Labels(manager)));
				}
				Console.WriteLine("Import notifications: {0}", notifications.Count);
				foreach (IUserNotification notification in notifications)
					Console.WriteLine("  {0}", notification);

				int scenarioID = dataSet.ScenarioManager.ActiveScenarioID;
				HammerNumericalEngine engine = new HammerNumericalEngine(dataSet, "HammerNumericalEngine");
				NumericPresentationManager units = new NumericPresentationManager(unitSystem);
				engine.SetUnitReference(units);
				TimestepInfo timestep = engine.RunTimestepCalculator(scenarioID, new NullProgressIndicator());
				// The pipe count is all elements of type 69, so the line compares the pipes the
				// estimator kept against every pipe in the model.
				Console.WriteLine("Estimated time step: {0} s, with {1} of {2} pipes included", timestep.Timestep, timestep.IncludedPipeCount, dataSet.DomainElementManager(69).Count);

				engine.SetLicensingInfo(new License());
				ModelingElementCollection scenarios = new ModelingElementCollection();
				scenarios.Add(dataSet.ScenarioManager.Element(scenarioID));
				IUserNotification[] runNotifications = new IUserNotification[0];
				// Fatal errors and warnings both arrive as exceptions that carry notifications;
				// either way the program goes on, and whether results exist decides the rest.
				try
				{
					engine.Run(scenarios);
				}
				catch (EngineFatalErrorException e)
				{
					runNotifications = e.UserNotifications;
				}
				catch (EngineWarningsException e)
				{
					runNotifications = e.UserNotifications;
				}
				Console.WriteLine("Transient run notifications: {0}", runNotifications.Length);
				foreach (IUserNotification notification in runNotifications)
					Console.WriteLine("  {0}", notification);

				HammerResultDataConnection results = (HammerResultDataConnection)engine.ResultDataConnection;
				if (!results.HasResults(scenarioID))
				{
					Console.WriteLine("The scenario has no transient results.");
					return 0;
				}
				// Open must come before ShowResults reads through the broker; pipes report their
				// maximum and minimum head, junctions their maximum and minimum transient head.
				results.Open(scenarioID);
				ShowResults(dataSet, results, scenarioID, 69, "HammerPipeResults", "HammerPipeResults_MaximumHead", "HammerPipeResults_MinimumHead");
				ShowResults(dataSet, results, scenarioID, 55, "HammerNodeResults", "HammerNodeResults_MaximumTransientHead", "HammerNodeResults_MinimumTransientHead");
				// Blocks until the viewer exits, so the process returns 0 only after the viewer
				// closes.
				results.OpenJavaViewer(scenarioID, Path.GetFileNameWithoutExtension(modelFile), units).WaitForExit();
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("error: {0}", e.Message);
				return 1;
			}
		}

		/// <summary>
		/// Walks the Label field of every element of the given type, whose keys are element IDs;
		/// each ID with the scenario picks the maximum and minimum from the named record type,
		/// printed with two decimals in 10-character columns.
		/// </summary>
		private static void ShowResults(DomainDataSet dataSet, HammerResultDataConnection results, int scenarioID, int elementTypeID, string recordTypeName, string maximumField, string minimumField)
		{
			IResultRecordDataBroker broker = results.ResultRecordDataBroker(recordTypeName);
			IField labels = dataSet.DomainElementManager(elementTypeID).ModelingElementField("Label");
			foreach (DictionaryEntry element in labels.GetValues())
				Console.WriteLine("  {0,-8} maximum head {1,10:F2}  minimum head {2,10:F2}", element.Value,
					broker.GetValue((int)element.Key, scenarioID, maximumField, 0), broker.GetValue((int)element.Key, scenarioID, minimumField, 0));
		}

		private static string[] Labels(IDomainElementManager manager)
		{
			// Sorting uses the default comparer and the typed ToArray needs strings, so every
			// label must be a string.
			ArrayList labels = new ArrayList(manager.ModelingElementField("Label").GetValues().Values);
			labels.Sort();
			return (string[])labels.ToArray(typeof(string));
		}
	}
}
