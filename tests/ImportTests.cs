/*
 * Builds model files with ModelFileWriter, saves each to a temporary file and imports it through
 * HammerImporter into a new DomainDataSet, then checks the elements, topology, options, curves and
 * notifications that the import leaves. Save, Import and ID are shared with the engine tests,
 * which start from the same imported models. Elements are found by label, and element managers by
 * the type numbers the assertions use. Files the importer cannot read have to throw with a message
 * and leave the data set out of bulk operation.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Syrofen.Calculations.Hammer.Domain.Import;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects.Water;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Support.Units;
using Xunit;

namespace Syrofen.Calculations.Hammer.Tests
{
	public class ImportTests
	{
		public static string Save(ModelFileWriter file)
		{
			// Writes the model to a new temporary file and returns the path that the writer's Save
			// gives back, ready for Import.
			return file.Save(Path.GetTempFileName());
		}

		public static DomainDataSet Import(string modelFile, out ArrayList notifications)
		{
			// Each import starts from an empty data set, so tests share no elements.
			DomainDataSet dataSet = new DomainDataSet();
			// Notifications come back through the out list, while a file that cannot be read
			// throws, as the rejection tests show.
			new HammerImporter().ImportHammerFile(modelFile, new HammerDomainBuilder(dataSet), out notifications);
			return dataSet;
		}

		/// <summary>The ID of the element with the given label.</summary>
		public static int ID(DomainDataSet dataSet, string label)
		{
			// Searches the labels of all elements; Single throws when the label is missing or
			// carried by more than one element, so labels in these models have to be unique.
			return (int)dataSet.FieldManager.ModelingElementField("Label", ModelingElementType.Invalid, 0).GetValues()
				.Cast<DictionaryEntry>().Single(entry => (string)entry.Value == label).Key;
		}

		private static string[] Labels(DomainDataSet dataSet, int elementType)
		{
			// Sorted, so the assertions do not depend on the order in which the elements were
			// created.
			return dataSet.DomainElementManager(elementType).ModelingElementField("Label").GetValues().Values.Cast<string>().OrderBy(label => label).ToArray();
		}

		[Fact]
		public void ImportFillsTheDataSetWithTheModel()
		{
			ArrayList notifications;
			DomainDataSet dataSet = Import(Save(SampleModel.PumpStation()), out notifications);

			Assert.Equal(new[] { "J-1", "J-2" }, Labels(dataSet, 55));
			Assert.Equal(new[] { "R-1", "R-2" }, Labels(dataSet, 56));
			Assert.Equal(new[] { "PMP-1" }, Labels(dataSet, 68));
			Assert.Equal(new[] { "ST-1" }, Labels(dataSet, 308));
			Assert.Equal(new[] { "V-1" }, Labels(dataSet, 310));
			Assert.Equal(new[] { "P-1", "P-2", "P-3", "P-4", "P-5", "P-6" }, Labels(dataSet, 69));

			IDomainElementManager pipes = dataSet.DomainElementManager(69);
			int p2 = ID(dataSet, "P-2");
			Assert.Equal(ID(dataSet, "PMP-1"), pipes.DomainElementField("HMITopologyStartNodeID", "HMIDataSetTopology").GetValue(p2));
			Assert.Equal(ID(dataSet, "J-1"), pipes.DomainElementField("HMITopologyStopNodeID", "HMIDataSetTopology").GetValue(p2));
			IUnitizedField diameter = (IUnitizedField)pipes.DomainElementField("Physical_PipeDiameter", "Physical");
			// With millimetres as the working unit, GetDoubleValue gives 457.2, which equals 18 ×
			// 25.4.
			diameter.WorkingUnitIndex = UnitConversionManager.UnitIndex.Millimeters;
			Assert.Equal(457.2, diameter.GetDoubleValue(p2), 6);
			Assert.Equal(1000.0, pipes.DomainElementField("Physical_UserDefinedLength", "Physical").GetValue(p2));

			// Discharges first, then heads, each in ascending order and rounded to 4 places by
			// PumpCurve.
			Assert.Equal(new[] { 0.0, 2.0, 2.8, 66.0, 120.0, 156.0 }, PumpCurve(dataSet, "PMP-1"));

			IScenario scenario = (IScenario)dataSet.ScenarioManager.Element(dataSet.ScenarioManager.ActiveScenarioID);
			int options = scenario.CalculationOptionsID("HammerNumericalEngine");
			// The model's wave speed arrives as the pressure wave speed option of the active
			// scenario.
			Assert.Equal(3500.0, dataSet.ScenarioManager.CalculationOptionsManager("HammerNumericalEngine").CalculationOptionsField("HammerNumericalEngine_PressureWaveSpeed").GetValue(options));
			// The sample model imports without any notification.
			Assert.Empty(notifications);
		}

		[Fact]
		public void PostProcessingLinksDirectedNodesProfilesAndReportPoints()
		{
			ArrayList notifications;
			DomainDataSet dataSet = Import(Save(SampleModel.PumpStation()), out notifications);

			// The pump's upstream pipe is P-1, so its downstream link is P-2.
			Assert.Equal(ID(dataSet, "P-2"), dataSet.DomainElementManager(68).DomainElementField("HMITopologyDownstreamLinkID", "HMIDataSetTopology").GetValue(ID(dataSet, "PMP-1")));

			// Single: the import creates exactly one profile.
			int profile = (int)dataSet.ProfileManager.ModelingElementField("Label").GetValues().Keys.Cast<int>().Single();
			IList path = (IList)((ISelectionSet)dataSet.ProfileManager.Element(profile)).SelectionSetField("SelectionSetElementIDs").GetValue(profile);
			// The profile path alternates node and link, from the pump down to J-2.
			Assert.Equal(new[] { "PMP-1", "P-2", "J-1", "P-3", "ST-1", "P-4", "J-2" }.Select(label => ID(dataSet, label)), path.Cast<int>());

			IScenario scenario = (IScenario)dataSet.ScenarioManager.Element(dataSet.ScenarioManager.ActiveScenarioID);
			int options = scenario.CalculationOptionsID("HammerNumericalEngine");
			ICalculationOptionsManager optionsManager = dataSet.ScenarioManager.CalculationOptionsManager("HammerNumericalEngine");
			CollectionList reportPoints = (CollectionList)optionsManager.CalculationOptionsField("ReportPointsCollection").GetValue(options);
			// Entry 1 of the report points pairs J-1 with pipe P-2.
			Assert.Equal(ID(dataSet, "J-1"), reportPoints.Field("ReportPointsCollection_ReportPointNodeID").GetValue(1));
			Assert.Equal(ID(dataSet, "P-2"), reportPoints.Field("ReportPointsCollection_ReportPointPipeID").GetValue(1));
			CollectionList reportTimes = (CollectionList)optionsManager.CalculationOptionsField("ReportTimesCollection").GetValue(options);
			// Report times are compared sorted, so their stored order does not matter.
			Assert.Equal(new[] { 5, 10 }, reportTimes.Field("ReportTimesCollection_ReportTimeStep").GetValues().Values.Cast<int>().OrderBy(x => x));
			// If the scenario has no int options ID for EpaNetEngine, the expression gives null
			// and the assertion fails.
			Assert.Equal(EpaNetEngine_FrictionMethodEnum.Hazen_Williams, scenario.CalculationOptionsID("EpaNetEngine") is int epaNetOptions
				? dataSet.ScenarioManager.CalculationOptionsManager("EpaNetEngine").CalculationOptionsField("FrictionMethod").GetValue(epaNetOptions) : null);
		}

		/// <summary>Two pumps on one relative curve table each get the table scaled by their own nominal flow and head.</summary>
		[Fact]
		public void PumpsSharingACurveTableEachGetTheirOwnCurve()
		{
			ModelFileWriter file = new ModelFileWriter();
			file.Begin(1).Float(21, 3500f).End();
			// Table 1 holds the pairs (0, 1.3), (1, 1) and (1.4, 0.55); both pumps point at it
			// through PUMP_CURVE_ID.
			file.Begin(4).Table(1, 0f, 1.3f, 1f, 1f, 1.4f, 0.55f).End();
			file.Begin(2)
				.Node(SampleModel.PUMP_WITH_CURVE, 1, "PMP-A", 0, 0, 10f, p => p.Float(Keywords.NOMINAL_FLOW, 2f).Float(Keywords.NOMINAL_HEAD, 100f).Int(Keywords.PUMP_CURVE_ID, 1))
				.Node(SampleModel.PUMP_WITH_CURVE, 2, "PMP-B", 10, 0, 10f, p => p.Float(Keywords.NOMINAL_FLOW, 3f).Float(Keywords.NOMINAL_HEAD, 150f).Int(Keywords.PUMP_CURVE_ID, 1))
				.End();
			ArrayList notifications;
			DomainDataSet dataSet = Import(Save(file), out notifications);

			// PMP-A scales flows by 2 and heads by 100, giving flows 0, 2 and 2.8 and heads 130,
			// 100 and 55, listed in ascending order.
			Assert.Equal(new[] { 0.0, 2.0, 2.8, 55.0, 100.0, 130.0 }, PumpCurve(dataSet, "PMP-A"));
			// PMP-B uses 3 and 150, giving flows 0, 3 and 4.2 and heads 195, 150 and 82.5, so the
			// first pump's scaling does not change the shared table.
			Assert.Equal(new[] { 0.0, 3.0, 4.2, 82.5, 150.0, 195.0 }, PumpCurve(dataSet, "PMP-B"));
		}

		/// <summary>A variable-area surge tank holds its areas times the heights between them: 10 to 30 ft^2 over 10 ft, then 30 ft^2 over 10 ft.</summary>
		[Fact]
		public void AVariableAreaSurgeTankHoldsItsAreasTimesTheirHeights()
		{
			ModelFileWriter file = new ModelFileWriter();
			file.Begin(1).Float(21, 3500f).End();
			// Pairs of elevation and area: 10 ft^2 at 100, then 30 ft^2 at 110 and at 120.
			file.Begin(4).Table(1, 100f, 10f, 110f, 30f, 120f, 30f).End();
			file.Begin(2).Node(22, 1, "ST-1", 0, 0, 100f, p => p.Int(80, 1)).End();
			ArrayList notifications;
			DomainDataSet dataSet = Import(Save(file), out notifications);

			IDomainElementManager tanks = dataSet.DomainElementManager(308);
			int tank = ID(dataSet, "ST-1");
			// (10 + 30) / 2 × 10 = 200, plus 30 × 10 = 300, gives 500.
			Assert.Equal(500.0, (double)tanks.DomainElementField("VariableAreaTankSectionType_TotalActiveVolume", "Physical").GetValue(tank), 6);
			CollectionList curve = (CollectionList)tanks.DomainElementField("DepthRatioVolumeRatioCurve", "Physical").GetValue(tank);
			// Volume ratios at the three elevations: 0, 200 / 500 = 0.4, and 500 / 500 = 1.
			Assert.Equal(new[] { 0.0, 0.4, 1.0 }, curve.Field("DepthRatioVolumeRatioCurve_VolumeRatio").GetValues().Values.Cast<double>().OrderBy(x => x));
		}

		/// <summary>The pump's curve: its discharges, then its heads, each in ascending order.</summary>
		private static double[] PumpCurve(DomainDataSet dataSet, string pump)
		{
			// The curve is held by the pump definition, a support element, not by the pump itself.
			int pumpDefinition = (int)dataSet.DomainElementManager(68).DomainElementField("Physical_PumpDefinitionID", "Physical").GetValue(ID(dataSet, pump));
			CollectionList curve = (CollectionList)dataSet.SupportElementManager(51).SupportElementField("PumpCurve").GetValue(pumpDefinition);
			// Rounding to 4 places lets scaled values such as 1.4 × 2 compare exactly with
			// literals like 2.8.
			return new[] { "PumpCurve_Discharge", "PumpCurve_Head" }.SelectMany(field => curve.Field(field).GetValues().Values.Cast<double>().OrderBy(x => x))
				.Select(x => Math.Round(x, 4)).ToArray();
		}

		/// <summary>Every node type lands in the domain element type its builder method makes.</summary>
		[Theory]
		[InlineData(1, 55)]
		[InlineData(2, 55)]
		[InlineData(3, 55)]
		[InlineData(4, 321)]
		[InlineData(5, 56)]
		[InlineData(6, 305)]
		[InlineData(7, 55)]
		[InlineData(8, 307)]
		[InlineData(9, 55)]
		[InlineData(10, 68)]
		[InlineData(11, 309)]
		[InlineData(12, 309)]
		[InlineData(13, 305)]
		[InlineData(14, 68)]
		[InlineData(15, 305)]
		[InlineData(16, 61)]
		[InlineData(17, 310)]
		[InlineData(19, 68)]
		[InlineData(20, 308)]
		[InlineData(21, 308)]
		[InlineData(22, 308)]
		[InlineData(23, 302)]
		[InlineData(24, 306)]
		[InlineData(25, 68)]
		[InlineData(26, 68)]
		[InlineData(27, 300)]
		[InlineData(28, 303)]
		[InlineData(29, 303)]
		[InlineData(30, 55)]
		[InlineData(65, 55)]
		[InlineData(72, 301)]
		[InlineData(76, 301)]
		[InlineData(79, 55)]
		public void EveryNodeTypeIsBuiltAsItsDomainElement(int nodeType, int domainElementType)
		{
			ModelFileWriter file = new ModelFileWriter();
			file.Begin(1).Float(21, 3500f).End();
			// A single node of the given type, alone in the model.
			file.Begin(2).Node(nodeType, 1, "N-1", 0, 0, 10f).End();
			ArrayList notifications;
			DomainDataSet dataSet = Import(Save(file), out notifications);

			// Exactly one element of the expected domain type is built.
			Assert.Equal(1, dataSet.DomainElementManager(domainElementType).Count);
			// Types 7, 30 and 22 each give exactly one notification; any other type gives a count
			// other than one.
			Assert.Equal(nodeType == 7 || nodeType == 30 || nodeType == 22, notifications.Count == 1);
		}

		/// <summary>An SI model's specific speeds are kept as the US speeds of the same four-quadrant curves.</summary>
		[Theory]
		[InlineData(1, 4850, 60)]
		[InlineData(0, 94, 267)]
		public void SpecificSpeedsOfAnSIModelBecomeUSSpeeds(int unitSystem, int pumpSpeed, int turbineSpeed)
		{
			ModelFileWriter file = new ModelFileWriter();
			file.Begin(1).End();
			// Block 6 carries the unit system: with 1 the speeds below are converted, with 0 they
			// are kept as written.
			file.Begin(6).Int(2, unitSystem).End();
			file.Begin(2).Node(25, 1, "PMP-1", 0, 0, 10f, p => p.Int(Keywords.PSTD_SEPCIFIC_SPEED, 94))
				.Node(27, 2, "T-1", 10, 0, 10f, p => p.Int(Keywords.TBN_SPECIFIC_SPEED, 267)).End();
			ArrayList notifications;
			DomainDataSet dataSet = Import(Save(file), out notifications);

			int pumpDefinition = (int)dataSet.DomainElementManager(68).DomainElementField("Physical_PumpDefinitionID", "Physical").GetValue(ID(dataSet, "PMP-1"));
			// Value 1 turns the pump's 94 into 4850 and the turbine's 267 into 60; value 0 keeps
			// 94 and 267.
			Assert.Equal(pumpSpeed, dataSet.SupportElementManager(51).SupportElementField("IdahoPumpDefinition_SpecificSpeed").GetValue(pumpDefinition));
			Assert.Equal(turbineSpeed, dataSet.DomainElementManager(300).DomainElementField("Hammer_SpecificSpeed", "Hammer").GetValue(ID(dataSet, "T-1")));
		}

		[Fact]
		public void APumpShutAfterADelayMaySpinInReverseWhenItsFileAllowsIt()
		{
			ModelFileWriter file = new ModelFileWriter();
			file.Begin(1).End();
			// Setting the reverse keyword to REVERSE_TURBINE_ALLOW has to set the reverse spin
			// flag of the pump's definition.
			file.Begin(2).Node(25, 1, "PMP-1", 0, 0, 10f, p => p.Int(Keywords.PSTD_REVERSE_ALLOW, Keywords.REVERSE_TURBINE_ALLOW)).End();
			ArrayList notifications;
			DomainDataSet dataSet = Import(Save(file), out notifications);

			int pumpDefinition = (int)dataSet.DomainElementManager(68).DomainElementField("Physical_PumpDefinitionID", "Physical").GetValue(ID(dataSet, "PMP-1"));
			Assert.Equal(true, dataSet.SupportElementManager(51).SupportElementField("IdahoPumpDefinition_ReverseSpinAllowed").GetValue(pumpDefinition));
		}

		[Fact]
		public void ReadUnitSystemGivesTheFilesUnitSystem()
		{
			// Only the unit system is read; the value 1 in the sample model comes back as
			// UnitSystem.Si.
			Assert.Equal(UnitSystem.Si, new HammerImporter().ReadUnitSystem(Save(SampleModel.PumpStation(unitSystem: 1))));
		}

		[Theory]
		[InlineData(0xDEADBEEF, 1, 1, "hdi.InvalidFileKey")]
		[InlineData(0xCAFEBABE, 2, 1, "hdi.InvalidFileType")]
		[InlineData(0xCAFEBABE, 1, 99, "hdi.UnknownNodeType(99)")]
		public void ImportRejectsAFileItCannotRead(uint key, byte documentCode, int nodeType, string message)
		{
			// The writer puts the given key and document code into the file; the third row's key
			// and code pass, so only node type 99 fails.
			ModelFileWriter file = new ModelFileWriter(key, documentCode);
			file.Begin(2).Node(nodeType, 1, "N-1", 0, 0, 10f).End();
			DomainDataSet dataSet = new DomainDataSet();
			ArrayList notifications;

			// The exception's message is the message key, with the node type in parentheses for an
			// unknown type.
			ApplicationException e = Assert.Throws<ApplicationException>(() => new HammerImporter().ImportHammerFile(Save(file), new HammerDomainBuilder(dataSet), out notifications));
			Assert.Equal(message, e.Message);
			// A failed import leaves no bulk operation open on the data set.
			Assert.False(dataSet.IsInBulkOperation);
		}

		[Fact]
		public void AMissingFileIsReported()
		{
			// A new GUID as the name gives a path that does not exist.
			string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".hmf");
			ArrayList notifications;

			// The message wraps the missing path in FileNotFound(...).
			Assert.Equal("FileNotFound(" + missing + ")", Assert.Throws<FileNotFoundException>(() => new HammerImporter().ImportHammerFile(missing, new HammerDomainBuilder(new DomainDataSet()), out notifications)).Message);
			// ReadUnitSystem throws the same exception type for a missing file.
			Assert.Throws<FileNotFoundException>(() => new HammerImporter().ReadUnitSystem(missing));
		}
	}
}
