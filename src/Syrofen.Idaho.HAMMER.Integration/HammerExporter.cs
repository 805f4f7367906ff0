using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using Syrofen.Calculations.Support;
using Syrofen.Domain;
using Syrofen.Idaho.HAMMER.Integration.Support;
using Syrofen.Support.Support;
using Syrofen.Support.Units;
using Syrofen.Support.User;

namespace Syrofen.Idaho.HAMMER.Integration
{
	/// <summary>The outcome of an export.</summary>
	public enum HammerExportResult
	{
		Success,
		Failure
	}

	/// <summary>
	/// The layout of the INP file: the full layout has a comment line naming the columns of each
	/// table; the 7.1 layout has none.
	/// </summary>
	public enum HammerExportFormat
	{
		HammerEngine10,
		Hammer71FormatOnly
	}

	/// <summary>
	/// Writes a scenario's network and transient options to the engine's input (INP) file, numbers
	/// the nodes, pipes and paths (pumps) for the engine, and estimates the time step.
	/// The INP file is text, one item a line, values separated by blanks, in the export's unit
	/// system (US: ft, in, ft^3/s, ft/s, psi, ft^3; SI: m, mm, m^3/s, m/s, kPa, m^3):
	/// <code>
	/// [TITLE]      the title
	/// [OPTIONS]    Units US|SI, TimeStep (s), Duration (s), WaveSpeed, SpecificGravity,
	///              VaporPressure, ReportPaths (the number of profiles), one name and value a line
	/// [NODES]      Index DomainElementType Elevation
	/// [PIPES]      Index FromNode ToNode Length Diameter WaveSpeed Flow StartHead StopHead CheckValve(0|1)
	/// [PUMPS]      Path Node FullSpeed Head
	/// [TURBINES]   Node Head Speed MaximumGateOpening MinimumGateOpening (as the gate opening pattern holds them)
	/// [TANKS]      Node GasVolume GasLawExponent
	/// </code>
	/// Lines starting with ';' are comments.
	/// </summary>
	public class HammerExporter
	{
		#region Constants

		private const int PIPE_ELEMENT_TYPE = 69;
		private const int RESERVOIR_ELEMENT_TYPE = 56;
		private const int PUMP_ELEMENT_TYPE = 68;
		private const int TURBINE_ELEMENT_TYPE = 300;
		private const int GAS_VESSEL_ELEMENT_TYPE = 302;
		private const int PUMP_DEFINITION_ELEMENT_TYPE = 51;
		private const int PATTERN_ELEMENT_TYPE = 50;
		private const string HAMMER_ENGINE = "HammerNumericalEngine";

		#endregion

		#region Data

		private IProgressIndicator m_ProgressIndicator;
		private INumericalEngineInput m_EngineInput;
		private bool m_ExportForTimestepCalculator;
		private TimestepInfo m_TimestepInfo;

		private IDomainDataSet m_DataSet;
		private Unit m_LengthUnit, m_DiameterUnit, m_FlowUnit, m_VelocityUnit, m_PressureUnit, m_VolumeUnit;

		#endregion

		#region Constructor

		/// <param name="exportForTimestepCalculator">True when only the time step is wanted, so no file is written.</param>
		public HammerExporter(IProgressIndicator progressIndicator, INumericalEngineInput engineInput, bool exportForTimestepCalculator)
		{
			m_ProgressIndicator = progressIndicator;
			m_EngineInput = engineInput;
			m_ExportForTimestepCalculator = exportForTimestepCalculator;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Exports the scenario's active pipes and the nodes at their ends. A pipe whose end is not a
		/// node, or a network without pipes, is an error in <paramref name="userNotifications"/> and
		/// fails the export. Nothing is written when validating only or estimating the time step.
		/// </summary>
		public HammerExportResult Export(ArrayList userNotifications, IDomainDataSet dataSet, IScenario scenario, string outputDirectory, string appTrademarkedLabel,
			UnitType unitSystem, int currentTimestep, HammerExportFormat format, ref string filename, bool validateOnly, out HammerIndexToIDManager indexToIdManager)
		{
			m_DataSet = dataSet;
			bool si = unitSystem == UnitType.SIUnits;
			m_LengthUnit = si ? Unit.Meters : Unit.Feet;
			m_DiameterUnit = si ? Unit.Millimeters : Unit.Inches;
			m_FlowUnit = si ? Unit.CubicMetersPerSecond : Unit.CFS;
			m_VelocityUnit = si ? Unit.VelocityMetersPerSecond : Unit.VelocityFeetPerSecond;
			m_PressureUnit = si ? Unit.Kilopascals : Unit.PSI;
			m_VolumeUnit = si ? Unit.CubicMeters : Unit.CubicFeet;
			bool comments = format == HammerExportFormat.HammerEngine10;

			m_ProgressIndicator.AddTask(TextManager.Current["hie.ExportTask"]);
			m_ProgressIndicator.IncrementTask();
			m_ProgressIndicator.BeginTask(1);

			int optionsID = scenario.CalculationOptionsID(HAMMER_ENGINE);
			ICalculationOptionsManager options = dataSet.ScenarioManager.CalculationOptionsManager(HAMMER_ENGINE);
			double globalWaveSpeed = Value(options.CalculationOptionsField("HammerNumericalEngine_PressureWaveSpeed"), optionsID, m_VelocityUnit);

			IDomainElementManager pipeManager = dataSet.DomainElementManager(PIPE_ELEMENT_TYPE);
			IField activeField = pipeManager.DomainElementField("HMIActiveTopologyIsActive", "HMIActiveTopology");
			IField startField = pipeManager.DomainElementField("HMITopologyStartNodeID", "HMIDataSetTopology");
			IField stopField = pipeManager.DomainElementField("HMITopologyStopNodeID", "HMIDataSetTopology");
			IField lengthField = pipeManager.ResultField("IdahoPipeLengthResults_PipeUnifiedLength", "IdahoPipeLengthResults");
			IField diameterField = pipeManager.DomainElementField("Physical_PipeDiameter", "Physical");
			IField waveSpeedField = pipeManager.DomainElementField("Hammer_WaveSpeed", "Hammer");
			IField flowField = pipeManager.DomainElementField("Hammer_InitialFlow", "Hammer");
			IField startHeadField = pipeManager.DomainElementField("Hammer_InitialStartHydraulicGrade", "Hammer");
			IField stopHeadField = pipeManager.DomainElementField("Hammer_InitialStopHydraulicGrade", "Hammer");
			IField checkValveField = pipeManager.DomainElementField("Physical_HasCheckValve", "Physical");

			List<int> nodeIDs = new List<int>(), pipeIDs = new List<int>();
			StringBuilder pipes = new StringBuilder();
			List<double> lengths = new List<double>(), waveSpeeds = new List<double>();
			bool valid = true;
			HmIDCollection allPipes = pipeManager.ElementIDs();
			for (int i = 0; i < allPipes.Count; i++)
			{
				int pipeID = allPipes[i];
				if (!true.Equals(activeField.GetValue(pipeID)))
					continue;
				object startID = startField.GetValue(pipeID), stopID = stopField.GetValue(pipeID);
				if (!IsNode(startID) || !IsNode(stopID))
				{
					userNotifications.AddRange(m_EngineInput.CreateErrorUserNotification(pipeID, MessageKeys.HammerValidationError, (int)MessageKeys.HammerValidationError));
					valid = false;
					continue;
				}
				pipeIDs.Add(pipeID);
				double length = Value(lengthField, pipeID, m_LengthUnit);
				double waveSpeed = HammerLibrary.GetFinalPipeWaveSpeed(Value(waveSpeedField, pipeID, m_VelocityUnit), globalWaveSpeed);
				lengths.Add(length);
				waveSpeeds.Add(waveSpeed);
				AppendLine(pipes, pipeIDs.Count, NodeIndex(nodeIDs, (int)startID), NodeIndex(nodeIDs, (int)stopID), length, Value(diameterField, pipeID, m_DiameterUnit), waveSpeed,
					Value(flowField, pipeID, m_FlowUnit), Value(startHeadField, pipeID, m_LengthUnit), Value(stopHeadField, pipeID, m_LengthUnit), true.Equals(checkValveField.GetValue(pipeID)) ? 1 : 0);
			}
			if (pipeIDs.Count == 0)
			{
				userNotifications.AddRange(m_EngineInput.CreateErrorUserNotification(scenario.Id, MessageKeys.HammerValidationError, (int)MessageKeys.HammerValidationError));
				valid = false;
			}

			m_TimestepInfo = EstimateTimestep(options, optionsID, lengths, waveSpeeds);

			List<int> pathIDs = new List<int>();
			StringBuilder nodes = new StringBuilder(), pumps = new StringBuilder(), turbines = new StringBuilder(), tanks = new StringBuilder();
			for (int i = 0; i < nodeIDs.Count; i++)
				AppendNode(nodes, pumps, turbines, tanks, pathIDs, i + 1, nodeIDs[i]);

			indexToIdManager = new HammerIndexToIDManager(nodeIDs.ToArray(), pipeIDs.ToArray(), pathIDs.ToArray());

			if (valid && !validateOnly && !m_ExportForTimestepCalculator)
			{
				using (StreamWriter writer = new StreamWriter(filename))
				{
					writer.WriteLine("[TITLE]");
					writer.WriteLine((appTrademarkedLabel + " " + dataSet.FieldManager.ModelingElementField("Label", ModelingElementType.Invalid, 0).GetValue(scenario.Id)).Trim());
					writer.WriteLine("[OPTIONS]");
					writer.WriteLine("Units " + (si ? "SI" : "US"));
					writer.WriteLine(Line("TimeStep", m_TimestepInfo.Timestep));
					writer.WriteLine(Line("Duration", RunDuration(options, optionsID, m_TimestepInfo.Timestep)));
					writer.WriteLine(Line("WaveSpeed", globalWaveSpeed));
					writer.WriteLine(Line("SpecificGravity", EpaNetOption(scenario, "EpaNetEngine_LiquidSpecificGravity")));
					writer.WriteLine(Line("VaporPressure", Value(options.CalculationOptionsField("HammerNumericalEngine_VaporPressure"), optionsID, m_PressureUnit)));
					writer.WriteLine(Line("ReportPaths", dataSet.ProfileManager.ModelingElementField("Label").GetValues().Count));
					WriteTable(writer, "NODES", comments ? ";Index Type Elevation" : null, nodes);
					WriteTable(writer, "PIPES", comments ? ";Index From To Length Diameter WaveSpeed Flow StartHead StopHead CheckValve" : null, pipes);
					WriteTable(writer, "PUMPS", comments ? ";Path Node FullSpeed Head" : null, pumps);
					WriteTable(writer, "TURBINES", comments ? ";Node Head Speed MaximumGateOpening MinimumGateOpening" : null, turbines);
					WriteTable(writer, "TANKS", comments ? ";Node GasVolume GasLawExponent" : null, tanks);
				}
			}

			m_ProgressIndicator.IncrementStep();
			m_ProgressIndicator.EndTask();
			return valid ? HammerExportResult.Success : HammerExportResult.Failure;
		}

		/// <summary>The time step estimated by the last export.</summary>
		public TimestepInfo GetTimeInfo()
		{
			return m_TimestepInfo;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The user's time step, or else the shortest wave travel time along a pipe. A pipe is
		/// included when a whole number of reaches fits it at that step with a wave speed adjustment
		/// no larger than the scenario's maximum adjustment (%).
		/// </summary>
		private static TimestepInfo EstimateTimestep(ICalculationOptionsManager options, int optionsID, List<double> lengths, List<double> waveSpeeds)
		{
			double timestep = double.MaxValue;
			if (true.Equals(options.CalculationOptionsField("HammerNumericalEngine_IsUserDefinedTimeStep").GetValue(optionsID)))
				timestep = Value(options.CalculationOptionsField("HammerNumericalEngine_TimeStepInterval"), optionsID, null);
			else
				for (int i = 0; i < lengths.Count; i++)
					if (lengths[i] > 0 && waveSpeeds[i] > 0)
						timestep = Math.Min(timestep, lengths[i] / waveSpeeds[i]);
			if (timestep == double.MaxValue)
				return new TimestepInfo(0, 0);

			double maximumAdjustment = Value(options.CalculationOptionsField("HammerNumericalEngine_MaxAdjustment"), optionsID, null);
			int included = 0;
			for (int i = 0; i < lengths.Count; i++)
			{
				if (lengths[i] <= 0 || waveSpeeds[i] <= 0)
					continue;
				double reaches = Math.Max(1, Math.Round(lengths[i] / (waveSpeeds[i] * timestep)));
				double adjustment = Math.Abs(lengths[i] / (reaches * timestep) - waveSpeeds[i]) / waveSpeeds[i] * 100.0;
				if (double.IsNaN(maximumAdjustment) || adjustment <= maximumAdjustment)
					included++;
			}
			return new TimestepInfo(timestep, included);
		}

		/// <summary>The run duration in seconds, given as a time or as a number of time steps.</summary>
		private static double RunDuration(ICalculationOptionsManager options, int optionsID, double timestep)
		{
			if (Syrofen.Calculations.Hammer.Domain.RunDurationTypeEnum.RunDurationTypeEnum_TimeSteps.Equals(options.CalculationOptionsField("RunDurationType").GetValue(optionsID)))
				return Value(options.CalculationOptionsField("HammerNumericalEngine_RunDurationTimeSteps"), optionsID, null) * timestep;
			return Value(options.CalculationOptionsField("HammerNumericalEngine_RunDurationTime"), optionsID, null);
		}

		private double EpaNetOption(IScenario scenario, string fieldName)
		{
			return Value(m_DataSet.ScenarioManager.CalculationOptionsManager("EpaNetEngine").CalculationOptionsField(fieldName), scenario.CalculationOptionsID("EpaNetEngine"), null);
		}

		/// <summary>Writes the node's line and, for a pump, turbine or gas vessel, its line in that table.</summary>
		private void AppendNode(StringBuilder nodes, StringBuilder pumps, StringBuilder turbines, StringBuilder tanks, List<int> pathIDs, int index, int nodeID)
		{
			int type = m_DataSet.DomainElementTypeID(nodeID);
			IDomainElementManager manager = m_DataSet.DomainElementManager(type);
			IField elevationField = type == RESERVOIR_ELEMENT_TYPE ? manager.DomainElementField("Hammer_InvertElevation", "Hammer") : manager.DomainElementField("Physical_NodeElevation", "Physical");
			double elevation = Value(elevationField, nodeID, m_LengthUnit);
			AppendLine(nodes, index, type, elevation);

			if (type == PUMP_ELEMENT_TYPE)
			{
				pathIDs.Add(nodeID);
				object definitionID = manager.DomainElementField("Physical_PumpDefinitionID", "Physical").GetValue(nodeID);
				double speed = definitionID == null ? double.NaN
					: Value(m_DataSet.SupportElementManager(PUMP_DEFINITION_ELEMENT_TYPE).SupportElementField("IdahoPumpDefinition_FullSpeed"), (int)definitionID, null);
				AppendLine(pumps, pathIDs.Count, index, double.IsNaN(speed) ? 1.0 : speed, Value(manager.DomainElementField("Hammer_PumpInitialHead", "Hammer"), nodeID, m_LengthUnit));
			}
			else if (type == TURBINE_ELEMENT_TYPE)
			{
				double maximumGate = 100.0, minimumGate = 100.0;
				object patternID = manager.DomainElementField("Hammer_GateOpeningPattern", "Hammer").GetValue(nodeID);
				if (patternID != null)
				{
					ISupportElementManager patterns = m_DataSet.SupportElementManager(PATTERN_ELEMENT_TYPE);
					ArrayList gates = new ArrayList(((ICollectionFieldListManager)patterns.SupportElementField("TransientTurbineCurve").GetValue((int)patternID))
						.Field("TransientTurbineCurve_GateOpeningPercent").GetValues().Values);
					gates.Add(patterns.SupportElementField("IdahoPattern_PatternStartingGateOpening").GetValue((int)patternID));
					gates.Sort();
					minimumGate = Convert.ToDouble(gates[0], CultureInfo.InvariantCulture);
					maximumGate = Convert.ToDouble(gates[gates.Count - 1], CultureInfo.InvariantCulture);
				}
				AppendLine(turbines, index, Value(manager.DomainElementField("Hammer_TurbineInitialHead", "Hammer"), nodeID, m_LengthUnit),
					Value(manager.DomainElementField("Hammer_RotationalSpeed", "Hammer"), nodeID, null), maximumGate, minimumGate);
			}
			else if (type == GAS_VESSEL_ELEMENT_TYPE)
			{
				AppendLine(tanks, index, Value(manager.DomainElementField("Hammer_InitialVolumeOfGas", "Hammer"), nodeID, m_VolumeUnit),
					Value(manager.DomainElementField("Hammer_GasLawExponent", "Hammer"), nodeID, null));
			}
		}

		private bool IsNode(object elementID)
		{
			int type = elementID == null ? 0 : m_DataSet.DomainElementTypeID((int)elementID);
			return type > 0 && type != PIPE_ELEMENT_TYPE;
		}

		/// <summary>The node's engine index; a node gets the next index when first met.</summary>
		private static int NodeIndex(List<int> nodeIDs, int nodeID)
		{
			if (!nodeIDs.Contains(nodeID))
				nodeIDs.Add(nodeID);
			return nodeIDs.IndexOf(nodeID) + 1;
		}

		/// <summary>The field's value of the element in the given unit (none: as stored); NaN when unset.</summary>
		private static double Value(IField field, int id, Unit unit)
		{
			if (unit != null)
				((IUnitizedField)field).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(unit);
			object value = field.GetValue(id);
			return value == null ? double.NaN : Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		private static string Line(string name, double value)
		{
			return name + " " + value.ToString(CultureInfo.InvariantCulture);
		}

		private static void AppendLine(StringBuilder table, params object[] values)
		{
			for (int i = 0; i < values.Length; i++)
				table.Append(i == 0 ? "" : " ").Append(Convert.ToString(values[i], CultureInfo.InvariantCulture));
			table.AppendLine();
		}

		private static void WriteTable(StreamWriter writer, string name, string comment, StringBuilder lines)
		{
			writer.WriteLine("[" + name + "]");
			if (comment != null)
				writer.WriteLine(comment);
			writer.Write(lines.ToString());
		}

		#endregion
	}
}
