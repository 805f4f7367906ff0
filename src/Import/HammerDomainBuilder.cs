/*
 * Builds a hydraulic model in the domain data set from parsed transient-analysis import data.
 * SetSystemData writes the active scenario's calculation options, CreateNodes turns each node-type
 * list into domain elements, CreatePipes joins those elements by node label, and DoPostProcessing
 * fills in links that can only be known once pipes exist. Node creation caches each node's label,
 * ID and location, plus side maps for directed nodes, wye check valves, reservoirs without a water
 * level and consumption nodes without a demand; pipe creation reads and updates these maps.
 * Pump-at-reservoir nodes queue a short pipe that the next CreatePipes call builds, so the working
 * order is SetSystemData, all node lists, pipes, then DoPostProcessing.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;

using Syrofen.Domain;
using Syrofen.Domain.LibraryObjects;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Domain.ModelingObjects.Water;
using Syrofen.Support.Library;
using Syrofen.Support.NumericalMethods;
using Syrofen.Support.Support;
using Syrofen.Support.Units;
using Syrofen.Support.User;

using Syrofen.Calculations.Hammer;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Idaho.HAMMER.Integration.FourQuadrantCurveWriter;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
	/// <summary>
	/// Holds per-import state, so one instance serves one import into one data set: the label and
	/// ID maps grow as nodes and pipes are added and are never cleared, apart from the pipe
	/// creation queue, which CreatePipes empties.
	/// </summary>
	public class HammerDomainBuilder : IHammerDomainBuilder
	{
		/// <summary>
		/// Only stores the data set; the system data and unit system are supplied afterwards
		/// through SetSystemData and the UnitSystem property.
		/// </summary>
		public HammerDomainBuilder(IDomainDataSet domainDataSet)
		{
			m_DomainDataSet = domainDataSet;
		}


		#region IHammerDomainBuilder Members

		/// <summary>
		/// Looks up the active scenario once and writes both its EpaNetEngine and
		/// HammerNumericalEngine option sets. UnitSystem should already be set, because
		/// SetHAMMERCalcOptions converts the maximum adjustment value only for SI projects.
		/// </summary>
		public void SetSystemData(HammerSystemData systemData)
		{
			// Stored before the option writers run: SetHAMMERCalcOptions reads the run duration
			// type through the SystemData property rather than its parameter, so this assignment
			// has to come first.
			m_SystemData = systemData;
			IScenario scenario = (IScenario)DomainDataSet.ScenarioManager.Element(DomainDataSet.ScenarioManager.ActiveScenarioID);
			SetWTRGCalcOptions(scenario, systemData);
			SetHAMMERCalcOptions(scenario, systemData);
		}

		#region CreateNodes

		/// <summary>
		/// Wraps the per-type creator in a progress task whose label comes from a text key built
		/// from the enum name, e.g. RESERVOIR gives the key hchd.HammerNodeType.RESERVOIR. Each
		/// creator opens and closes its own sub-task sized to the list, and EndTask below closes
		/// the outer one. Several node types share a creator, and any type not listed falls through
		/// to plain junctions.
		/// </summary>
		public void CreateNodes(HammerNodeType nodeType, ArrayList nodeDataList, IProgressIndicator progressIndicator, ArrayList resultingUserNotifications)
		{
			string nodeTypeLabel = TextManager.Current["hchd.HammerNodeType." + Enum.GetName(typeof(HammerNodeType), nodeType)];
			progressIndicator.AddTask(TextManager.Current["hchd.CreateNodeTypeTask", nodeTypeLabel]);
			progressIndicator.IncrementTask();
			
			// Each creator casts every list entry to the node data class it expects, so a list
			// holding another class throws InvalidCastException partway through and leaves the
			// elements created so far in place.
			switch(nodeType)
			{
				// these node types read back as regular junction or dead-end nodes
				case HammerNodeType.BRANCH:
				case HammerNodeType.START_NODE:
				case HammerNodeType.HEAD_END_NODE:
					CreateJunctions(nodeDataList, progressIndicator);
					break;
				// periodic head flow
				case HammerNodeType.PERIODIC_HEAD_FLOW:
					CreatePeriodicHeadFlowNodes(nodeDataList, progressIndicator);
					break;
				// reservoir nodes
				case HammerNodeType.RESERVOIR:
					CreateReservoirs(nodeDataList, progressIndicator);
					break;
				// air valve nodes
				case HammerNodeType.AIR_VALVE_WITH_ADVANCED_PROPERTIES:
					CreateAirValves(nodeDataList, progressIndicator);
					break;
				// special air valve with 2 pipes and "time to close"
				case HammerNodeType.AIR_VALVE_BETWEEN_2_PIPES:
					CreateAirValvesSlowClosing(nodeDataList, progressIndicator);
					break;
				// orifice types / air release valves
				case HammerNodeType.ORIFICE_DISCHARGING_TO_ATMOSPHERE:
					CreateOrificeToAtmosphereNodes(nodeDataList, progressIndicator);
					break;
				case HammerNodeType.ORIFICE_AT_BRANCH_END:
					CreateOrificeAtBranchEndNodes(nodeDataList, progressIndicator);
					break;
				case HammerNodeType.ORIFICE_BETWEEN_2_PIPES:
					CreateOrificeBetween2PipesNodes(nodeDataList, progressIndicator);
					break;
				// check valves
				case HammerNodeType.CHECK_VALVE_AT_WYE:
				case HammerNodeType.CHECK_VALVE_BETWEEN_2_PIPES:
					CreateCheckValves(nodeDataList, progressIndicator);
					break;
				// valve discharging to atmosphere type
				case HammerNodeType.VALVE_DISCHARGING_TO_ATMOSPHERE:
					CreateValvesToAtmosphere(nodeDataList, progressIndicator);
					break;
				// valves that fit the old model
				case HammerNodeType.VALVE_WITH_LINEAR_AREA_CHANGE:
					CreateValvesWithLinearAreaChange(nodeDataList, progressIndicator);
					break;
				// all the new valve types that can be modeled using the new valve definition
				case HammerNodeType.VALVE_OF_VARIOUS_TYPES:
					CreateValvesOfVariousTypes(nodeDataList, progressIndicator);
					break;
				// pump nodes
				case HammerNodeType.PUMP_LINKED_TO_RESERVOIR:
					CreatePumpAtReservoirNodes(nodeDataList, progressIndicator);
					break;
				case HammerNodeType.TURBINE_RIGHT_AFTER_GATE:
					CreateTurbineNodes(nodeDataList, progressIndicator);
					break;
				case HammerNodeType.CONSTANT_POWER_WITH_3GPVS:
				case HammerNodeType.CONSTANT_SPEED_WITH_KNOWN_SYSTEM_RESPONSE:
				case HammerNodeType.PUMP_IN_LINE_WITH_3GPVS:
				case HammerNodeType.VARIABLE_SPEED_PUMP:
					CreatePumpNodes(nodeDataList, progressIndicator);
					break;
				// tank nodes
				case HammerNodeType.CONTINUOUS_TANK:
					// Continuous tanks add an advisory notification to the caller's list and are
					// then built by the same surge tank creator as the differential and simple
					// kinds.
					resultingUserNotifications.Add(new StandardUserNotification(-1, NotificationLevel.AdvisoryImportantToSave, MessageKeys.Hammer_CON_INCOMPLETE_ADVISORY.ToString(), "ProjectFileSource".ToString(CultureInfo.InvariantCulture), -1, string.Empty, -1));
					CreateSurgeTanks(nodeDataList, progressIndicator);
					break;
				case HammerNodeType.DIFFERENTIAL_TANK:
				case HammerNodeType.SIMPLE_TANK:
					CreateSurgeTanks(nodeDataList, progressIndicator);
					break;
				case HammerNodeType.GAS_VESSEL:
					CreateGasVessels(nodeDataList, progressIndicator);
					break;
				case HammerNodeType.RUPTURE_DISK:
					CreateRuptureDisks(nodeDataList, progressIndicator);
					break;
				// rating curve
				case HammerNodeType.RATING_CURVE:
					CreateRatingCurveNodes(nodeDataList, progressIndicator);
					break;
				// other types
				case HammerNodeType.MANHOLE:
					CreateManholes(nodeDataList, progressIndicator);
					break;
				case HammerNodeType.SWINGING_CONSTANT_AREA:
				case HammerNodeType.SWINGING_TRIANGULAR_AREA:
					CreateSAV_SRVNodes(nodeDataList, progressIndicator);
					break;
				default:
					CreateJunctions(nodeDataList, progressIndicator);
					break;
			}

			progressIndicator.EndTask();
		}

		#endregion

		#region CreatePipes

		/// <summary>
		/// Creates the given pipes first, then any pipes queued by pump-at-reservoir nodes, under
		/// one progress task. The queue is emptied afterwards, so a later call does not rebuild
		/// those pipes; queued pipes whose end labels are unknown are skipped like any other pipe.
		/// </summary>
		public void CreatePipes(ArrayList pipeDataList, IProgressIndicator progressIndicator)
		{
			// The label-to-ID map is created on the first call with capacity for that first batch;
			// later calls add to the same map, which profiles and the pump-at-reservoir pass read
			// by label.
			if (m_PipeLabelToPipeID == null)
				m_PipeLabelToPipeID = new Hashtable(pipeDataList.Count);

			progressIndicator.AddTask(TextManager.Current["hchd.CreatePipesTask"]);
			progressIndicator.IncrementTask();
			// The step count covers both passes below, so the progress bar spans the file's pipes
			// and the queued short pipes together.
			progressIndicator.BeginTask(pipeDataList.Count + m_PipeCreationQueue.Count);
			
			CreatePipesImpl(pipeDataList, progressIndicator);
			CreatePipesImpl(m_PipeCreationQueue, progressIndicator);
			
			m_PipeCreationQueue.Clear();
			
			progressIndicator.EndTask();
		}

		/// <summary>
		/// Fetches every field once, then for each pipe resolves both end nodes by label, adds the
		/// element, draws a straight two-point line between the node locations, records the
		/// topology node IDs and writes physical and transient inputs. NaN inputs are skipped by
		/// SetNumericValue and leave the field unchanged. The diameter field works in inches, so
		/// diameters are read as inches whatever the project unit system. Each end node's side maps
		/// are then updated through PostProcessForPipe and the pipe label is cached.
		/// </summary>
		public void CreatePipesImpl(ArrayList pipeList, IProgressIndicator progressIndicator)
		{
			IDomainElementManager pipeManager = DomainDataSet.DomainElementManager(PIPE_ELEMENT_TYPE);
			IEditField notesField = (IEditField)pipeManager.ModelingElementField("Notes");
			IGeometryPolylineField geometryField = (IGeometryPolylineField)pipeManager.DomainElementField("HMIGeometry", "HmiDataSetGeometry");
			IEditField hmiStartNodeIDField = (IEditField)pipeManager.DomainElementField("HMITopologyStartNodeID", "HMIDataSetTopology");
			IEditField hmiStopNodeIDField = (IEditField)pipeManager.DomainElementField("HMITopologyStopNodeID", "HMIDataSetTopology");
			IEditField diameterField = (IEditField)pipeManager.DomainElementField("Physical_PipeDiameter", "Physical");
			IEditField hasLengthField = (IEditField)pipeManager.DomainElementField("Physical_IsUserDefinedLength", "Physical");
			IEditField lengthField = (IEditField)pipeManager.DomainElementField("Physical_UserDefinedLength", "Physical");
			IEditField checkValveField = (IEditField)pipeManager.DomainElementField("Physical_HasCheckValve", "Physical");
			IEditField materialField = (IEditField)pipeManager.DomainElementField("Physical_PipeMaterial", "Physical");
			IEditField hazenCoeffField = (IEditField)pipeManager.DomainElementField("Physical_HazenWilliamsC", "Physical");
			IEditField darcyRoughnessField = (IEditField)pipeManager.DomainElementField("Physical_DarcyWeisbachE", "Physical");
			IEditField waveSpeedField = (IEditField)pipeManager.DomainElementField("Hammer_WaveSpeed", "Hammer");
			IEditField initFlowField = (IEditField)pipeManager.DomainElementField("Hammer_InitialFlow", "Hammer");
			IEditField initStartHGLField = (IEditField)pipeManager.DomainElementField("Hammer_InitialStartHydraulicGrade", "Hammer");
			IEditField initStopHGLField = (IEditField)pipeManager.DomainElementField("Hammer_InitialStopHydraulicGrade", "Hammer");
			IEditField darcyCoeffField = (IEditField)pipeManager.DomainElementField("Hammer_DarcyWeisbachF", "Hammer");

			((IUnitizedField)diameterField).WorkingUnitIndex = UnitConversionManager.UnitIndex.Inches;

			for (int i = 0; i < pipeList.Count; i++)
			{
				HammerPipeData pipeData = (HammerPipeData)pipeList[i];
				HammerNodeConnectivityData fromNodeInfo = LookupNodeConnectivityData(pipeData.FromNodeLabel);
				HammerNodeConnectivityData toNodeInfo = LookupNodeConnectivityData(pipeData.ToNodeLabel);

				// A pipe whose from or to label was never cached as a node is logged and skipped;
				// the step is still counted so progress reaches its end.
				if (fromNodeInfo == null || toNodeInfo == null)
				{
					TraceLibrary.WriteLine(HmTraceLevel.Medium, this, "CreatePipe", "Pipe " + pipeData.Label + " has unknown endpoint node(s)");
					progressIndicator.IncrementStep();
					continue;
				}

				// The label cache at the end of the loop uses Hashtable.Add, so a repeated pipe
				// label throws ArgumentException after this element has already been added to the
				// data set.
				int elementID = pipeManager.Add();
				SetElementLabelAndMakeActive(pipeManager, elementID, pipeData.Label);

				notesField.SetValue(elementID, pipeData.Description);

				GeometryPoint[] pipePath = new GeometryPoint[2];
				pipePath[0] = fromNodeInfo.Location;
				pipePath[1] = toNodeInfo.Location;
				geometryField.SetPoints(elementID, pipePath);

				hmiStartNodeIDField.SetValue(elementID, fromNodeInfo.ElementID);
				hmiStopNodeIDField.SetValue(elementID, toNodeInfo.ElementID);

				SetNumericValue(diameterField, elementID, pipeData.Diameter);

				// Only a real length turns on the user-defined length flag; NaN leaves both the
				// flag and the length field untouched.
				if (!float.IsNaN(pipeData.Length))
				{
					hasLengthField.SetValue(elementID, true);
					lengthField.SetValue(elementID, (double)pipeData.Length);
				}

				if (pipeData.HasCheckValve)
					checkValveField.SetValue(elementID, true);

				string materialName = pipeData.GetWTRGMaterialLabel();
				if (materialName.Length > 0)
					materialField.SetValue(elementID, materialName);

				SetNumericValue(waveSpeedField, elementID, pipeData.WaveVelocity);
				SetNumericValue(hazenCoeffField, elementID, pipeData.FrictionCoeffHazen);

				// Roughness height is used directly when given; otherwise it is derived from the
				// Darcy-Weisbach friction factor and the diameter converted from inches to feet,
				// e.g. a 12-inch pipe is passed as 1 foot.
				if (!float.IsNaN(pipeData.RoughnessHeightInFeet))
				{
					SetNumericValue(darcyRoughnessField, elementID, pipeData.RoughnessHeightInFeet);
				}
				else
				{
					double roughnessFeet = SupportUtilities.ConvertDWFactorToRoughnessHeight(Unit.Feet.ConvertFrom(pipeData.Diameter, Unit.Inches), pipeData.FrictionCoeffDarcy);
					SetNumericValue(darcyRoughnessField, elementID, roughnessFeet);
				}

				SetNumericValue(initFlowField, elementID, pipeData.InitFlow);
				// Start and stop grades pass through SetCorrectedHeadValue, which changes them
				// only in SI projects; flow and friction factor are written as given.
				SetCorrectedHeadValue(initStartHGLField, elementID, pipeData.HeadAtStartNode);
				SetCorrectedHeadValue(initStopHGLField, elementID, pipeData.HeadAtStopNode);
				SetNumericValue(darcyCoeffField, elementID, pipeData.FrictionCoeffDarcy);

				// Update pump nodes connectivity
				PostProcessForPipe(fromNodeInfo, true, elementID, pipeData);
				PostProcessForPipe(toNodeInfo, false, elementID, pipeData);

				// cache the label of the pipe and associated ID in case it is needed for a later effect
				m_PipeLabelToPipeID.Add(pipeData.Label, elementID);

				progressIndicator.IncrementStep();
			}
		}

		#endregion

		#region Post Processing


		/// <summary>
		/// The order matters: directed nodes receive their downstream pipe first, and the
		/// pump-at-reservoir pass runs last because it reads each pump's downstream link ID, which
		/// UpdateDirectionalNodes may have just written. Every pass reads maps filled while nodes
		/// and pipes were created, so this runs after all CreatePipes calls.
		/// </summary>
		public void DoPostProcessing()
		{
			// Update nodes that need to know the downstream pipe ID
			UpdateDirectionalNodes(); // pumps, SRVs, valves, and air valves

			// Update check valves that are attached to pipes
			UpdateCheckValveNodes();

			// Update consumption nodes
			UpdateConsumptionNodes();

			// Create user-defined paths
			CreateProfiles();

			// Create report points
			CreateReportPoints(SystemData);

			// Update the flow on the short pipes created for pump/reservoir pairs
			UpdateCreatedShortPipesForPumpAtReservoirTypes();
		}

		#endregion

		#region misc methods

		/// <summary>
		/// Reconciles the engine friction method with the coefficient unit found in the file: a
		/// Hazen-Williams system with a Darcy f unit switches to Darcy-Weisbach, and a
		/// Darcy-Weisbach system with a Hazen C unit switches to Hazen-Williams. Any other
		/// combination writes back the method already stored. SetSystemData must have run, since
		/// the system data supplies the comparison.
		/// </summary>
		public void AdjustModelPerFrictionCoefficient(HammerFrictionCoeffUnit unit)
		{
			IScenario scenario = (IScenario)DomainDataSet.ScenarioManager.Element(DomainDataSet.ScenarioManager.ActiveScenarioID);
			int calcOptionsID = scenario.CalculationOptionsID("EpaNetEngine");
			ICalculationOptions calcOptions = (ICalculationOptions)DomainDataSet.ScenarioManager.CalculationOptionsManager("EpaNetEngine").Element(calcOptionsID);
			IEditField frictionMethodField = (IEditField)calcOptions.CalculationOptionsField("FrictionMethod");

			EpaNetEngine_FrictionMethodEnum initialFrictionMethod = (EpaNetEngine_FrictionMethodEnum)frictionMethodField.GetValue(calcOptionsID);
			if (SystemData.GetWTRGFrictionMethod() == EpaNetEngine_FrictionMethodEnum.Hazen_Williams && unit == HammerFrictionCoeffUnit.DARCY_WEISBACH_F)
			{
				initialFrictionMethod = EpaNetEngine_FrictionMethodEnum.Darcy_Weisbach;
			}
			else if (SystemData.GetWTRGFrictionMethod() == EpaNetEngine_FrictionMethodEnum.Darcy_Weisbach && unit == HammerFrictionCoeffUnit.HAZEN_WILLIAMS_C)
			{
				initialFrictionMethod = EpaNetEngine_FrictionMethodEnum.Hazen_Williams;
			}
			frictionMethodField.SetValue(calcOptionsID, initialFrictionMethod);
		}

		/// <summary>
		/// Puts the data set into bulk import state; each call is meant to be paired with
		/// ExitBulkInsertMode once the import is done.
		/// </summary>
		public void EnterBulkInsertMode()
		{
			IDomainDataSetBulkOperations ops = (IDomainDataSetBulkOperations)DomainDataSet;
			ops.EnterBulkOperationState(BulkOperationType.BulkImport);
		}

		/// <summary>
		/// Leaves the bulk state that EnterBulkInsertMode started.
		/// </summary>
		public void ExitBulkInsertMode()
		{
			IDomainDataSetBulkOperations ops = (IDomainDataSetBulkOperations)DomainDataSet;
			ops.ExitBulkOperationState();
		}

		#endregion

		#endregion


		#region Scenario & Calc Options

		/// <summary>
		/// Copies steady-state settings from the system data into the active scenario's
		/// EpaNetEngine options. Numeric values go through SetNumericValue so NaN keeps the
		/// existing option, while the friction method, trial count and pump interpolation flag are
		/// written as given.
		/// </summary>
		private void SetWTRGCalcOptions(IScenario scenario, HammerSystemData systemData)
		{
			int engineCalcOptionsID = scenario.CalculationOptionsID("EpaNetEngine");
			ICalculationOptions calcOptions = (ICalculationOptions)DomainDataSet.ScenarioManager.CalculationOptionsManager("EpaNetEngine").Element(engineCalcOptionsID);
			IEditField frictionMethodField = (IEditField)calcOptions.CalculationOptionsField("FrictionMethod");
			IEditField specificGravityField = (IEditField)calcOptions.CalculationOptionsField("EpaNetEngine_LiquidSpecificGravity");
			IEditField kinematicViscosityField = (IEditField)calcOptions.CalculationOptionsField("EpaNetEngine_LiquidKinematicViscosity");
			IEditField steadyStateTrialsField = (IEditField)calcOptions.CalculationOptionsField("EpaNetEngine_Trials");
			IEditField steadyStateAccuracyField = (IEditField)calcOptions.CalculationOptionsField("EpaNetEngine_Accuracy");
			IEditField useMultiPointPumpInterpolationField = (IEditField)calcOptions.CalculationOptionsField("EpaNetEngine_UseMultiPointPumpInterpolation");

			frictionMethodField.SetValue(engineCalcOptionsID, systemData.GetWTRGFrictionMethod());
			SetNumericValue(specificGravityField, engineCalcOptionsID, systemData.SpecificGravity);
			SetNumericValue(kinematicViscosityField, engineCalcOptionsID, systemData.KinematicViscosity);
			steadyStateTrialsField.SetValue(engineCalcOptionsID, systemData.SteadyStateTrials);
			SetNumericValue(steadyStateAccuracyField, engineCalcOptionsID, systemData.SteadyStateAccuracy);
			useMultiPointPumpInterpolationField.SetValue(engineCalcOptionsID, systemData.SteadyStatePumpCurvesLinear);
		}

		/// <summary>
		/// Copies transient settings into the active scenario's HammerNumericalEngine options,
		/// converting only the maximum adjustment value, and finishes by writing the report times
		/// collection into the same option set.
		/// </summary>
		private void SetHAMMERCalcOptions(IScenario scenario, HammerSystemData systemData)
		{
			string andName = "HammerNumericalEngine";

			int engineCalcOptionsID = scenario.CalculationOptionsID("HammerNumericalEngine");
			ICalculationOptions calcOptions = (ICalculationOptions)DomainDataSet.ScenarioManager.CalculationOptionsManager(andName).Element(engineCalcOptionsID);
			IEditField runDurationTypeField = (IEditField)calcOptions.CalculationOptionsField("RunDurationType");
			IEditField runDurationTimeField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_RunDurationTime");
			IEditField runDurationTimeStepsField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_RunDurationTimeSteps");
			IEditField vapourPressureField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_VaporPressure");
			IEditField pressWaveSpeedField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_PressureWaveSpeed");
			IEditField runExtCAVField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_RunExtendedCAV");
			IEditField printPointHistTypeField = (IEditField)calcOptions.CalculationOptionsField("ReportPointHistoryType");
			IEditField initFlowConsistencyField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_InitialFlowConsistency");
			IEditField initHeadConsistencyField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_InitialHeadConsistency");
			IEditField frictionCriteriaField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_FrictionCoefficientCriterion");
			IEditField showExtremeHeadsAfterField = (IEditField)calcOptions.CalculationOptionsField("ShowExtremeHeadsAfter");
			IEditField reportHistoryAfterField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_ReportHistoryAfter");
			IEditField transientFrictionMethodField = (IEditField)calcOptions.CalculationOptionsField("TransientFrictionMethod");
			IEditField enableTextReportsField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_EnableTextReports");
			IEditField showStandardOutputLogField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_ShowStandardOutputLog");
			IEditField showPocketsOpeningClosing = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_ShowPocketOpeningClosing");
			IEditField userDefTimeStepField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_IsUserDefinedTimeStep");
			IEditField timeStepIntervalField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_TimeStepInterval");
			IEditField maxAdjustmentField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_MaxAdjustment");
			IEditField adjustmentAttributeField = (IEditField)calcOptions.CalculationOptionsField("AdjustmentAttribute");
			IEditField adjustmentTypeField = (IEditField)calcOptions.CalculationOptionsField("AdjustmentType");

			IEditField useInitialConditionsField = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_SpecifyInitialConditions");

			IEditField reportPointField = (IEditField)calcOptions.CalculationOptionsField("ReportPoints");
			IEditField reportTimeField = (IEditField)calcOptions.CalculationOptionsField("ReportTimes");
			IEditField reportTimePeriod = (IEditField)calcOptions.CalculationOptionsField("HammerNumericalEngine_ReportPeriod");

			IEditField levelOfPrecisionField = (IEditField)calcOptions.CalculationOptionsField("LevelOfPrecision");

			runDurationTypeField.SetValue(engineCalcOptionsID, SystemData.RunDurationType);
			// Run duration goes to one of two fields depending on its type: as a double time when
			// the type is time-based, otherwise as a time step count in the steps field.
			if (SystemData.RunDurationType == RunDurationTypeEnum.RunDurationTypeEnum_Time)
				runDurationTimeField.SetValue(engineCalcOptionsID, (double)systemData.RunDuration);
			else
				runDurationTimeStepsField.SetValue(engineCalcOptionsID, systemData.RunDuration);
			SetNumericValue(vapourPressureField, engineCalcOptionsID, systemData.VapourPressure);
			SetNumericValue(pressWaveSpeedField, engineCalcOptionsID, systemData.WaveVelocity);
			runExtCAVField.SetValue(engineCalcOptionsID, systemData.ExtendedCAV);
			printPointHistTypeField.SetValue(engineCalcOptionsID, systemData.PrintPointHistoriesType);
			SetNumericValue(initFlowConsistencyField, engineCalcOptionsID, systemData.InitFlowConsistency);
			SetNumericValue(initHeadConsistencyField, engineCalcOptionsID, systemData.InitHeadConsistency);
			SetNumericValue(frictionCriteriaField, engineCalcOptionsID, systemData.FrictionCriterion);
			showExtremeHeadsAfterField.SetValue(engineCalcOptionsID, systemData.ShowExtremeHeadsAfter);
			SetNumericValue(reportHistoryAfterField, engineCalcOptionsID, systemData.ReportHistoriesAfter);
			transientFrictionMethodField.SetValue(engineCalcOptionsID, systemData.TransientFrictionMethod);
			enableTextReportsField.SetValue(engineCalcOptionsID, systemData.EnableTextReports);
			showStandardOutputLogField.SetValue(engineCalcOptionsID, systemData.PrintOutputLog);
			showPocketsOpeningClosing.SetValue(engineCalcOptionsID, systemData.PrintOpeningClosingPocketsInLog);
			userDefTimeStepField.SetValue(engineCalcOptionsID, systemData.UseUserDefinedTimeStep);
			// The interval is written only when the user-defined step flag is set; otherwise the
			// interval field keeps its current value.
			if (systemData.UseUserDefinedTimeStep)
				timeStepIntervalField.SetValue(engineCalcOptionsID, systemData.UserDefinedTimeStep);

			// In SI projects using the number-of-time-step adjustment, the value is converted to
			// US units: pressure from meters to feet, e.g. 10 becomes about 32.81, and velocity
			// change from meters per second to feet per second. Other attributes, other adjustment
			// types and US projects pass through unchanged.
			double maxAdjustmentValue = systemData.MaxAdjustmentValue;
			if (UnitSystem == HammerUnitSystem.SI && systemData.TimestepAdjustmentType == TimestepAdjustmentType.NumberOfTimeStepAdjustment)
			{
				if (systemData.TimestepAdjustmentAttribute == TimestepAdjustmentAttribute.Pressure)
				{
					maxAdjustmentValue = Unit.Feet.ConvertFrom(maxAdjustmentValue, Unit.Meters);
				}
				else if (systemData.TimestepAdjustmentAttribute == TimestepAdjustmentAttribute.VelocityChange)
				{
					maxAdjustmentValue = Unit.VelocityFeetPerSecond.ConvertFrom(maxAdjustmentValue, Unit.VelocityMetersPerSecond);
				}
			}

			maxAdjustmentField.SetValue(engineCalcOptionsID, maxAdjustmentValue);
			adjustmentAttributeField.SetValue(engineCalcOptionsID, systemData.TimestepAdjustmentAttribute);
			adjustmentTypeField.SetValue(engineCalcOptionsID, systemData.TimestepAdjustmentType);

			reportPointField.SetValue(engineCalcOptionsID, systemData.ReportPointType);
			reportTimeField.SetValue(engineCalcOptionsID, systemData.ReportTimeType);
			reportTimePeriod.SetValue(engineCalcOptionsID, systemData.ReportTimePeriod);
			levelOfPrecisionField.SetValue(engineCalcOptionsID, systemData.Precision);

			useInitialConditionsField.SetValue(engineCalcOptionsID, true);	// always use the computed initial conditions

			// Writes the sorted report time steps into the same HammerNodeType option set; nothing
			// is written when the system data has none.
			CreateReportTimes(systemData);
		}


		#endregion


		#region Nodes

		/// <summary>
		/// Creates plain junction elements. Consumption nodes with a demand get a demand collection
		/// row, a transient demand and an initial pressure drop in PSI; those with NaN demand are
		/// put in the consumption map so PostProcessForPipe can adjust the demand from pipe flows
		/// and UpdateConsumptionNodes writes it later. Non-consumption nodes get an emitter
		/// coefficient of zero.
		/// </summary>
		private void CreateJunctions(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager nodeManager = DomainDataSet.DomainElementManager(JUNCTION_ELEMENT_TYPE);
			ICrossElementFieldListManager consumptionDataMgr = null;
			
			IEditField emitterCoefficientField	= (IEditField)nodeManager.DomainElementField("Physical_EmitterCoefficient",	"Physical");
			IEditField vapourVolumeField       = (IEditField)nodeManager.DomainElementField("Hammer_InitialVaporVolume",	"Hammer");
			IEditField initialPressureDropField	= (IEditField)nodeManager.DomainElementField("Hammer_InitialPressureDrop",		"Hammer");
			((IUnitizedField)initialPressureDropField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.PSI);
			IEditField initTransDemandField		= (IEditField)nodeManager.DomainElementField("Hammer_InitialTransientDemand",		"Hammer");
			IEditField consumptionDataField		= null;


			for (int i = 0; i < nodeList.Count; i++)
			{
				HammerNodeData nodeData = (HammerNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(nodeManager, nodeData);

				if (nodeData is NodeDataTypes.ConsumptionNodeData)
				{
					NodeDataTypes.ConsumptionNodeData consumptionData = (NodeDataTypes.ConsumptionNodeData)nodeData;
					// The demand collection manager is bound to the active scenario's Demand
					// alternative and is built only on the first consumption node, then reused for
					// every later one in this call.
					if (consumptionDataMgr == null)
					{
						IScenario scenarioDataElement = (IScenario)DomainDataSet.ScenarioManager.Element(DomainDataSet.ScenarioManager.ActiveScenarioID);
						int demandAlternativeID = scenarioDataElement.AlternativeID("Demand");
						consumptionDataMgr = nodeManager.CrossElementFieldListManager("DemandCollection", "Demand", demandAlternativeID, new SortContextCollection(), new FilterContextCollection());
						consumptionDataField = (IEditField)consumptionDataMgr.Field("DemandCollection_BaseFlow");
					}

					double demand = consumptionData.Demand;
					if (double.IsNaN(demand))
					{
						m_ConsumptionNodeIdToConsumptionDataMap.Add(newElementID, nodeData);
					}
					else
					{
						consumptionDataMgr.ActiveElementID = newElementID;	// configure the manager for creating rows for the first row
						int rowToEdit = consumptionDataMgr.Add();			// create the row that we will edit
						SetNumericValue(consumptionDataField, rowToEdit, demand);

						// also write out the base flow to the "model element" level base flow
						SetNumericValue(initTransDemandField, newElementID, demand);

						SetNumericValue(initialPressureDropField, newElementID, consumptionData.InitialPressure);
					}
				}
				else
				{
					emitterCoefficientField.SetValue(newElementID, 0.0);
				}

				// Dead-end data is checked separately from consumption data, so its vapour volume
				// is written whichever branch above ran.
				if (nodeData is NodeDataTypes.DeadEndNodeData)
				{
					vapourVolumeField.SetValue(newElementID, (double)((NodeDataTypes.DeadEndNodeData)nodeData).InitialVapourVolume);
				}
				

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		/// <summary>
		/// Creates periodic head/flow elements. Mean and amplitude go to the head fields for head
		/// perturbation and to the flow fields for any other behavior, while phase, period and
		/// behavior are always written; a non-sinusoidal node also gets its time table loaded into
		/// the matching head or flow pattern collection.
		/// </summary>
		private void CreatePeriodicHeadFlowNodes(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager periodicHeadFlowManager = DomainDataSet.DomainElementManager(PERIODIC_HEAD_FLOW_ELEMENT_TYPE);
			IEditField sinusoidalField = (IEditField)periodicHeadFlowManager.DomainElementField("Hammer_Sinusoidal", "Hammer");
			IEditField meanValueField = (IEditField)periodicHeadFlowManager.DomainElementField("Hammer_MeanValue", "Hammer");
			IEditField amplitudeField = (IEditField)periodicHeadFlowManager.DomainElementField("Hammer_Amplitude", "Hammer");
			IEditField flowMeanValueField = (IEditField)periodicHeadFlowManager.DomainElementField("Hammer_FlowMeanValue", "Hammer");
			IEditField flowAmplitudeField = (IEditField)periodicHeadFlowManager.DomainElementField("Hammer_FlowAmplitude", "Hammer");
			IEditField phaseField = (IEditField)periodicHeadFlowManager.DomainElementField("Hammer_Phase", "Hammer");
			IEditField periodField = (IEditField)periodicHeadFlowManager.DomainElementField("Hammer_Period", "Hammer");
			IEditField patternNodeTypeField = (IEditField)periodicHeadFlowManager.DomainElementField("TransientBehavior", "Hammer");

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.PeriodicHeadFlowNodeData nodeData = (NodeDataTypes.PeriodicHeadFlowNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(periodicHeadFlowManager, nodeData);

				sinusoidalField.SetValue(newElementID, nodeData.IsSinusoidal);

				if (nodeData.PeriodicHeadFlowBehavior == PeriodicHeadFlowBehaviorEnum.HeadPerturbation)
				{
					SetNumericValue(meanValueField, newElementID, nodeData.MeanValue);
					SetNumericValue(amplitudeField, newElementID, nodeData.Amplitude);
				}
				else
				{
					SetNumericValue(flowMeanValueField, newElementID, nodeData.MeanValue);
					SetNumericValue(flowAmplitudeField, newElementID, nodeData.Amplitude);
				}
				SetNumericValue(phaseField, newElementID, nodeData.Phase);
				SetNumericValue(periodField, newElementID, nodeData.Period);
				
				patternNodeTypeField.SetValue(newElementID, nodeData.PeriodicHeadFlowBehavior);

				if (!nodeData.IsSinusoidal)
				{
					LoadPeriodicHeadFlowCollection(newElementID, periodicHeadFlowManager, nodeData);
				}

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		/// <summary>
		/// Creates air valves and chooses each valve's type from its outflow diameters and
		/// transition volume; the raw diameters and volume are stored whatever type is chosen.
		/// </summary>
		private void CreateAirValves(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager airValveManager = DomainDataSet.DomainElementManager(AIR_VALVE_ELEMENT_TYPE);
			IEditField airValveTypeField = (IEditField)airValveManager.DomainElementField("AirValveType", "Hammer");
			IEditField initAirVolumeField = (IEditField)airValveManager.DomainElementField("Hammer_InitialAirVolume", "Hammer");
			IEditField smallOrificeOutflowField = (IEditField)airValveManager.DomainElementField("Hammer_SmallAirOutflowOrificeDiameter", "Hammer");
			IEditField largeOrificeOutflowField = (IEditField)airValveManager.DomainElementField("Hammer_LargeAirOutflowDiameter", "Hammer");
			IEditField orificeOutflowField = (IEditField)airValveManager.DomainElementField("Hammer_AirOutflowOrificeDiameter", "Hammer");
			IEditField inflowDiameterField = (IEditField)airValveManager.DomainElementField("Hammer_AirInflowOrificeDiameter", "Hammer");
			IEditField transitionVolumeField = (IEditField)airValveManager.DomainElementField("Hammer_TransitionVolume", "Hammer");
			IEditField reportTimePeriod = (IEditField)airValveManager.DomainElementField("Hammer_ReportPeriod", "Hammer");

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.AirValveNodeData nodeData = (NodeDataTypes.AirValveNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(airValveManager, nodeData);

				// Triple orifice is the default. A zero transition volume (NaN counts as zero), a
				// small outflow of exactly zero and a large outflow below 0.01 make a backflow
				// preventer; otherwise equal, non-NaN small and large outflows make a single
				// orifice. For example small 2, large 2, volume 5 gives single orifice, and small
				// 0, large 0, volume NaN gives backflow preventer. NaN compares false, so a NaN
				// small outflow matches neither test.
				AirValveTypeEnum airTypeEnum = AirValveTypeEnum.TripleOrificeType;
				double transitionVolume = Double.IsNaN(nodeData.TransitionVolume) ? 0.0 : nodeData.TransitionVolume;
				if (transitionVolume == 0.0 && nodeData.SmallOutflowDiameter == 0.0 && nodeData.LargeOutflowDiameter < NEGLIGIBLE_NON_ZERO_VALUE)
				{
					airTypeEnum = AirValveTypeEnum.BackflowPreventer;
				}
				else if (nodeData.SmallOutflowDiameter == nodeData.LargeOutflowDiameter && !double.IsNaN(nodeData.SmallOutflowDiameter))
				{
					airTypeEnum = AirValveTypeEnum.SingleOrificeType;
				}

				airValveTypeField.SetValue(newElementID, airTypeEnum);

				SetNumericValue(initAirVolumeField, newElementID, nodeData.InitialVolumeOfGas);
				SetNumericValue(smallOrificeOutflowField, newElementID, nodeData.SmallOutflowDiameter);
				SetNumericValue(largeOrificeOutflowField, newElementID, nodeData.LargeOutflowDiameter);
				SetNumericValue(inflowDiameterField, newElementID, nodeData.InflowDiameter);
				// The raw transition volume is stored, so a NaN here leaves the field untouched
				// even though the classification above treated it as zero.
				SetNumericValue(transitionVolumeField, newElementID, nodeData.TransitionVolume);

				// The single outflow diameter field takes the large outflow, falling back to the
				// small one when the large is NaN.
				if (!double.IsNaN(nodeData.LargeOutflowDiameter))
				{
					SetNumericValue(orificeOutflowField, newElementID, nodeData.LargeOutflowDiameter);
				}
				else
				{
					SetNumericValue(orificeOutflowField, newElementID, nodeData.SmallOutflowDiameter);
				}
				
				// Report periods arrive as floats and the int cast truncates them toward zero,
				// e.g. 2.9 becomes 2; NaN means no period is written.
				if (!float.IsNaN(nodeData.ReportPeriod))
					reportTimePeriod.SetValue(newElementID, (int)nodeData.ReportPeriod);

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		/// <summary>
		/// Slow-closing air valves use the same element type as other air valves but always get the
		/// slow-closing zero-air-loss type, with one orifice diameter and a closing time.
		/// </summary>
		private void CreateAirValvesSlowClosing(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager airValveManager = DomainDataSet.DomainElementManager(AIR_VALVE_ELEMENT_TYPE);
			IEditField airValveTypeField = (IEditField)airValveManager.DomainElementField("AirValveType", "Hammer");
			IEditField orificeOutflowField = (IEditField)airValveManager.DomainElementField("Hammer_AirOutflowOrificeDiameter", "Hammer");
			IEditField timeToCloseField = (IEditField)airValveManager.DomainElementField("Hammer_TimeToClose", "Hammer");
			IEditField reportTimePeriod = (IEditField)airValveManager.DomainElementField("Hammer_ReportPeriod", "Hammer");
			

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.AirValveBetween2PipesNodeData nodeData = (NodeDataTypes.AirValveBetween2PipesNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(airValveManager, nodeData);

				SetNumericValue(orificeOutflowField, newElementID, nodeData.Diameter);
				SetNumericValue(timeToCloseField, newElementID, nodeData.TimeToClose);
				airValveTypeField.SetValue(newElementID, AirValveTypeEnum.SlowClosingCheckZeroAirLossType);

				if (!float.IsNaN(nodeData.ReportPeriod))
					reportTimePeriod.SetValue(newElementID, (int)nodeData.ReportPeriod);

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		// create pump nodes for pumps that have a power curve or a trip speed curve
		private void CreatePumpNodes(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			// Handles the power, known-response, inline and variable-speed pump types. Each pump
			// gets the same value in its steady and transient initial status, a pump definition of
			// its own, and extra fields chosen by the node data's concrete class: shutdown delay
			// data or variable-speed data, plus impeller diameter when the data implements the
			// advanced pump interface. Initial head works in feet.
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager pumpManager = DomainDataSet.DomainElementManager(PUMP_ELEMENT_TYPE);
			IEditField statusField = (IEditField)pumpManager.DomainElementField("PumpStatus", "InitialSettings");
			IEditField initialTransientStatusField = (IEditField)pumpManager.DomainElementField("InitialTransientStatus", "Hammer");
			IEditField pumpCurveField = (IEditField)pumpManager.DomainElementField("Physical_PumpDefinitionID", "Physical");
			IEditField hammerPumpTypeField = (IEditField)pumpManager.DomainElementField("HammerPumpType", "Hammer");

            IEditField impellerDiameterField = (IEditField)pumpManager.DomainElementField("Hammer_PumpDiameter", "Hammer");

			IEditField initialFlowField = (IEditField)pumpManager.DomainElementField("Hammer_PumpInitialFlow", "Hammer");
			IEditField initialHeadField = (IEditField)pumpManager.DomainElementField("Hammer_PumpInitialHead", "Hammer");
			((IUnitizedField)initialHeadField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.Feet);

			IEditField reportTimePeriod = (IEditField)pumpManager.DomainElementField("Hammer_ReportPeriod", "Hammer");

			IEditField nominalTorqueField = (IEditField)pumpManager.DomainElementField("Hammer_PumpNominalTorque", "Hammer");
			((IUnitizedField)nominalTorqueField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.PoundFeet);
			
			IEditField pumpTimeDelayField = (IEditField)pumpManager.DomainElementField("ShutDownType_TimeDelayUntilShutdown", "Hammer"); 
			IEditField pumpTimeToCloseField = (IEditField)pumpManager.DomainElementField("ShutDownType_TimeForCheckValveToClose", "Hammer");
			IEditField pumpValveTypeField = (IEditField)pumpManager.DomainElementField("HammerPumpValveType", "Hammer");
			
			// defined here, but only used for "variable speed" type 
			IEditField controlSettingVariableField = (IEditField)pumpManager.DomainElementField("VariableSpeedType_ControlVariable", "Hammer");
			IEditField timeOfOperationField = (IEditField)pumpManager.DomainElementField("VariableSpeedType_TimeForValveToOperate", "Hammer");

			IEditField operatingRuleField = (IEditField)pumpManager.DomainElementField("Hammer_OperatingRule", "Hammer");


			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.PumpNodeDataBase nodeData = (NodeDataTypes.PumpNodeDataBase)nodeList[i];
				int newElementID = this.CreateNodeElementBasic(pumpManager, nodeData);

				statusField.SetValue(newElementID, nodeData.PumpInitialStatus);
				initialTransientStatusField.SetValue(newElementID, nodeData.PumpInitialStatus);
				hammerPumpTypeField.SetValue(newElementID, nodeData.HammerPumpType);
				
				SetNumericValue(initialFlowField, newElementID, nodeData.InitialFlow);
				SetNumericValue(initialHeadField, newElementID, nodeData.InitialHead);

				// shutdown pump node
				if (nodeData is NodeDataTypes.PumpShutAfterDelayNodeData)
				{
					NodeDataTypes.PumpShutAfterDelayNodeData shutDelayNodeData = (NodeDataTypes.PumpShutAfterDelayNodeData)nodeData;

					SetNumericValue(pumpTimeDelayField, newElementID, shutDelayNodeData.TimeDelay);

					SetNumericValue(pumpTimeToCloseField, newElementID, shutDelayNodeData.TimeToClose);
					
					// A zero closing time makes the pump valve a check valve; any other time, NaN
					// included, makes it nonreturn.
					if (shutDelayNodeData.TimeToClose == 0)
						pumpValveTypeField.SetValue(newElementID, HammerPumpValveTypeEnum.Check);
					else
						pumpValveTypeField.SetValue(newElementID, HammerPumpValveTypeEnum.Nonreturn);
				}
				else if (nodeData is NodeDataTypes.VariableSpeedPumpNodeData)
				{
					NodeDataTypes.VariableSpeedPumpNodeData variSpeedData = (NodeDataTypes.VariableSpeedPumpNodeData)nodeData;

					controlSettingVariableField.SetValue(newElementID, variSpeedData.ControlVariable);
					SetNumericValue(timeOfOperationField, newElementID, variSpeedData.TimeOfOperation);
					SetNumericValue(nominalTorqueField, newElementID, variSpeedData.NominalTorque);

					// A variable-speed pump's operating rule becomes a pump-category pattern; a
					// returned ID of 0 means the curve was empty and no pattern exists, so the
					// rule field is left alone.
					int patternID = this.CreatePatternForOperatingRule(variSpeedData.Label, variSpeedData.GetOperatingRuleCurve(), PatternCategoryEnum.Pump);
					if (patternID != 0)
						operatingRuleField.SetValue(newElementID, patternID);
				}

				if(nodeData is IHammerAdvancedPumpNodeData )
				{
					IHammerAdvancedPumpNodeData advancedPumpNode = (IHammerAdvancedPumpNodeData)nodeData;
					SetNumericValue(impellerDiameterField, newElementID, advancedPumpNode.Diameter);
				}

				// The definition is created per pump and labelled from the pump label, so no two
				// pumps share a definition.
				int pumpDefID = CreatePumpDefinition(nodeData.Label, nodeData);
				pumpCurveField.SetValue(newElementID, pumpDefID);

				if (!float.IsNaN(nodeData.ReportPeriod))
					reportTimePeriod.SetValue(newElementID, (int)nodeData.ReportPeriod);

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		// create pump / reservoir combinations that have an H(Q) 3 point type curve (Constant Hydraulic Grade Output)
		private void CreatePumpAtReservoirNodes(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			// Expands each constant-grade pump at a reservoir into four objects: the pump, its
			// definition, a reservoir labelled from the pump label, and a queued short pipe from
			// reservoir to pump. The pump ID and pipe label are also queued so post-processing can
			// copy the pump's flow onto that short pipe.
			progressIndicator.BeginTask(nodeList.Count);
			
			// pump manager elements
			IDomainElementManager pumpManager = DomainDataSet.DomainElementManager(PUMP_ELEMENT_TYPE);
			IEditField statusField = (IEditField)pumpManager.DomainElementField		("PumpStatus", "InitialSettings");
			IEditField initialTransientStatusField = (IEditField)pumpManager.DomainElementField("InitialTransientStatus", "Hammer");
			IEditField pumpCurveField = (IEditField)pumpManager.DomainElementField	("Physical_PumpDefinitionID", "Physical");
			IEditField initialFlowField = (IEditField)pumpManager.DomainElementField("Hammer_PumpInitialFlow", "Hammer");
			IEditField initialHeadField = (IEditField)pumpManager.DomainElementField("Hammer_PumpInitialHead", "Hammer");
			((IUnitizedField)initialHeadField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.Feet);

			// reservoir manager elements
			IDomainElementManager reservoirManager = DomainDataSet.DomainElementManager(RESERVOIR_ELEMENT_TYPE);
			IEditField elevationField = (IEditField)reservoirManager.DomainElementField("Physical_NodeElevation", "Physical");
			IEditField invertElevationField = (IEditField)reservoirManager.DomainElementField("Hammer_InvertElevation", "Hammer");
			
			// create a pump node, a pump definition for it, a reservoir at a high H(Q) curve, and a pipe between the two nodes
			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.ConstantPumpAtReservoir nodeData = (NodeDataTypes.ConstantPumpAtReservoir)nodeList[i];

				// Both labels come from the text table using the pump label, and the pipe label
				// also embeds the reservoir label; the reservoir is cached under its own label so
				// the queued pipe can find it by name.
				string reservoirLabel = TextManager.Current["hdi.PumpAtReservoir_ReservoirLabel", nodeData.Label];
				string pipeLabel = TextManager.Current["hdi.PumpAtReservoir_PipeLabel", reservoirLabel, nodeData.Label];
				// The pipe label is written back onto the input node data, so the caller's object
				// is changed.
				nodeData.UpstreamPipeLabel = pipeLabel;

                // add the pump node
				int newPumpElementID = CreateNodeElementBasic(pumpManager, nodeData);

                // set all the fields: status, transient status, flow, head
				statusField.SetValue(newPumpElementID, nodeData.PumpInitialStatus);
				initialTransientStatusField.SetValue(newPumpElementID, nodeData.PumpInitialStatus);
				initialFlowField.SetValue(newPumpElementID, nodeData.InitialFlow);
				initialHeadField.SetValue(newPumpElementID, nodeData.InitialHead);

                // add the pump definition
				int pumpDefID = CreatePumpDefinition(nodeData.Label, nodeData);
				pumpCurveField.SetValue(newPumpElementID, pumpDefID);

				// create the reservoir
				int newReservoirElementID = CreateNodeElementBasic(reservoirManager, nodeData, reservoirLabel);

                // reservoir elevation
				double reservoirHGLInFeetOfH2O = Unit.FeetOfH2O.ConvertFrom(nodeData.PressureHead, Unit.PSI);
				// This overwrites the elevation CreateNodeElementBasic just set from the pump's
				// elevation; that elevation goes to the invert field instead. The reservoir also
				// takes the pump's location and description, since it is built from the same node
				// data.
				SetNumericValue(elevationField, newReservoirElementID, reservoirHGLInFeetOfH2O);
				SetNumericValue(invertElevationField, newReservoirElementID, nodeData.Elevation);

				// create a HammerPipeData pipe and queue it for creation (we need to defer the creation of this pipe until
				//   the end in case the reservoir it attaches to is downstream of the pump in the file)
				HammerPipeData pipeData = new HammerPipeData();
				// Fixed sizes: diameter 99, read as inches by CreatePipesImpl, and length 1. Both
				// end heads equal the reservoir grade in feet of water and later pass through
				// SetCorrectedHeadValue like any pipe's heads.
				pipeData.Diameter = 99;
				pipeData.FromNodeLabel = reservoirLabel;
				pipeData.ToNodeLabel = nodeData.Label;
				pipeData.Length = 1;
				pipeData.Label = pipeLabel;
				pipeData.HeadAtStartNode = (float)reservoirHGLInFeetOfH2O;
				pipeData.HeadAtStopNode = (float)reservoirHGLInFeetOfH2O;

                // store this pipe for future processing
				QueuePipeToBeAdded(pipeData);
				
				// cache the label of the pump and associated ID in case it is needed for a later effect
				QueuePumpCreatedForPumpAtReservoir(new PumpAtReservoirData(newPumpElementID, pipeLabel));

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		/// <summary>
		/// Creates turbines: rated flow and head become the initial flow and head (head in feet),
		/// the specific speed is mapped through DetermineTurbineUSSpecificSpeed, the operating rule
		/// becomes a turbine gate-opening pattern when it has data, and the turbine curve is always
		/// loaded.
		/// </summary>
		private void CreateTurbineNodes(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager turbineManager = DomainDataSet.DomainElementManager(TURBINE_ELEMENT_TYPE);
			IEditField operatingCaseField = (IEditField)turbineManager.DomainElementField("OperatingCase", "Hammer");
			IEditField timeDelayField = (IEditField)turbineManager.DomainElementField("Hammer_TimeDelayUntilValveOperates", "Hammer");
			IEditField timeToOpenField = (IEditField)turbineManager.DomainElementField("Hammer_TimeForValveToOperate", "Hammer");
			IEditField diameterField = (IEditField)turbineManager.DomainElementField("Hammer_SphericalValveDiameter", "Hammer");
			IEditField efficiencyField = (IEditField)turbineManager.DomainElementField("Hammer_TurbineEfficiency", "Hammer");
			IEditField mohField = (IEditField)turbineManager.DomainElementField("Hammer_MomentOfInertia", "Hammer");
			IEditField rotSpeedField = (IEditField)turbineManager.DomainElementField("Hammer_RotationalSpeed", "Hammer");
			IEditField specSpeedField = (IEditField)turbineManager.DomainElementField("Hammer_SpecificSpeed", "Hammer");
			IEditField gateOpeningPatternField = (IEditField)turbineManager.DomainElementField("Hammer_GateOpeningPattern", "Hammer");
			ICollectionField turbineCurveField = (ICollectionField)turbineManager.DomainElementField("TubineCurve", "Hammer");
			ICollectionField torqueCurveField = (ICollectionField)turbineManager.DomainElementField("ElectricalTorqueCurve", "Hammer");

			IEditField initialFlowField = (IEditField)turbineManager.DomainElementField("Hammer_TurbineInitialFlow", "Hammer");
			IEditField initialHeadField = (IEditField)turbineManager.DomainElementField("Hammer_TurbineInitialHead", "Hammer");
			((IUnitizedField)initialHeadField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.Feet);

			IEditField reportTimePeriod = (IEditField)turbineManager.DomainElementField("Hammer_ReportPeriod", "Hammer");

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.TurbineNodeData nodeData = (NodeDataTypes.TurbineNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(turbineManager, nodeData);

				operatingCaseField.SetValue(newElementID, nodeData.OperatingCase);
				SetNumericValue(timeDelayField, newElementID, nodeData.TimeDelay);
				SetNumericValue(timeToOpenField, newElementID, nodeData.TimeOfOperation);
				SetNumericValue(diameterField, newElementID, nodeData.Diameter);
				SetNumericValue(efficiencyField, newElementID, nodeData.PercentEfficiency);
				SetNumericValue(mohField, newElementID, nodeData.MomentOfInertia);
				SetNumericValue(rotSpeedField, newElementID, nodeData.RotationalSpeed);
				SetNumericValue(initialFlowField, newElementID, nodeData.RatedFlow);
				SetNumericValue(initialHeadField, newElementID, nodeData.RatedHead);
				specSpeedField.SetValue(newElementID, DetermineTurbineUSSpecificSpeed(nodeData.SpecificSpeed));

				int patternID = this.CreatePatternForOperatingRule(nodeData.Label, nodeData.GetOperatingRuleCurve(), PatternCategoryEnum.Turbine);
				if (patternID != 0)
					gateOpeningPatternField.SetValue(newElementID, patternID);

				LoadTurbineCurve(newElementID, turbineCurveField, nodeData);

				// only gets loaded for wicket gate operating case
				if (nodeData.OperatingCase == TurbineOperatingCaseEnum.WicketGateClosure)
					LoadTurbineElectricalTorqueCurve(newElementID, torqueCurveField, nodeData);

				if (!float.IsNaN(nodeData.ReportPeriod))
					reportTimePeriod.SetValue(newElementID, (int)nodeData.ReportPeriod);

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		/// <summary>
		/// Reservoirs with a water level use it as elevation; those with NaN level go into the
		/// reservoir map, and PostProcessForPipe later sets their elevation from the head at the
		/// end of each attached pipe. The node elevation is always kept as the invert elevation.
		/// </summary>
		private void CreateReservoirs(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager reservoirManager = DomainDataSet.DomainElementManager(RESERVOIR_ELEMENT_TYPE);
			IEditField elevationField = (IEditField)reservoirManager.DomainElementField("Physical_NodeElevation", "Physical");
			IEditField invertElevationField = (IEditField)reservoirManager.DomainElementField("Hammer_InvertElevation", "Hammer");

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.ReservoirNodeData nodeData = (NodeDataTypes.ReservoirNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(reservoirManager, nodeData);

				if (!double.IsNaN(nodeData.WaterLevel))
				{
					SetNumericValue(elevationField, newElementID, nodeData.WaterLevel);
				}
				else
				{
					// The map serves as a set: only its keys are checked, so the value is null.
					m_ReservoirNodeIDMap.Add(newElementID, null);
				}

				SetNumericValue(invertElevationField, newElementID, nodeData.Elevation);
				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		/// <summary>
		/// Creates rating curve discharge elements and fills a fresh pressure-head-versus-flow
		/// table for each node, with head in feet and flow in cubic feet per second.
		/// </summary>
		private void CreateRatingCurveNodes(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager ratingCurveManager = DomainDataSet.DomainElementManager(RATING_CURVE_NODE_ELEMENT_TYPE);
			IEditField dischargeElementTypeField = (IEditField)ratingCurveManager.DomainElementField("DischargeElementType", "Hammer");
			ICollectionField pressureHeadFlowCurveField = (ICollectionField)ratingCurveManager.DomainElementField("PressureHeadVsFlowCurve", "Hammer");
			IEditField reportTimePeriod = (IEditField)ratingCurveManager.DomainElementField("Hammer_ReportPeriod", "Hammer");

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.RatingCurveNodeData nodeData = (NodeDataTypes.RatingCurveNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(ratingCurveManager, nodeData);

				dischargeElementTypeField.SetValue(newElementID, DischargeToAtmosphereTypeEnum.Rating_Curve);

				ICollectionFieldListManager ratingCurveCollectionMgr = pressureHeadFlowCurveField.GetEmptyCollectionFieldListManager();
				IEditField pressureHeadField = (IEditField)ratingCurveCollectionMgr.Field("PressureHeadVsFlowCurve_PressureHead");
				((IUnitizedField)pressureHeadField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.Feet);

				IEditField flowField = (IEditField)ratingCurveCollectionMgr.Field("PressureHeadVsFlowCurve_Flow");
				((IUnitizedField)flowField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.CFS);

				// Each table entry's X is written as pressure head and Y as flow, in table order.
				HammerTableEntry[] ratingCurveData = nodeData.GetRatingCurve();
				for (int j = 0; j < ratingCurveData.Length; j++)
				{
					int nextRecordIndex = ratingCurveCollectionMgr.Add();
					pressureHeadField.SetValue(nextRecordIndex, ratingCurveData[j].X);
					flowField.SetValue(nextRecordIndex, ratingCurveData[j].Y);
				}

				((IEditField)pressureHeadFlowCurveField).SetValue(newElementID, ratingCurveCollectionMgr);

				if (!float.IsNaN(nodeData.ReportPeriod))
					reportTimePeriod.SetValue(newElementID, (int)nodeData.ReportPeriod);

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		/// <summary>
		/// Manholes carry only the fields every node shares, so they become plain junctions.
		/// </summary>
		private void CreateManholes(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager manholeManager = DomainDataSet.DomainElementManager(JUNCTION_ELEMENT_TYPE);

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.ManholeNodeData nodeData = (NodeDataTypes.ManholeNodeData)nodeList[i];

				int newElementID = CreateNodeElementBasic(manholeManager, nodeData);

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		// OLD MODEL - one orifice with associated leg
		private void CreateOrificeToAtmosphereNodes(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			// Orifices discharging to the atmosphere use the rating curve element type with the
			// discharge type set to orifice, plus pressure drop, flow and initial gas volume.
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager orificeToAtmosphereManager = DomainDataSet.DomainElementManager(RATING_CURVE_NODE_ELEMENT_TYPE);
			IEditField dischargeElementTypeField = (IEditField)orificeToAtmosphereManager.DomainElementField("DischargeElementType", "Hammer");
			IEditField vapourPressDropField = (IEditField)orificeToAtmosphereManager.DomainElementField("Hammer_OrificePressureDrop", "Hammer");
			IEditField initialFlowField = (IEditField)orificeToAtmosphereManager.DomainElementField("Hammer_OrificeFlow", "Hammer");
			IEditField initialGasVolumeField = (IEditField)orificeToAtmosphereManager.DomainElementField("OrificeType_InitialGasVolume", "Hammer");

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.OrificeToAtmosphere nodeData = (NodeDataTypes.OrificeToAtmosphere)nodeList[i];
				int newElementID = CreateNodeElementBasic(orificeToAtmosphereManager, nodeData);

				dischargeElementTypeField.SetValue(newElementID, DischargeToAtmosphereTypeEnum.Orifice);

				SetNumericValue(vapourPressDropField, newElementID, nodeData.PressureDrop);
				SetNumericValue(initialFlowField, newElementID, nodeData.Flow);
				SetNumericValue(initialGasVolumeField, newElementID, nodeData.InitialVolumeOfGas);

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}


		// simple node no attachments
		private void CreateOrificeAtBranchEndNodes(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			// Only the shared node fields are set, on a junction element.
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager orificeAtBranchManager = DomainDataSet.DomainElementManager(JUNCTION_ELEMENT_TYPE);

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.OrificeAtBranchEndNodeData nodeData = (NodeDataTypes.OrificeAtBranchEndNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(orificeAtBranchManager, nodeData);
				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		// node between two pipes with attachment info
		private void CreateOrificeBetween2PipesNodes(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			// Writes pressure drop and flow onto the dedicated orifice-between-two-pipes element
			// type.
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager orificeBetween2PipesManager = DomainDataSet.DomainElementManager(ORIFICE_BETWEEN_2_PIPES_ELEMENT_TYPE);
			IEditField vapourPressDropField = (IEditField)orificeBetween2PipesManager.DomainElementField("Hammer_OrificePressureDrop", "Hammer");
			IEditField initialFlowField = (IEditField)orificeBetween2PipesManager.DomainElementField("Hammer_OrificeFlow", "Hammer");

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.OrificeBetween2Pipes nodeData = (NodeDataTypes.OrificeBetween2Pipes)nodeList[i];
				int newElementID = CreateNodeElementBasic(orificeBetween2PipesManager, nodeData);

				SetNumericValue(vapourPressDropField, newElementID, nodeData.PressureDrop);
				SetNumericValue(initialFlowField, newElementID, nodeData.Flow);

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}


		// OLD MODEL - one valve with associated leg
		private void CreateValvesToAtmosphere(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			// Valves to the atmosphere also use the rating curve element type, marked as a valve,
			// with delay and operating times and an open or closed initial status taken from the
			// initially-open flag.
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager valvesToAtmosphereManager = DomainDataSet.DomainElementManager(RATING_CURVE_NODE_ELEMENT_TYPE);
			IEditField dischargeElementTypeField = (IEditField)valvesToAtmosphereManager.DomainElementField("DischargeElementType", "Hammer");
			IEditField vapourPressDropField = (IEditField)valvesToAtmosphereManager.DomainElementField("Hammer_OrificePressureDrop", "Hammer");
			IEditField initialFlowField = (IEditField)valvesToAtmosphereManager.DomainElementField("Hammer_OrificeFlow", "Hammer");
			IEditField timeDelayField = (IEditField)valvesToAtmosphereManager.DomainElementField("ValveType_TimeToStartOperating", "Hammer");
			IEditField timeToOpenField = (IEditField)valvesToAtmosphereManager.DomainElementField("ValveType_TimeFullyOpenOrClose", "Hammer");
			IEditField initialStatusField = (IEditField)valvesToAtmosphereManager.DomainElementField("ValveType_InitialStatus", "Hammer");

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.ValveToAtmosphereNodeData nodeData = (NodeDataTypes.ValveToAtmosphereNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(valvesToAtmosphereManager, nodeData);

				dischargeElementTypeField.SetValue(newElementID, DischargeToAtmosphereTypeEnum.Valve);

				SetNumericValue(vapourPressDropField, newElementID, nodeData.PressureDrop);
				SetNumericValue(initialFlowField, newElementID, nodeData.Flow);
				SetNumericValue(timeDelayField, newElementID, nodeData.TimeDelay);
				SetNumericValue(timeToOpenField, newElementID, nodeData.TimeOfOperation);
				initialStatusField.SetValue(newElementID, nodeData.InitiallyOpen ? ValveTypeInitialStatusEnum.Open : ValveTypeInitialStatusEnum.Closed);

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		/// <summary>
		/// Check valves of both kinds share one element type and differ in the wye flag. A wye
		/// check valve also stores its flow direction and is recorded so PostProcessForPipe and
		/// UpdateCheckValveNodes can attach its pipe ID later. Data of any other class still yields
		/// an element with only the shared fields.
		/// </summary>
		private void CreateCheckValves(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager checkValveManager = DomainDataSet.DomainElementManager(CHECK_VALVE_ELEMENT_TYPE);
			IEditField checkValveAtWYEField = (IEditField)checkValveManager.DomainElementField("Physical_CheckValveAtWye", "Physical");
			IEditField initialTypicalFlowField = (IEditField)checkValveManager.DomainElementField("Hammer_InitialTypicalFlow", "Hammer");
			IEditField typicalThresholdField = (IEditField)checkValveManager.DomainElementField("Hammer_CheckValveThresholdPressure", "Hammer");
			IEditField flowDirectionField = (IEditField)checkValveManager.DomainElementField("CheckValveFlowDirection", "Physical");
			

			for (int i = 0; i < nodeList.Count; i++)
			{
				HammerNodeData nodeData = (HammerNodeData)nodeList[i];

				int newElementID = CreateNodeElementBasic(checkValveManager, nodeData);

				if (nodeData is NodeDataTypes.CheckValveBetween2PipesNodeData)
				{
					NodeDataTypes.CheckValveBetween2PipesNodeData between2pipes = (NodeDataTypes.CheckValveBetween2PipesNodeData)nodeData;
					
					checkValveAtWYEField.SetValue		(newElementID, false);
					SetNumericValue					(initialTypicalFlowField, newElementID, between2pipes.InitialFlow);
					SetNumericValue					(typicalThresholdField, newElementID, between2pipes.ThresholdPressure);
				}
				else if (nodeData is NodeDataTypes.CheckValveAtWyeNodeData)
				{
					NodeDataTypes.CheckValveAtWyeNodeData checkAtWye = (NodeDataTypes.CheckValveAtWyeNodeData)nodeData;

					checkValveAtWYEField.SetValue		(newElementID, true);
					flowDirectionField.SetValue		(newElementID, checkAtWye.FlowDirection);
					SetNumericValue					(initialTypicalFlowField, newElementID, checkAtWye.InitialFlow);
					SetNumericValue					(typicalThresholdField, newElementID, checkAtWye.ThresholdPressure);
					
					// save the info that we will need to update the downstream pipe ID (check valve at wye)
					m_CheckAtWyeNodeIDToInfoMap.Add(newElementID, new CheckValveAtWyeReferencedPipeData(newElementID, checkAtWye.PipeWithCheck));
				}

				progressIndicator.IncrementStep();
			}
			progressIndicator.EndTask();
		}


		// old valve model with linear area change
		// includes ball valves, butterfly valves, gate valves, globe valves, needle valves, plug valves
		private void CreateValvesWithLinearAreaChange(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			// Writes closing time, diameter and discharge coefficient, and maps the initially-open
			// flag to an open or closed valve setting.
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager valvesLinearAreaChangeManager = DomainDataSet.DomainElementManager(VALVE_WITH_LINEAR_AREA_CHANGE_ELEMENT_TYPE);
			IEditField timeToCloseField = (IEditField)valvesLinearAreaChangeManager.DomainElementField("Hammer_TimeToClose", "Hammer");
			IEditField diameterField = (IEditField)valvesLinearAreaChangeManager.DomainElementField("Physical_ValveDiameter", "Physical");
			IEditField setOpenOrClosedField = (IEditField)valvesLinearAreaChangeManager.DomainElementField("ValveSetting", "InitialSettings");
			IEditField dischargeCoefficientField = (IEditField)valvesLinearAreaChangeManager.DomainElementField("Physical_VLADischargeCoefficient", "Physical");


			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.ValveWithLinearAreaChangeNodeData nodeData = (NodeDataTypes.ValveWithLinearAreaChangeNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(valvesLinearAreaChangeManager, nodeData);

				SetNumericValue(timeToCloseField, newElementID, nodeData.TimeToClose);
				SetNumericValue(diameterField, newElementID, nodeData.Diameter);
				SetNumericValue(dischargeCoefficientField, newElementID, nodeData.DischargeCoefficient);
				
				ValveSettingEnum initialSetting = nodeData.InitiallyOpen ? ValveSettingEnum.OpenValve : ValveSettingEnum.ClosedValve;
				setOpenOrClosedField.SetValue(newElementID, initialSetting);

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		// new valve type that can replace all the different types of valves
		private void CreateValvesOfVariousTypes(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			// All four managers are fetched once; each node then picks one by its valve type: PRV
			// and PSV use a hydraulic-grade setting, FCV a flow setting, and every other type
			// becomes a TCV with a discharge coefficient. Fields common to all four are looked up
			// per node on the chosen manager, because each valve type is a different element type.
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager prvValveManager = DomainDataSet.DomainElementManager(PRV_ELEMENT_TYPE);
			IDomainElementManager psvValveManager = DomainDataSet.DomainElementManager(PSV_ELEMENT_TYPE);
			IDomainElementManager fcvValveManager = DomainDataSet.DomainElementManager(FCV_ELEMENT_TYPE);
			IDomainElementManager tcvValveManager = DomainDataSet.DomainElementManager(TCV_ELEMENT_TYPE);

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.VariousValveTypeNodeData nodeData = (NodeDataTypes.VariousValveTypeNodeData)nodeList[i];
				IDomainElementManager manager;
				int newElementID;
				
				// valve types that have ANSI pressure classes will include an InitialSettings:PressureValveSetting of "HGL"
				if (nodeData.VariousValvesType == VariousValvesType.PRV || nodeData.VariousValvesType == VariousValvesType.PSV)
				{
					manager = (nodeData.VariousValvesType == VariousValvesType.PRV) ? prvValveManager : psvValveManager;
					newElementID = CreateNodeElementBasic(manager, nodeData);

					// pressure classes have a pressure valve setting
					IEditField pressureValveSettingField = (IEditField)manager.DomainElementField("PressureValveSetting", "InitialSettings");
					pressureValveSettingField.SetValue(newElementID, PressureValveSettingEnum.HGL);

					IEditField controlSettingHead = (IEditField)manager.DomainElementField("ValveHGLType_ValveHGLSetting", "InitialSettings");
					SetNumericValue(controlSettingHead, newElementID, nodeData.ControlSettingHead);

					IEditField initialTransientHydraulicGradeField = (IEditField)manager.DomainElementField("Hammer_IntialTransientHydraulicGradeSetting", "Hammer");
					// The same control head feeds both the steady setting and the initial
					// transient grade, so the two start out equal.
					SetNumericValue(initialTransientHydraulicGradeField, newElementID, nodeData.ControlSettingHead);
				}
				else if (nodeData.VariousValvesType == VariousValvesType.FCV)
				{
					manager = fcvValveManager;
					newElementID = CreateNodeElementBasic(manager, nodeData);

					IEditField controlSettingFlow = (IEditField)manager.DomainElementField("InitialSettings_FlowSetting", "InitialSettings");
					SetNumericValue(controlSettingFlow, newElementID, nodeData.ControlSettingFlow);

					IEditField initialTransientFlowField = (IEditField)manager.DomainElementField("Hammer_InitialTransientFlow", "Hammer");
					SetNumericValue(initialTransientFlowField, newElementID, nodeData.ControlSettingFlow);
				}
				else
				{
					// Any valve type other than PRV, PSV or FCV lands here.
					manager = tcvValveManager;
					newElementID = CreateNodeElementBasic(manager, nodeData);

					IEditField dischargeCoefField = (IEditField)manager.DomainElementField("InitialSettings_TCVDischargeCoefficient", "InitialSettings");
					dischargeCoefField.SetValue(newElementID, (double)nodeData.DischargeCoefficient);

					IEditField coeffTypeField = (IEditField)manager.DomainElementField("TCVCoefficientType", "InitialSettings");
					coeffTypeField.SetValue(newElementID, TCVCoefficientType.EnterDischargeCoefficient);
				}

				IEditField diamField     = (IEditField)manager.DomainElementField("Physical_ValveDiameter",             "Physical");
				IEditField valveSetting  = (IEditField)manager.DomainElementField("ValveSetting",                "InitialSettings");
				IEditField valveStatusField = (IEditField)manager.DomainElementField("ValveInitialTransientStatus",  "Hammer");
				IEditField dischargeCoeff   = (IEditField)manager.DomainElementField("Hammer_ValveDischargeCoefficient",   "Hammer");
				IEditField transientPatternField = (IEditField)manager.DomainElementField("Hammer_OperatingRule",	"Hammer");
				IEditField valveTypeField   = (IEditField)manager.DomainElementField("ValveType",         "Physical");

				SetNumericValue(diamField, newElementID, nodeData.Diameter);
				valveSetting.SetValue(newElementID, nodeData.ValveSetting);
				// The valve setting is written to both the steady setting and the initial
				// transient status.
				valveStatusField.SetValue(newElementID, nodeData.ValveSetting);

				// Minor loss is written only when the data reports one, leaving the field
				// unchanged otherwise.
				if (nodeData.HasMinorLosses)
				{
					IEditField minorLossField = (IEditField)manager.DomainElementField("Physical_CompositeMinorLoss", "Physical");
					SetNumericValue(minorLossField, newElementID, nodeData.MinorLossCoefficient);
				}

				dischargeCoeff.SetValue(newElementID, (double)nodeData.DischargeCoefficient);
				valveTypeField.SetValue(newElementID, nodeData.HammerValveType);

				// A valve-category pattern is built from the operating rule curve; an ID of 0
				// means no pattern was made and the field is left alone.
				int patternID = this.CreatePatternForOperatingRule(nodeData.Label, nodeData.GetOperatingRuleCurve(), PatternCategoryEnum.Valve);
				if (patternID != 0)
					transientPatternField.SetValue(newElementID, patternID);

				// Only characteristic-curve valves get a characteristics curve support element,
				// labelled from the valve label.
				if (nodeData.HammerValveType == HammerValveType.CharacteristicCurveBased)
				{
					int characteristicsCurveID = CreateValveCharacteristicsCurve(nodeData.Label, nodeData.GetValveCharacteristicsCurve());
					IEditField valveCharacteristicsCurveField = (IEditField)manager.DomainElementField("Physical_ValveCharacteristics", "Physical");
					valveCharacteristicsCurveField.SetValue(newElementID, characteristicsCurveID);
				}

				progressIndicator.IncrementStep();
			}
			progressIndicator.EndTask();
		}

		/// <summary>
		/// Creates surge anticipator and surge relief elements; the combined type writes both
		/// groups of fields, each single type only its own group.
		/// </summary>
		private void CreateSAV_SRVNodes(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			progressIndicator.BeginTask(nodeList.Count);
            IDomainElementManager savSrvManager = DomainDataSet.DomainElementManager(SAV_SRV_ELEMENT_TYPE);
            IEditField savSrvTypeField = (IEditField)savSrvManager.DomainElementField("SavSrvType", "Hammer");
            IEditField diameter = (IEditField)savSrvManager.DomainElementField("Hammer_SavDiameter", "Hammer");
            IEditField thresholdPressure = (IEditField)savSrvManager.DomainElementField("Hammer_SavThresholdPressure", "Hammer");
            IEditField savType = (IEditField)savSrvManager.DomainElementField("SavType", "Hammer");
            IEditField timeToOpen = (IEditField)savSrvManager.DomainElementField("Hammer_TimeForSavToOpen", "Hammer");
            IEditField time_Fully_Open = (IEditField)savSrvManager.DomainElementField("Hammer_TimeSavStaysFullyOpen", "Hammer");
            IEditField time_To_Close = (IEditField)savSrvManager.DomainElementField("Hammer_TimeForSavToClose", "Hammer");
            IEditField discharge_Coefficient = (IEditField)savSrvManager.DomainElementField("Hammer_SavDischargeCoefficient", "Hammer");
            IEditField srv_Diam = (IEditField)savSrvManager.DomainElementField("Hammer_SrvDiameter", "Hammer");
            IEditField srvthreshold = (IEditField)savSrvManager.DomainElementField("Hammer_SrvThresholdPressure", "Hammer");
            IEditField srvspring = (IEditField)savSrvManager.DomainElementField("Hammer_SpringConstant", "Hammer");

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.SAV_SRVNodeData nodeData = (NodeDataTypes.SAV_SRVNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(savSrvManager, nodeData);

				savSrvTypeField.SetValue(newElementID, nodeData.SavSrvType);

                if (nodeData.SavSrvType == SAV_SRVTypeEnum.SAV_PLUS_SRV || nodeData.SavSrvType == SAV_SRVTypeEnum.SAV_ONLY)
                {
                    SetNumericValue(diameter, newElementID, nodeData.SAVDiameter);
                    SetNumericValue(thresholdPressure, newElementID, nodeData.SAVThresholdPressure);
                    SetNumericValue(timeToOpen, newElementID, nodeData.SAVTimeToOpenField);
                    SetNumericValue(time_Fully_Open, newElementID, nodeData.SAVTimeHeldOpenField);
                    SetNumericValue(time_To_Close, newElementID, nodeData.SAVTimeToCloseField);
                    SetNumericValue(discharge_Coefficient, newElementID, nodeData.SAVDischargeCoeffField);
                    savType.SetValue(newElementID, nodeData.SAVValveType);
                }

                if (nodeData.SavSrvType == SAV_SRVTypeEnum.SAV_PLUS_SRV || nodeData.SavSrvType == SAV_SRVTypeEnum.SRV_ONLY)
                {
                    SetNumericValue(srv_Diam, newElementID, nodeData.SRVDiameter);
                    SetNumericValue(srvthreshold, newElementID, nodeData.SRVThresholdPressure);
                    SetNumericValue(srvspring, newElementID, nodeData.SRVSpringConstant);
                }

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}

		/// <summary>
		/// Creates simple, differential and variable-area surge tanks on one element type. The
		/// concrete node data class picks the type-specific fields, and orifice, loss, elevation
		/// and report fields are then written for all of them.
		/// </summary>
		private void CreateSurgeTanks(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager surgeTankManager = DomainDataSet.DomainElementManager(SURGE_TANK_ELEMENT_TYPE);
			IEditField baseElevationField = (IEditField)surgeTankManager.DomainElementField("Physical_TankBaseElevation", "Physical");
			IEditField minElevationField = (IEditField)surgeTankManager.DomainElementField("Physical_TankMinimumElevation", "Physical");
			IEditField maxElevationField = (IEditField)surgeTankManager.DomainElementField("Physical_TankMaximumElevation", "Physical");
			IEditField initialElevationField = (IEditField)surgeTankManager.DomainElementField("InitialSettings_TankInitialElevation", "InitialSettings");
			IEditField initialTransientElevationField = (IEditField)surgeTankManager.DomainElementField("Hammer_InitialTransientElevation", "Hammer");
			IEditField diameterField = (IEditField)surgeTankManager.DomainElementField("CircularTankSectionType_TankDiameter", "Physical");
			IEditField reportTimePeriod = (IEditField)surgeTankManager.DomainElementField("Hammer_ReportPeriod", "Hammer");

			// operating range type and tank section type
			IEditField operatingRangleField = (IEditField)surgeTankManager.DomainElementField("OperatingRangeType", "Physical");
			IEditField tankSectionField = (IEditField)surgeTankManager.DomainElementField("TankSection", "Physical");

			IEditField surgeTankTypeField = (IEditField)surgeTankManager.DomainElementField("SurgeTankType", "Hammer");
			IEditField tankOrificeDiamField = (IEditField)surgeTankManager.DomainElementField("Hammer_TankOrificeDiameter", "Hammer");
			IEditField tankRatioOfLossesField = (IEditField)surgeTankManager.DomainElementField("Hammer_SurgeTankRatioOfLosses", "Hammer");
			IEditField tankHeadlossCoeffField = (IEditField)surgeTankManager.DomainElementField("Hammer_SurgeTankHeadlossCoefficient", "Hammer");
			
			// simple tank type fields
			IEditField weirCoefficientField = (IEditField)surgeTankManager.DomainElementField("SimpleType_WeirCoefficient", "Hammer");
			IEditField weirLengthField = (IEditField)surgeTankManager.DomainElementField("SimpleType_WeirLength", "Hammer");
			IEditField hasCheckValveField = (IEditField)surgeTankManager.DomainElementField("SimpleType_HasCheckValve", "Hammer");
			
			// differential tank fields
			IEditField internalRiserDiameterField = (IEditField)surgeTankManager.DomainElementField("DiffentialType_InternalRiserDiameter", "Hammer");
			IEditField externalRiserDiameterField = (IEditField)surgeTankManager.DomainElementField("DifferentialType_DiameterExternalRiser", "Hammer");
			IEditField internalRiserTopElevationField = (IEditField)surgeTankManager.DomainElementField("DiffentialType_InternalRiserTopElevation", "Hammer");
			IEditField junctionElevationField = (IEditField)surgeTankManager.DomainElementField("DiffentialType_JunctionElevation", "Hammer");
			IEditField orifictFromInternalRiserElevationField = (IEditField)surgeTankManager.DomainElementField("DifferentialType_ElevationOrificeFromInternalRiserInTank", "Hammer");
			IEditField elevationTopOfTankBaseField = (IEditField)surgeTankManager.DomainElementField("DifferentialType_ElevationTopOfTankBase", "Hammer");

			// variable area tanks
			IEditField totalActiveVolumeField = (IEditField)surgeTankManager.DomainElementField("VariableAreaTankSectionType_TotalActiveVolume", "Physical");
			((IUnitizedField)totalActiveVolumeField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.CubicFeet);

			// Weir coefficient and length work in metric units in SI projects and in foot-based
			// units otherwise, so the file's values are read in the project's own units.
			if (UnitSystem == HammerUnitSystem.SI)
			{
				((IUnitizedField)weirCoefficientField).WorkingUnitIndex = UnitConversionManager.UnitIndex.CubicMetersPerSecond;
				((IUnitizedField)weirLengthField).WorkingUnitIndex = UnitConversionManager.UnitIndex.Meters;
			}
			else
			{
				((IUnitizedField)weirCoefficientField).WorkingUnitIndex = UnitConversionManager.UnitIndex.CubicFeetPerSecond;
				((IUnitizedField)weirLengthField).WorkingUnitIndex = UnitConversionManager.UnitIndex.Feet;
			}

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.SurgeTankBaseNodeData nodeData = (NodeDataTypes.SurgeTankBaseNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(surgeTankManager, nodeData);
				// Starts as the node elevation; only the variable-area branch replaces it.
				double tankBaseElevation = nodeData.Elevation;

				if (nodeData is NodeDataTypes.SurgeTankNodeData)
				{
					NodeDataTypes.SurgeTankNodeData specificNodeData = (NodeDataTypes.SurgeTankNodeData)nodeData;
					surgeTankTypeField.SetValue(newElementID, SurgeTankTypeEnum.Simple);
					tankSectionField.SetValue(newElementID, TankSectionEnum.Constant_Area_Section);
					operatingRangleField.SetValue(newElementID, OperatingRangeTypeEnum.Unlimited);

					hasCheckValveField.SetValue(newElementID, specificNodeData.HasCheckValve);
					SetNumericValue(weirCoefficientField, newElementID, specificNodeData.WeirCoeff);
					SetNumericValue(diameterField, newElementID, specificNodeData.Diameter);
					// Weir length is fixed at 1, which means 1 meter in SI projects and 1 foot in
					// US ones because of the working units chosen above.
					SetNumericValue(weirLengthField, newElementID, 1);
				}
				else if (nodeData is NodeDataTypes.DifferentialSurgeTankNodeData)
				{
					NodeDataTypes.DifferentialSurgeTankNodeData differentialData = (NodeDataTypes.DifferentialSurgeTankNodeData)nodeData;
					surgeTankTypeField.SetValue(newElementID, SurgeTankTypeEnum.Differential);
					tankSectionField.SetValue(newElementID, TankSectionEnum.Constant_Area_Section);
					operatingRangleField.SetValue(newElementID, OperatingRangeTypeEnum.Unlimited);
					
					SetNumericValue(diameterField, newElementID, differentialData.Diameter);
					SetNumericValue(internalRiserDiameterField, newElementID, differentialData.InternalRiserDiameter);
					SetNumericValue(externalRiserDiameterField, newElementID, differentialData.ExternalRiserDiameter);
					SetNumericValue(internalRiserTopElevationField, newElementID, differentialData.ElevationOfRiserTop);
					SetNumericValue(junctionElevationField, newElementID, differentialData.JunctionElevation);
					SetNumericValue(orifictFromInternalRiserElevationField, newElementID, differentialData.OrificeElevation);
					SetNumericValue(elevationTopOfTankBaseField, newElementID, differentialData.ElevationOfBaseTop);
				}
				else if (nodeData is NodeDataTypes.VariableAreaSurgeTank)
				{
					NodeDataTypes.VariableAreaSurgeTank varAreaData = (NodeDataTypes.VariableAreaSurgeTank)nodeData;
					tankSectionField.SetValue(newElementID, TankSectionEnum.Variable_Area_Section);
					SetNumericValue(totalActiveVolumeField, newElementID, varAreaData.TotalTankVolume);

					ICollectionField geometryCurveField = (ICollectionField)surgeTankManager.DomainElementField("DepthRatioVolumeRatioCurve", "Physical");

					ICollectionFieldListManager geometryCurveCollectionMgr = geometryCurveField.GetEmptyCollectionFieldListManager();
					IEditField depthRatioField = (IEditField)geometryCurveCollectionMgr.Field("DepthRatioVolumeRatioCurve_DepthRatio");
					((IUnitizedField)depthRatioField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.UnitlessPercent);

					IEditField volumeRatioField = (IEditField)geometryCurveCollectionMgr.Field("DepthRatioVolumeRatioCurve_VolumeRatio");
					((IUnitizedField)volumeRatioField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.UnitlessPercent);


					// For variable-area tanks the tank bottom, not the node elevation, becomes the
					// base and minimum elevation.
					tankBaseElevation = varAreaData.ElevationOfBottomOfTank;

					HammerTableEntry[] tankTable = varAreaData.GetTankGeometryCurve();
					for (int k = 0; k < tankTable.Length; k++)
					{
						// Rows with a NaN value are dropped; kept ratios are rounded to six
						// decimals and read as percentages, e.g. 12.3456789 is stored as
						// 12.345679.
						if (!float.IsNaN(tankTable[k].X) && !float.IsNaN(tankTable[k].Y))
						{
							int nextRecordIndex = geometryCurveCollectionMgr.Add();
							depthRatioField.SetValue(nextRecordIndex, Math.Round((double)tankTable[k].X, 6));
							volumeRatioField.SetValue(nextRecordIndex, Math.Round((double)tankTable[k].Y, 6));
						}
					}

					((IEditField)geometryCurveField).SetValue(newElementID, geometryCurveCollectionMgr);
				}

				SetNumericValue(tankOrificeDiamField, newElementID, nodeData.OrificeDiameter);
				SetNumericValue(tankRatioOfLossesField, newElementID, nodeData.RatioOfLosses);
				SetNumericValue(tankHeadlossCoeffField, newElementID, nodeData.HeadlossCoefficient);

				// Base and minimum elevation take the same value, and the initial water level
				// seeds both the steady and the transient initial elevation.
				SetNumericValue(baseElevationField, newElementID, tankBaseElevation);
				SetNumericValue(minElevationField, newElementID, tankBaseElevation);
				SetNumericValue(initialElevationField, newElementID, nodeData.InitialWaterElevation);
				SetNumericValue(initialTransientElevationField, newElementID, nodeData.InitialWaterElevation);
				SetNumericValue(maxElevationField, newElementID, nodeData.ElevationOfTopOfTank);

				if (!float.IsNaN(nodeData.ReportPeriod))
					reportTimePeriod.SetValue(newElementID, (int)nodeData.ReportPeriod);

				progressIndicator.IncrementStep();
			}
			progressIndicator.EndTask();
		}

		/// <summary>
		/// Gas vessels get their inlet, loss, gas law, bladder, volume and preset pressure fields
		/// written straight from the node data.
		/// </summary>
		private void CreateGasVessels(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager gasVesselManager = DomainDataSet.DomainElementManager(GAS_VESSEL_ELEMENT_TYPE);
			IEditField initialGasVolumeField = (IEditField)gasVesselManager.DomainElementField("Hammer_InitialVolumeOfGas", "Hammer");
			IEditField inletDiamField = (IEditField)gasVesselManager.DomainElementField("Hammer_TankInletOrificeDiameter", "Hammer");
			IEditField ratioOfLossesField = (IEditField)gasVesselManager.DomainElementField("Hammer_HydroTankPneumRatioOfLosses", "Hammer");
			IEditField gasLawExponentField = (IEditField)gasVesselManager.DomainElementField("Hammer_GasLawExponent", "Hammer");
			IEditField gasPresetPressureField = (IEditField)gasVesselManager.DomainElementField("Hammer_GasPresetPressure", "Hammer");
			IEditField hasBladderField = (IEditField)gasVesselManager.DomainElementField("Hammer_HasBladder", "Hammer");
			IEditField reportTimePeriod = (IEditField)gasVesselManager.DomainElementField("Hammer_ReportPeriod", "Hammer");
			IEditField inflowCoeffField = (IEditField)gasVesselManager.DomainElementField("Physical_InflowMinorLossCoefficient", "Physical");
			IEditField tankVolumeField = (IEditField)gasVesselManager.DomainElementField("Physical_HydropneumaticTankVolume", "Physical");

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.GasVesselNodeData nodeData = (NodeDataTypes.GasVesselNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(gasVesselManager, nodeData);

				SetNumericValue(inletDiamField, newElementID, nodeData.InletDiameter);
				SetNumericValue(ratioOfLossesField, newElementID, nodeData.RatioOfLosses);
				SetNumericValue(gasLawExponentField, newElementID, nodeData.GasLawExponent);
				SetNumericValue(inflowCoeffField, newElementID, nodeData.MinorLossCoefficient);
				hasBladderField.SetValue(newElementID, nodeData.HasBladder);
				SetNumericValue(tankVolumeField, newElementID, nodeData.TankVolume);

				SetNumericValue(gasPresetPressureField, newElementID, nodeData.GasPresetPressure);
				SetNumericValue(initialGasVolumeField, newElementID, nodeData.InitialVolumeOfGas);

				if (!float.IsNaN(nodeData.ReportPeriod))
					reportTimePeriod.SetValue(newElementID, (int)nodeData.ReportPeriod);

				progressIndicator.IncrementStep();
			}
			progressIndicator.EndTask();
		}

		/// <summary>
		/// Rupture disks store threshold pressure, pressure drop and flow, skipping any that are
		/// NaN.
		/// </summary>
		private void CreateRuptureDisks(ArrayList nodeList, IProgressIndicator progressIndicator)
		{
			progressIndicator.BeginTask(nodeList.Count);
			IDomainElementManager ruptureDiskManager = DomainDataSet.DomainElementManager(RUPTURE_DISK_ELEMENT_TYPE);
			IEditField thresholdField = (IEditField)ruptureDiskManager.DomainElementField("Hammer_RuptureDiskPressureThreshold", "Hammer");
			IEditField initDPField = (IEditField)ruptureDiskManager.DomainElementField("Hammer_OrificePressureDrop", "Hammer");
			IEditField initFlowField = (IEditField)ruptureDiskManager.DomainElementField("Hammer_OrificeFlow", "Hammer");

			for (int i = 0; i < nodeList.Count; i++)
			{
				NodeDataTypes.RuptureDiskNodeData nodeData = (NodeDataTypes.RuptureDiskNodeData)nodeList[i];
				int newElementID = CreateNodeElementBasic(ruptureDiskManager, nodeData);

				SetNumericValue(thresholdField, newElementID, nodeData.ThresholdPressure);
				SetNumericValue(initDPField, newElementID, nodeData.PressureDrop);
				SetNumericValue(initFlowField, newElementID, nodeData.Flow);

				progressIndicator.IncrementStep();
			}

			progressIndicator.EndTask();
		}


		// utils

		private int CreateNodeElementBasic(IDomainElementManager elementManager, HammerNodeData nodeData)
		{
			// Uses the node's own label; the three-argument overload is called directly only for
			// the reservoir built in CreatePumpAtReservoirNodes.
			return CreateNodeElementBasic(elementManager, nodeData, nodeData.Label);
		}

		/// <summary>
		/// Adds an element and writes the fields every node shares: label, active flag, notes,
		/// point geometry and elevation. It then caches the ID and data under the label for pipe
		/// lookup (a repeated label throws ArgumentException from Hashtable.Add) and, for directed
		/// node types, records the element type so post-processing can set the downstream link.
		/// Type-specific creators write their fields after this returns and may overwrite the
		/// elevation.
		/// </summary>
		private int CreateNodeElementBasic(IDomainElementManager elementManager, HammerNodeData nodeData, String label)
		{
			int newElementID = elementManager.Add();
			SetElementLabelAndMakeActive(elementManager, newElementID, label);

			IEditField notesField = (IEditField)elementManager.ModelingElementField("Notes");
			notesField.SetValue(newElementID, nodeData.Description);

			IGeometryPointField geometryField = (IGeometryPointField)elementManager.DomainElementField("HMIGeometry", "HmiDataSetGeometry");
			geometryField.SetPoint(newElementID, nodeData.Location);

			IEditField elevationField = (IEditField)elementManager.DomainElementField("Physical_NodeElevation", "Physical");
			SetNumericValue(elevationField, newElementID, nodeData.Elevation);

			// cache the label of the node and associated ID in case it is needed for a later effect
			CacheNodeDataForConnectivity(newElementID, nodeData, label);

			// check if node is a "directed" node that needs to know the downstream pipe ID later
			if (nodeData.IsDirectedNodeType)
				m_DirectedNodeIDToInfoMap.Add(newElementID, new HammerDirectionalNodeConnectivityData(newElementID, elementManager.DomainElementType().Id, nodeData));

			return newElementID;
		}

		#endregion

		#region pump definition

		/// <summary>
		/// Builds one pump definition support element with head-curve type and time-based
		/// efficiency, adding inertia, full speed and efficiency, specific speed and reverse spin
		/// only when the node data's class or interface carries them. The curve is written last and
		/// the new ID is returned for the pump's definition field.
		/// </summary>
		private int CreatePumpDefinition(String pumpLabel, NodeDataTypes.PumpNodeDataBase nodeData)
		{
			ISupportElementManager pumpDefinitionMgr = DomainDataSet.SupportElementManager(PUMP_DEFINITION_ELEMENT_TYPE);
			int newPumpDefID = pumpDefinitionMgr.Add();
			IEditField newLabelField = (IEditField)pumpDefinitionMgr.ModelingElementField("Label");
			String labelForPumpDef = TextManager.Current["hdi.NewPumpDefinitionLabel", pumpLabel];
			newLabelField.SetValue(newPumpDefID, labelForPumpDef);

			IEditField definitionType = (IEditField)pumpDefinitionMgr.SupportElementField("PumpDefinitionType");
			definitionType.SetValue(newPumpDefID, PumpDefinitionTypeEnum.IdaHammerHead);

			
			IEditField pumpEfficiencyType = (IEditField)pumpDefinitionMgr.SupportElementField("PumpEfficiencyType");
			pumpEfficiencyType.SetValue(newPumpDefID, PumpEfficiencyTypeEnum.TimeBased);

			
			if (nodeData is IHammerAdvancedPumpNodeData)
			{
				IHammerAdvancedPumpNodeData advancedPumpNode = (IHammerAdvancedPumpNodeData)nodeData;
				IEditField inertiaField = (IEditField)pumpDefinitionMgr.SupportElementField("IdahoPumpDefinition_PumpAndMotorInertia");
				SetNumericValue(inertiaField, newPumpDefID, advancedPumpNode.InertiaOfPump);
				
				IEditField speedField = (IEditField)pumpDefinitionMgr.SupportElementField("IdahoPumpDefinition_FullSpeed");
				SetNumericValue(speedField, newPumpDefID, advancedPumpNode.FullRotationalSpeed);
				
				IEditField pumpEfficiencyField = (IEditField)pumpDefinitionMgr.SupportElementField("ConstantEfficiencyType_PumpEfficiency");
				SetNumericValue(pumpEfficiencyField, newPumpDefID, advancedPumpNode.PercentEfficiency);
			}

			if (nodeData is IHammerPumpWithSpecificSpeed)
			{
				IEditField specificSpeedField = (IEditField)pumpDefinitionMgr.SupportElementField("IdahoPumpDefinition_SpecificSpeed");
				// Specific speed is stored as mapped by DeterminePumpUSSpecificSpeed, which loads
				// the speed tables on its first read in an SI project.
				int specificSpeedIndex = DeterminePumpUSSpecificSpeed(((IHammerPumpWithSpecificSpeed)nodeData).SpecificSpeed);
				specificSpeedField.SetValue(newPumpDefID, specificSpeedIndex);
			}

			if (nodeData is NodeDataTypes.PumpShutAfterDelayNodeData)
			{
				// see if pump can reverse
				IEditField reverseSpinField = (IEditField)pumpDefinitionMgr.SupportElementField("IdahoPumpDefinition_ReverseSpinAllowed");
				reverseSpinField.SetValue(newPumpDefID, ((NodeDataTypes.PumpShutAfterDelayNodeData)nodeData).AllowReverseSpin);
			}

			// create pump definition curve
			CreatePumpCurve(pumpDefinitionMgr, newPumpDefID, nodeData.GetPumpCurve());

			return newPumpDefID;
		}

		/// <summary>
		/// Writes discharge/head pairs into a fresh collection, dropping any row where either value
		/// is NaN, and assigns the whole collection to the definition in one set.
		/// </summary>
		private void CreatePumpCurve(ISupportElementManager pumpDefinitionMgr, int pumpDefID, HammerTableEntry[] pumpCurve)
		{
			ICollectionField pumpCurveCollectionField = (ICollectionField)pumpDefinitionMgr.SupportElementField("PumpCurve");
			ICollectionFieldListManager curveListManager = pumpCurveCollectionField.GetEmptyCollectionFieldListManager();
			IEditField dischargeField = (IEditField)curveListManager.Field("PumpCurve_Discharge");
			IEditField headField = (IEditField)curveListManager.Field("PumpCurve_Head");

			for (int i = 0; i < pumpCurve.Length; i++)
			{
				if (!float.IsNaN(pumpCurve[i].X) && !float.IsNaN(pumpCurve[i].Y))
				{
					int newRowID = curveListManager.Add();
					dischargeField.SetValue(newRowID, pumpCurve[i].X);
					headField.SetValue(newRowID, pumpCurve[i].Y);
				}
			}
			((IEditField)pumpCurveCollectionField).SetValue(pumpDefID, curveListManager);
		}

		#endregion

		#region Patterns

		/// <summary>
		/// Returns 0 when the curve is empty or holds one entry with NaN Y, and callers then skip
		/// their pattern field. Otherwise the first entry's Y becomes the starting value (gate
		/// opening percent for turbines, relative closure percent for valves, a multiplier for
		/// pumps) and its X is unused; later entries become time/value rows with times in seconds.
		/// A valve curve (0,100), (5,50), (10,0) starts at 100 with rows (5,50) and (10,0).
		/// </summary>
		private int CreatePatternForOperatingRule(String patternLabel, HammerTableEntry[] patternCurve, PatternCategoryEnum patternCategory)
		{
			if (patternCurve.Length == 0 || (patternCurve.Length == 1 && Double.IsNaN(patternCurve[0].Y)))
				return 0;

			ISupportElementManager patternMgr = DomainDataSet.SupportElementManager(PATTERN_ELEMENT_TYPE);
			int newPatternID = patternMgr.Add();
			IEditField newLabelField = (IEditField)patternMgr.ModelingElementField("Label");
			String labelForPumpDef = TextManager.Current["hdi.NewPatternOperatingRuleCurveLabel", patternLabel];
			newLabelField.SetValue(newPatternID, labelForPumpDef);

			IEditField patCategoryField = (IEditField)patternMgr.SupportElementField("PatternCategory");
			patCategoryField.SetValue(newPatternID, patternCategory);
			IEditField patFormatField = (IEditField)patternMgr.SupportElementField("PatternFormat");
			patFormatField.SetValue(newPatternID, PatternFormatEnum.TimeRelativeValue);

			if (patternCurve.Length > 0)
			{
				if (patternCategory == PatternCategoryEnum.Turbine)
				{
					IEditField patternTurbineStartingOpeningField = (IEditField)patternMgr.SupportElementField("IdahoPattern_PatternStartingGateOpening");
					((IUnitizedField)patternTurbineStartingOpeningField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.UnitlessPercent);
					SetNumericValue(patternTurbineStartingOpeningField, newPatternID, patternCurve[0].Y);
				}
				else if (patternCategory == PatternCategoryEnum.Valve)
				{
					IEditField patternStartingValveRelativeClosure = (IEditField)patternMgr.SupportElementField("IdahoPattern_PatternStartingRelativeClosure");
					((IUnitizedField)patternStartingValveRelativeClosure).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.UnitlessPercent);
					SetNumericValue(patternStartingValveRelativeClosure, newPatternID, patternCurve[0].Y);
				}
				else
				{
					IEditField patternPumpStartingMultiplierField = (IEditField)patternMgr.SupportElementField("IdahoPattern_PatternStartingMultiplier");
					SetNumericValue(patternPumpStartingMultiplierField, newPatternID, patternCurve[0].Y);
				}
			}

			IField timeField, multiplierField;
			ICollectionFieldListManager patternCurveCollection;
			ICollectionField patternCollectionField = GetOperatingRulePatternFields(patternMgr, patternCategory, out patternCurveCollection, out timeField, out multiplierField);

			// Starts at 1 because entry 0 was consumed as the starting value; rows with a NaN
			// value are dropped.
			for (int i = 1; i < patternCurve.Length; i++)
			{
				if (!float.IsNaN(patternCurve[i].X) && !float.IsNaN(patternCurve[i].Y))
				{
					int newRowID = patternCurveCollection.Add();
					((IEditField)timeField).SetValue(newRowID, patternCurve[i].X);
					((IEditField)multiplierField).SetValue(newRowID, patternCurve[i].Y);
				}
			}

			((IEditField)patternCollectionField).SetValue(newPatternID, patternCurveCollection);

			return newPatternID;
		}

		/// <summary>
		/// Returns the collection field for the category and, through the out parameters, a fresh
		/// list manager with its time and value fields. Valve and pump categories have their own
		/// curves; turbine and any other category use the turbine curve. Only the time field's
		/// working unit is set here.
		/// </summary>
		private ICollectionField GetOperatingRulePatternFields(ISupportElementManager patternMgr, PatternCategoryEnum patternCategory, out ICollectionFieldListManager patternCurveCollection, out IField timeField, out IField multiplierField)
		{
			ICollectionField patternCurveField = null;

			switch (patternCategory)
			{
				case PatternCategoryEnum.Valve:
					patternCurveField = (ICollectionField)patternMgr.SupportElementField("TransientValveCurve");
					patternCurveCollection = patternCurveField.GetEmptyCollectionFieldListManager();
					timeField = (IEditField)patternCurveCollection.Field("TransientValveCurve_TimeFromStart");
					multiplierField = (IEditField)patternCurveCollection.Field("TransientValveCurve_RelativeClosure");
					break;
				case PatternCategoryEnum.Pump:
					patternCurveField = (ICollectionField)patternMgr.SupportElementField("TransientPumpCurve");
					patternCurveCollection = patternCurveField.GetEmptyCollectionFieldListManager();
					timeField = (IEditField)patternCurveCollection.Field("TransientPumpCurve_TimeFromStart");
					multiplierField = (IEditField)patternCurveCollection.Field("TransientPumpCurve_RelativeSpeedMultiplier");
					break;
				default:
					patternCurveField = (ICollectionField)patternMgr.SupportElementField("TransientTurbineCurve");
					patternCurveCollection = patternCurveField.GetEmptyCollectionFieldListManager();
					timeField = (IEditField)patternCurveCollection.Field("TransientTurbineCurve_TimeFromStart");
					multiplierField = (IEditField)patternCurveCollection.Field("TransientTurbineCurve_GateOpeningPercent");
					break;
			}

			((IUnitizedField)timeField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.Seconds);
			return patternCurveField;
		}

		private int CreateGPVCurve(String gpvLabel, HammerTableEntry[] gpvCurve)
		{
			ISupportElementManager patternMgr = DomainDataSet.SupportElementManager(GPV_CURVE_ELEMENT_TYPE);
			int newPatternID = patternMgr.Add();
			IEditField newLabelField = (IEditField)patternMgr.ModelingElementField("Label");
			String labelForPumpDef = TextManager.Current["hdi.NewGPVCurveLabel", gpvLabel];
			newLabelField.SetValue(newPatternID, labelForPumpDef);

			ICollectionField gpvCurveField = (ICollectionField)patternMgr.SupportElementField("GpvHeadlossFlowCurve");
			ICollectionFieldListManager gpvCurveCollection = gpvCurveField.GetEmptyCollectionFieldListManager();
			IEditField flowField = (IEditField)gpvCurveCollection.Field("GpvHeadlossFlowCurve_GpvFlow");
			IEditField headlossField = (IEditField)gpvCurveCollection.Field("GpvHeadlossFlowCurve_GpvHeadloss");

			for (int i = 0; i < gpvCurve.Length; i++)
			{
				if (!float.IsNaN(gpvCurve[i].X) && !float.IsNaN(gpvCurve[i].Y))
				{
					int newRowID = gpvCurveCollection.Add();
					flowField.SetValue(newRowID, gpvCurve[i].X);
					headlossField.SetValue(newRowID, gpvCurve[i].Y);
				}
			}
			((IEditField)gpvCurveField).SetValue(newPatternID, gpvCurveCollection);
			return newPatternID;
		}

		/// <summary>
		/// Stores relative closure and relative area pairs as percentages, skipping rows with a NaN
		/// value, and returns the new curve's ID.
		/// </summary>
		private int CreateValveCharacteristicsCurve(String valveLabel, HammerTableEntry[] valveCurve)
		{
			ISupportElementManager patternMgr = DomainDataSet.SupportElementManager(VALVE_CHARACTERISTICS_CURVE_ELEMENT_TYPE);
			int newPatternID = patternMgr.Add();
			IEditField newLabelField = (IEditField)patternMgr.ModelingElementField("Label");
			String labelForPumpDef = TextManager.Current["hdi.NewValveCharacteristicsCurveLabel", valveLabel];
			newLabelField.SetValue(newPatternID, labelForPumpDef);

			// write data to these fields for input and output properties
			ICollectionField valveCurveField = (ICollectionField)patternMgr.SupportElementField("ValveCharacteristicCurve");
			ICollectionFieldListManager characteristicCurveCollection = valveCurveField.GetEmptyCollectionFieldListManager();
			IEditField relativeClosureField = (IEditField)characteristicCurveCollection.Field("ValveCharacteristicCurve_RelativeClosure");
			((IUnitizedField)relativeClosureField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.UnitlessPercent);

			IEditField relativeAreaField = (IEditField)characteristicCurveCollection.Field("ValveCharacteristicCurve_RelativeArea");
			((IUnitizedField)relativeAreaField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.UnitlessPercent);


			for (int i = 0; i < valveCurve.Length; i++)
			{
				if (!float.IsNaN(valveCurve[i].X) && !float.IsNaN(valveCurve[i].Y))
				{
					int newRowID = characteristicCurveCollection.Add();
					relativeClosureField.SetValue(newRowID, (double)valveCurve[i].X);
					relativeAreaField.SetValue(newRowID, (double)valveCurve[i].Y);
				}
			}
			((IEditField)valveCurveField).SetValue(newPatternID, characteristicCurveCollection);
			return newPatternID;
		}

		#endregion

		/// <summary>
		/// Every created node and pipe passes through here, so each imported element starts with
		/// its label set and marked active in the topology.
		/// </summary>
		private void SetElementLabelAndMakeActive(IDomainElementManager elementManager, int elementID, String label)
		{
			IEditField labelField = (IEditField)elementManager.ModelingElementField("Label");
			labelField.SetValue(elementID, label);

			IEditField hmiActiveTopologyIsActiveField = (IEditField)elementManager.DomainElementField("HMIActiveTopologyIsActive", "HMIActiveTopology");
			hmiActiveTopologyIsActiveField.SetValue(elementID, true);
		}

		/// <summary>
		/// Queued pipes wait until the next CreatePipes call builds them.
		/// </summary>
		private void QueuePipeToBeAdded(HammerPipeData pipeData)
		{
			m_PipeCreationQueue.Add(pipeData);
		}

		/// <summary>
		/// Kept for the whole import and read by UpdateCreatedShortPipesForPumpAtReservoirTypes;
		/// unlike the pipe queue it is never cleared.
		/// </summary>
		private void QueuePumpCreatedForPumpAtReservoir(PumpAtReservoirData data)
		{
			m_PumpAtReservoirQueue.Add(data);
		}

		private void CacheNodeDataForConnectivity(int elementID, HammerNodeData nodeData, String label)
		{
			m_NodeLabelToNodeInfoMap.Add(label, new HammerNodeConnectivityData(elementID, nodeData));
		}

		/// <summary>
		/// Returns null for an unknown label, since a Hashtable indexer yields null for a missing
		/// key; CreatePipesImpl relies on that to skip such pipes.
		/// </summary>
		private HammerNodeConnectivityData LookupNodeConnectivityData(String nodeLabel)
		{
			return m_NodeLabelToNodeInfoMap[nodeLabel] as HammerNodeConnectivityData;
		}

		/// <summary>
		/// Runs once for each end of each created pipe and updates whichever side maps hold that
		/// end node: directed nodes and wye check valves learn the attached pipe, deferred-demand
		/// consumption nodes fold in the pipe's initial flow, and reservoirs without a level take
		/// the pipe head at that end. A node found in several maps is updated in each.
		/// </summary>
		private void PostProcessForPipe(HammerNodeConnectivityData linkEndNode, bool isStartNode, int pipeID, HammerPipeData pipeData)
		{
			// field to be updated for pumps, SRVs, valves, and air valves since the downstream pipe ID is required
			if (m_DirectedNodeIDToInfoMap.Contains(linkEndNode.ElementID))
			{
				HammerDirectionalNodeConnectivityData directionalNodeInfo = (HammerDirectionalNodeConnectivityData)m_DirectedNodeIDToInfoMap[linkEndNode.ElementID];
				directionalNodeInfo.SetAttachedPipe(pipeID, pipeData.Label);
			}

			// field to be updated for check valves that are attached to pipes instead of at-wyes
			if (m_CheckAtWyeNodeIDToInfoMap.Contains(linkEndNode.ElementID))
			{
				CheckValveAtWyeReferencedPipeData checkInfo = (CheckValveAtWyeReferencedPipeData)m_CheckAtWyeNodeIDToInfoMap[linkEndNode.ElementID];
				checkInfo.SetAttachedPipe(pipeID, pipeData.Label);
			}

			// adjust the consumption node demand based on the flow from the attached pipes
			if (m_ConsumptionNodeIdToConsumptionDataMap.Contains(linkEndNode.ElementID))
			{
				NodeDataTypes.ConsumptionNodeData consumptionNode = (NodeDataTypes.ConsumptionNodeData)m_ConsumptionNodeIdToConsumptionDataMap[linkEndNode.ElementID];
				// A pipe starting at the node passes its flow negated and a pipe ending there
				// passes it unchanged, e.g. an initial flow of 3 gives -3 at the start node and 3
				// at the stop node.
				float flowMagnitude;
				if (isStartNode)	// correct magnitude and correct sign if necessary
					flowMagnitude = -pipeData.InitFlow;
				else				// just switch the sign
					flowMagnitude = pipeData.InitFlow;
				consumptionNode.AdjustDemandForPipeFlow(flowMagnitude);
			}

			// adjust the reservoir elevation based on the pipe HGL
			if (m_ReservoirNodeIDMap.Contains(linkEndNode.ElementID))
			{
				// The reservoir's elevation is rewritten for every attached pipe, so the last pipe
				// processed decides it; the head is written as read, without
				// SetCorrectedHeadValue.
				double pipeHGL;
				if (isStartNode)
					pipeHGL = pipeData.HeadAtStartNode;
				else
					pipeHGL = pipeData.HeadAtStopNode;

				IDomainElementManager reservoirManager = DomainDataSet.DomainElementManager(RESERVOIR_ELEMENT_TYPE);
				IEditField elevationField = (IEditField)reservoirManager.DomainElementField("Physical_NodeElevation", "Physical");
				SetNumericValue(elevationField, linkEndNode.ElementID, pipeHGL);
			}
		}

		/// <summary>
		/// NaN stands for a value the file did not supply, so it leaves the field at its current
		/// value instead of being written. Float arguments widen to double, and float NaN stays
		/// NaN.
		/// </summary>
		private void SetNumericValue(IEditField field, int elementID, double value)
		{
			if (!Double.IsNaN(value))
				field.SetValue(elementID, value);
		}

		/// <summary>
		/// In SI projects the value is divided by the float 3.28084 and the result converted from
		/// meters to feet before being written; in US projects it is written unchanged.
		/// </summary>
		private void SetCorrectedHeadValue(IEditField field, int elementID, double valueInFeet)
		{
			double actualUnitValue = valueInFeet;
			if (this.UnitSystem == HammerUnitSystem.SI)
			{
				// account for the fact that node elevation was really Meters, but the source value was
				// calculated as if they were feet and is therefore a misinterpretation of the value
				double feetEquivalent = valueInFeet / 3.28084f;
				actualUnitValue = Unit.Feet.ConvertFrom(feetEquivalent, Unit.Meters);
			}

			SetNumericValue(field, elementID, actualUnitValue);
		}

		/// <summary>
		/// Inverts the ID-to-label dictionaries returned by the label fields into label-to-ID maps.
		/// Node labels from two sources share one map and the second source overwrites the first on
		/// a shared label; within one source a later duplicate label overwrites an earlier one in
		/// enumeration order.
		/// </summary>
		private void GetLabelToIDMap(out IDictionary nodeLabelToIdMap, out IDictionary pipeLabelToIdMap)
		{
			IField nodeLabelField     = DomainDataSet.FieldManager.ModelingElementField("Label", ModelingElementType.Node, 50);
			IField nodeLabelField2    = DomainDataSet.FieldManager.ModelingElementField("Label", ModelingElementType.Node, 57);
			IDictionary nodeLabels    = nodeLabelField.GetValues();
			IDictionary nodeLabelIDs  = nodeLabelField2.GetValues();

			nodeLabelToIdMap = new Hashtable(nodeLabels.Count + nodeLabelIDs.Count);

			IDictionaryEnumerator enumerator = nodeLabels.GetEnumerator();
			while (enumerator.MoveNext())
				nodeLabelToIdMap[enumerator.Value] = enumerator.Key;

			enumerator = nodeLabelIDs.GetEnumerator();
			while (enumerator.MoveNext())
				nodeLabelToIdMap[enumerator.Value] = enumerator.Key;


			IField pipeLabelField = DomainDataSet.FieldManager.ModelingElementField("Label", ModelingElementType.Node, 21);
			IDictionary pipeLabelIDs = pipeLabelField.GetValues();

			pipeLabelToIdMap = new Hashtable(pipeLabelIDs.Count);

			enumerator = pipeLabelIDs.GetEnumerator();
			while (enumerator.MoveNext())
				pipeLabelToIdMap[enumerator.Value] = enumerator.Key;
		}

		// return sorted array of time in steps
		private int[] ConvertReportTimeDictionaryToSortedArray(IDictionary reportTimesMap)
		{
			// Only the dictionary keys are used, and they must be boxed ints; the values are
			// ignored. Keys 300, 100, 200 give the array 100, 200, 300.
			int[] reportTimeArr = new int[reportTimesMap.Count];
			IDictionaryEnumerator enumerator = reportTimesMap.GetEnumerator();
			int nextWriteIndex = 0;
			while (enumerator.MoveNext())
				reportTimeArr[nextWriteIndex++] = (int)enumerator.Key;

			Array.Sort(reportTimeArr);

			return reportTimeArr;
		}

		/// <summary>
		/// Writes each directed node's downstream pipe ID through the manager of the element type
		/// recorded at node creation, since directed nodes span several element types.
		/// </summary>
		private void UpdateDirectionalNodes()
		{
			IDictionaryEnumerator enumerator = m_DirectedNodeIDToInfoMap.GetEnumerator();

			while (enumerator.MoveNext())
			{
				HammerDirectionalNodeConnectivityData nodeData = (HammerDirectionalNodeConnectivityData)enumerator.Value;

				// if the downstream link ID is not > 0, then no pipe was attached to this node
				if (nodeData.DownstreamPipeID > 0)
				{
					IDomainElementManager elementMgr = DomainDataSet.DomainElementManager(nodeData.DomainElementType);
					IEditField downstreamLinkField = (IEditField)elementMgr.DomainElementField("HMITopologyDownstreamLinkID", "HMIDataSetTopology");
					downstreamLinkField.SetValue(nodeData.ElementID, nodeData.DownstreamPipeID);
				}
			}
		}


		/// <summary>
		/// Sets the pipe-with-check field on each wye check valve that received a positive pipe ID
		/// during pipe creation.
		/// </summary>
		private void UpdateCheckValveNodes()
		{
			IDictionaryEnumerator enumerator = m_CheckAtWyeNodeIDToInfoMap.GetEnumerator();
			while (enumerator.MoveNext())
			{
				CheckValveAtWyeReferencedPipeData checkValveInfo = (CheckValveAtWyeReferencedPipeData)enumerator.Value;
				if (checkValveInfo.PipeWithCheckDomainID > 0)
				{
					IDomainElementManager checkValveManager = DomainDataSet.DomainElementManager(CHECK_VALVE_ELEMENT_TYPE);
					IEditField pipeWithCheckField = (IEditField)checkValveManager.DomainElementField("Physical_CheckValvePipeWithWye", "Physical");
					pipeWithCheckField.SetValue(checkValveInfo.CheckValveDomainID, checkValveInfo.PipeWithCheckDomainID);
				}
			}
		}

		/// <summary>
		/// Adds one demand row in the active Demand alternative for each consumption node whose
		/// demand was NaN at creation, using the demand as PostProcessForPipe left it. If that
		/// demand is still NaN the row is added but its base flow stays unset.
		/// </summary>
		private void UpdateConsumptionNodes()
		{
			IScenario scenarioDataElement = (IScenario)DomainDataSet.ScenarioManager.Element(DomainDataSet.ScenarioManager.ActiveScenarioID);
			int demandAlternativeID = scenarioDataElement.AlternativeID("Demand");
			IDomainElementManager nodeManager = DomainDataSet.DomainElementManager(JUNCTION_ELEMENT_TYPE);
			ICrossElementFieldListManager consumptionDataMgr = nodeManager.CrossElementFieldListManager("DemandCollection", "Demand", demandAlternativeID, new SortContextCollection(), new FilterContextCollection());
			IEditField consumptionDataField = (IEditField)consumptionDataMgr.Field("DemandCollection_BaseFlow");

			IDictionaryEnumerator enumerator = m_ConsumptionNodeIdToConsumptionDataMap.GetEnumerator();
			while (enumerator.MoveNext())
			{
				DictionaryEntry pairing = (DictionaryEntry)enumerator.Current;
				NodeDataTypes.ConsumptionNodeData consumptionData = (NodeDataTypes.ConsumptionNodeData)pairing.Value;
				// The manager is pointed at the node before Add so the new row belongs to that
				// node.
				consumptionDataMgr.ActiveElementID = (int)pairing.Key;
				int rowToEdit = consumptionDataMgr.Add();

				double consumptionDataBaseFlow = consumptionData.Demand;
				SetNumericValue(consumptionDataField, rowToEdit, consumptionDataBaseFlow);
			}
		}

		/// <summary>
		/// For each pump-at-reservoir pump, copies the initial flow of the pump's downstream pipe
		/// onto its short pipe, in cubic feet per second, flipping the sign when that pipe does not
		/// start at the pump. The short pipe's label must be in the pipe label map, which holds
		/// once CreatePipes has built it.
		/// </summary>
		private void UpdateCreatedShortPipesForPumpAtReservoirTypes()
		{
			IDomainElementManager pumpManager = DomainDataSet.DomainElementManager(PUMP_ELEMENT_TYPE);
			IField downstreamField = pumpManager.DomainElementField("HMITopologyDownstreamLinkID", "HMIDataSetTopology");

			IDomainElementManager pipeManager = DomainDataSet.DomainElementManager(PIPE_ELEMENT_TYPE);
			IField pipeStartNodeField = pipeManager.DomainElementField("HMITopologyStartNodeID", "HMIDataSetTopology");

			IUnitizedField flowField = (IUnitizedField)pipeManager.DomainElementField("Hammer_InitialFlow", "Hammer");
			// The working unit is set on this one field instance before the loop, so flows are
			// read and written back in the same unit with no conversion between.
			flowField.WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.CFS);
			for (int i = 0; i < m_PumpAtReservoirQueue.Count; i++)
			{
				PumpAtReservoirData data = (PumpAtReservoirData)m_PumpAtReservoirQueue[i];

				// find the downstream pipe ID
				object downstreamObj = downstreamField.GetValue(data.PumpID);
				// A null link means no downstream pipe was recorded for this pump, and it is
				// skipped.
				if (downstreamObj != null)
				{
					int downstreamID = (int)downstreamObj;

					// find the flow on that pipe
					double flow = flowField.GetDoubleValue(downstreamID);

					// determine if the flow relative to the pump is positive or negative (we want to display the flow on the pipe relative to the value at the Pump/Reservoir interface)
					int startNodeID = (int)pipeStartNodeField.GetValue(downstreamID);
					// if the start node doesn't contain the pump ID, then multiply the downstream pipe flow by -1:
					if (startNodeID != data.PumpID)
					{
						// E.g. a flow of 2.5 on a downstream pipe that starts at some other node
						// is written to the short pipe as -2.5; one starting at the pump gives
						// 2.5.
						flow *= -1;
					}

					// set the flow on the attached pipe to the value
					int shortPipeID = (int)m_PipeLabelToPipeID[data.ShortPipeLabel];
					((IEditField)flowField).SetValue(shortPipeID, flow);
				}
			}
		}

		/// <summary>
		/// Makes one profile per named path, in PathNames order, labelled with the path name and
		/// holding the node, pipe, node ID sequence from GenerateCorrectlyOrderedProfileList. Paths
		/// with no pipe labels are skipped, but a path whose first pipe was never created still
		/// yields a profile with an empty list.
		/// </summary>
		private void CreateProfiles()
		{
			if (SystemData.Paths.Count <= 0)
				return;

			IEditField newLabelField = (IEditField)DomainDataSet.ProfileManager.ModelingElementField("Label");

			foreach (String profileLabel in SystemData.PathNames)
			{
				ArrayList pipeLabelList = (ArrayList)SystemData.Paths[profileLabel];
				if (pipeLabelList.Count == 0)
					continue;

				HmIDCollection selectedIDList = GenerateCorrectlyOrderedProfileList(pipeLabelList);

				int newProfileElementID = DomainDataSet.ProfileManager.Add();
				newLabelField.SetValue(newProfileElementID, profileLabel);

				// The new profile element is used through its selection set interface, whose ID
				// list field stores the ordered path.
				Syrofen.Domain.ISelectionSet selectionSet = (Syrofen.Domain.ISelectionSet)(DomainDataSet.ProfileManager.Element(newProfileElementID));
				IEditField idListField = (IEditField)selectionSet.SelectionSetField("SelectionSetElementIDs");
				idListField.SetValue(newProfileElementID, selectedIDList);
			}
		}

		/// <summary>
		/// Resolves each report point's two labels through the maps from GetLabelToIDMap and writes
		/// the resolved pairs as rows of the report points collection in the active scenario's
		/// transient options. Entries that are not two-string arrays, or whose labels are null, not
		/// found or map to non-positive IDs, are dropped. With no report points the field keeps its
		/// value; with some but none valid, an empty collection is written.
		/// </summary>
		private void CreateReportPoints(HammerSystemData systemData)
		{
			// get the report points collection information. From here, write out a CollectionFieldListManager with the
			//  supplied report points to the report points collection field defined in the calc options
			const string reportPointsFieldID = "ReportPointsCollection";
			const string pointNodeIDFieldID  = "ReportPointsCollection_ReportPointNodeID";
			const string pointLinkIDFieldID  = "ReportPointsCollection_ReportPointPipeID";
			const string andName = "HammerNumericalEngine";

			IScenario scenario = (IScenario)DomainDataSet.ScenarioManager.Element(DomainDataSet.ScenarioManager.ActiveScenarioID);
			int engineCalcOptionsID = scenario.CalculationOptionsID(andName);
			ICalculationOptions calcOptions = (ICalculationOptions)DomainDataSet.ScenarioManager.CalculationOptionsManager(andName).Element(engineCalcOptionsID);
			ICollectionField reportPointsField = (ICollectionField)calcOptions.CalculationOptionsField(reportPointsFieldID);

			if (systemData.ReportPoints != null && systemData.ReportPoints.Count > 0)
			{
				ICollectionFieldListManager reportPointsCollectionManager = reportPointsField.GetEmptyCollectionFieldListManager();
				IEditField nodeIDField = (IEditField)reportPointsCollectionManager.Field(pointNodeIDFieldID);
				IEditField linkIDField = (IEditField)reportPointsCollectionManager.Field(pointLinkIDFieldID);
				
				IDictionary nodeLabelToIdMap, pipeLabelToIdMap;
				GetLabelToIDMap(out nodeLabelToIdMap, out pipeLabelToIdMap);

				for (int i = 0; i < systemData.ReportPoints.Count; i++)
				{
					String[] nodeLinkPair = systemData.ReportPoints[i] as String[];
					if (nodeLinkPair != null && nodeLinkPair.Length == 2)
					{
						String nodeLabel = nodeLinkPair[0];
						String pipeLabel = nodeLinkPair[1];

						if (pipeLabel != null && nodeLabel != null && nodeLabelToIdMap.Contains(pipeLabel) && pipeLabelToIdMap.Contains(nodeLabel))
						{
							int nodeID = (int)nodeLabelToIdMap[pipeLabel];
							int pipeID = (int)pipeLabelToIdMap[nodeLabel];

							if (nodeID > 0 && pipeID > 0)
							{
								int newRowIndex = reportPointsCollectionManager.Add();
								nodeIDField.SetValue(newRowIndex, nodeID);
								linkIDField.SetValue(newRowIndex, pipeID);
							}
						}
					}
				}

				((IEditField)reportPointsField).SetValue(engineCalcOptionsID, reportPointsCollectionManager);
			}
		}

		/// <summary>
		/// Writes the system data's report time keys, sorted ascending, as rows of the report times
		/// collection; the field is left as it is when there are none.
		/// </summary>
		private void CreateReportTimes(HammerSystemData systemData)
		{
			// get the times at which intermediate report times should be calculated
			const string reportPointsFieldID = "ReportTimesCollection";
			const string pointTimeStepsFieldID  = "ReportTimesCollection_ReportTimeStep";
			const string andName = "HammerNumericalEngine";

			IScenario scenario = (IScenario)DomainDataSet.ScenarioManager.Element(DomainDataSet.ScenarioManager.ActiveScenarioID);
			int engineCalcOptionsID = scenario.CalculationOptionsID(andName);
			ICalculationOptions calcOptions = (ICalculationOptions)DomainDataSet.ScenarioManager.CalculationOptionsManager(andName).Element(engineCalcOptionsID);
			ICollectionField reportPointsField = (ICollectionField)calcOptions.CalculationOptionsField(reportPointsFieldID);
		
			if (systemData.ReportTimes != null && systemData.ReportTimes.Count > 0)
			{
				ICollectionFieldListManager reportPointsCollectionManager = reportPointsField.GetEmptyCollectionFieldListManager();
				IEditField timeStepField = (IEditField)reportPointsCollectionManager.Field(pointTimeStepsFieldID);
				
				// get the report times targeted and encode them into a ICollectionFieldListManager and write it to the calc options field
				int[] reportTimesArr = ConvertReportTimeDictionaryToSortedArray(systemData.ReportTimes);
				for (int i = 0; i < reportTimesArr.Length; i++)
				{
					int timeStepID = reportTimesArr[i];
					int newRowIndex = reportPointsCollectionManager.Add();
					timeStepField.SetValue(newRowIndex, timeStepID);
				}

				((IEditField)reportPointsField).SetValue(engineCalcOptionsID, reportPointsCollectionManager);
			}
		}

		/// <summary>
		/// Fills a fresh turbine curve collection with flow/head rows, dropping rows with a NaN
		/// value, and assigns it to the turbine in one set.
		/// </summary>
		private void LoadTurbineCurve(int tubineElementID, ICollectionField turbineCurveCollectionField, NodeDataTypes.TurbineNodeData nodeData)
		{
			ICollectionFieldListManager turbineCurveCollectionManager = turbineCurveCollectionField.GetEmptyCollectionFieldListManager();
			IEditField flowField = (IEditField)turbineCurveCollectionManager.Field("TubineCurve_Flow");
			IEditField headField = (IEditField)turbineCurveCollectionManager.Field("TubineCurve_Head");

			HammerTableEntry[] curve = nodeData.GetTurbineCurve();
			for (int i = 0; i < curve.Length; i++)
			{
				if (!float.IsNaN(curve[i].X) && !float.IsNaN(curve[i].Y))
				{
					int nextRecordIndex = turbineCurveCollectionManager.Add();
					flowField.SetValue(nextRecordIndex, curve[i].X);
					headField.SetValue(nextRecordIndex, curve[i].Y);
				}
			}

			((IEditField)turbineCurveCollectionField).SetValue(tubineElementID, turbineCurveCollectionManager);
		}

		/// <summary>
		/// Same pattern for the time/torque table, with torque working in pound-feet.
		/// </summary>
		private void LoadTurbineElectricalTorqueCurve(int tubineElementID, ICollectionField torqueCurveCollectionField, NodeDataTypes.TurbineNodeData nodeData)
		{
			ICollectionFieldListManager turbineCurveCollectionManager = torqueCurveCollectionField.GetEmptyCollectionFieldListManager();
			IEditField timeField = (IEditField)turbineCurveCollectionManager.Field("ElectricalTorqueCurve_Time");
			IEditField torqueField = (IEditField)turbineCurveCollectionManager.Field("ElectricalTorqueCurve_Torque");
			((IUnitizedField)torqueField).WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.PoundFeet);

			HammerTableEntry[] curve = nodeData.GetElectricalTorqueCurve();
			for (int i = 0; i < curve.Length; i++)
			{
				if (!float.IsNaN(curve[i].X) && !float.IsNaN(curve[i].Y))
				{
					int nextRecordIndex = turbineCurveCollectionManager.Add();
					timeField.SetValue(nextRecordIndex, curve[i].X);
					torqueField.SetValue(nextRecordIndex, (double)curve[i].Y);
				}
			}

			((IEditField)torqueCurveCollectionField).SetValue(tubineElementID, turbineCurveCollectionManager);
		}

		/// <summary>
		/// Picks the head or the flow pattern collection by the node's behavior, matching the mean
		/// and amplitude fields chosen in CreatePeriodicHeadFlowNodes, then writes time/value rows,
		/// skipping rows with a NaN value.
		/// </summary>
		private void LoadPeriodicHeadFlowCollection(int elementID, IDomainElementManager periodicHeadFlowManager, NodeDataTypes.PeriodicHeadFlowNodeData nodeData)
		{
			ICollectionField patternCurveCollectionField;
			ICollectionFieldListManager patternCurveCollectionManager;
			IEditField timeField, valueField;
			if (nodeData.PeriodicHeadFlowBehavior == PeriodicHeadFlowBehaviorEnum.HeadPerturbation)
			{
				patternCurveCollectionField = (ICollectionField)periodicHeadFlowManager.DomainElementField("HeadPattern", "Hammer");
				patternCurveCollectionManager = patternCurveCollectionField.GetEmptyCollectionFieldListManager();
				timeField = (IEditField)patternCurveCollectionManager.Field("HeadPattern_Time");
				valueField = (IEditField)patternCurveCollectionManager.Field("HeadPattern_Head");
			}
			else
			{
				patternCurveCollectionField = (ICollectionField)periodicHeadFlowManager.DomainElementField("FlowPattern", "Hammer");
				patternCurveCollectionManager = patternCurveCollectionField.GetEmptyCollectionFieldListManager();
				timeField = (IEditField)patternCurveCollectionManager.Field("FlowPattern_Time");
				valueField = (IEditField)patternCurveCollectionManager.Field("FlowPattern_Flow");
			}
			
			HammerTableEntry[] curve = nodeData.GetPatternCurve();
			for (int i = 0; i < curve.Length; i++)
			{
				if (!float.IsNaN(curve[i].X) && !float.IsNaN(curve[i].Y))
				{
					int nextRecordIndex = patternCurveCollectionManager.Add();
					timeField.SetValue(nextRecordIndex, curve[i].X);
					valueField.SetValue(nextRecordIndex, curve[i].Y);
				}
			}

			((IEditField)patternCurveCollectionField).SetValue(elementID, patternCurveCollectionManager);
		}


		#region pipe profiles

		/// <summary>
		/// Turns an ordered list of pipe labels into an alternating node, pipe, node, ..., node ID
		/// list so the path reads as a walk from one end to the other. Each pipe is compared with
		/// the previous one through FindSharedNode to find which ends touch, so pipes along the
		/// path may point either way. Pipes a (1 to 2) and b (2 to 3) give 1, a, 2, b, 3. The walk
		/// stops at the first label with no created pipe, keeping what was built so far.
		/// </summary>
		private HmIDCollection GenerateCorrectlyOrderedProfileList(ArrayList pipeList)
		{
			// cache the start/stop node fields for the Pipe type
			IDomainElementManager pipeMgr = DomainDataSet.DomainElementManager(PIPE_ELEMENT_TYPE);
			IField startNodeField = pipeMgr.DomainElementField("HMITopologyStartNodeID", "HMIDataSetTopology");
			IField stopNodeField = pipeMgr.DomainElementField("HMITopologyStopNodeID", "HMIDataSetTopology");
			// Three entries per pipe covers the single-pipe case; a path of n connected pipes
			// needs 2n+1 entries.
			HmIDCollection resultList = new HmIDCollection(pipeList.Count * 3);

			// special case 1: 1 pipe selected in profile
			if (pipeList.Count == 1)
			{
				// A single pipe is written as start node, pipe, stop node in its own stored
				// direction; an unknown label gives an empty list.
				object pipeID_obj = m_PipeLabelToPipeID[pipeList[0]];
				if (pipeID_obj != null)
				{
					int pipeID = (int)pipeID_obj;
					int startNodeID = (int)startNodeField.GetValue(pipeID);
					int stopNodeID = (int)stopNodeField.GetValue(pipeID);

					resultList.Add(startNodeID);
					resultList.Add(pipeID);
					resultList.Add(stopNodeID);
				}
				return resultList;
			}

			// multiple pipes - collect them in order
			int prevStartNodeID = -1, prevEndNodeID = -1, nextPipeID = -1;
			for (int i = 0; i < pipeList.Count; i++)
			{
				object pipeID_obj = m_PipeLabelToPipeID[pipeList[i]];
				if (pipeID_obj == null)
					break;

				int pipeID = (int)pipeID_obj;
				int startNodeID = (int)startNodeField.GetValue(pipeID);
				int stopNodeID = (int)stopNodeField.GetValue(pipeID);

				// do some work if we aren't the first node
				if (i > 0)
				{
					// sharedInfo holds the previous pipe's end away from the shared node, the
					// shared node itself, and the current pipe's other end.
					int[] sharedInfo = FindSharedNode(prevStartNodeID, prevEndNodeID, startNodeID, stopNodeID);
					
					// The outer end of the first pipe is known only once the second pipe shows
					// which end is shared, so it is added on the second iteration.
					if (i == 1)
						resultList.Add(sharedInfo[0]);
					resultList.Add(nextPipeID);
					resultList.Add(sharedInfo[1]);

					// From here on prevStartNodeID is the node where the walk entered the current
					// pipe and prevEndNodeID the node it leaves by, which need not match the
					// pipe's stored start and stop.
					prevStartNodeID = sharedInfo[1];
					prevEndNodeID = sharedInfo[2];
				}
				else	// first pipe
				{
					prevStartNodeID = startNodeID;
					prevEndNodeID = stopNodeID;
				}

				nextPipeID = pipeID;
			}

			// append the last pipe's ends; a path whose first pipe was not created stays empty, and
			// one cut after its first pipe still starts with that pipe's first node
			if (nextPipeID < 0)
				return resultList;
			if (resultList.Count == 0)
				resultList.Add(prevStartNodeID);
			resultList.Add(nextPipeID);
			resultList.Add(prevEndNodeID);
			return resultList;
		}

		/// <summary>
		/// Compares the ends of two consecutive pipes and returns the first pipe's outer end, the
		/// shared node, and the second pipe's outer end. The first three cases each test one
		/// matching pair of ends; the remaining case is returned as the first pipe's start meeting
		/// the second pipe's stop.
		/// </summary>
		private int[] FindSharedNode(int start1ID, int stop1ID, int start2ID, int stop2ID)
		{
			// most orderly case - chasing a single branch
			if (stop1ID == start2ID)
				return new int[] { start1ID, stop1ID, stop2ID };

			// descending a branch
			if (stop1ID == stop2ID)
				return new int[] { start1ID, stop1ID, start2ID };

			// chasing "down the pipe" against the flow
			if (start1ID == start2ID)
				return new int[] { stop1ID, start1ID, stop2ID };

			// chasing "up the pipe" against the flow (odd-ball case)
			return new int[] { stop1ID, start1ID, start2ID };
		}

		#endregion

		/// <summary>
		/// In SI projects a value not already in the US table is looked up in the SI table and
		/// replaced by the US value at the same index. For example, with US values 1000, 2000 and
		/// SI values 20, 40, an input of 40 becomes 2000 while 1000 stays 1000. US projects and
		/// values found in neither table pass through unchanged.
		/// </summary>
		private int DeterminePumpUSSpecificSpeed(int specificSpeed)
		{
			// if we're creating a US project, we want to take the SI value and use it to find the appropriate US value
			//     it is possible that both enums might point to the same number and cause a model discrepancy
			if (UnitSystem == HammerUnitSystem.SI)
			{
				// Reading these table properties loads both the pump and turbine tables on first
				// use.
				if (System.Array.IndexOf(PumpSpecificSpeedValuesUS, specificSpeed) < 0)
				{
					int indexInSI = System.Array.IndexOf(PumpSpecificSpeedValuesSI, specificSpeed);
					if (indexInSI >= 0)
					{
						specificSpeed = PumpSpecificSpeedValuesUS[indexInSI];
					}
				}
			}

			return specificSpeed;
		}

		/// <summary>
		/// Same mapping as DeterminePumpUSSpecificSpeed, using the turbine tables.
		/// </summary>
		private int DetermineTurbineUSSpecificSpeed(int specificSpeed)
		{
			// if we're creating a US project, we want to take the SI value and use it to find the appropriate US value
			//     it is possible that both enums might point to the same number and cause a model discrepancy
			if (UnitSystem == HammerUnitSystem.SI)
			{
				if (System.Array.IndexOf(TurbineSpecificSpeedValuesUS, specificSpeed) < 0)
				{
					int indexInSI = System.Array.IndexOf(TurbineSpecificSpeedValuesSI, specificSpeed);
					if (indexInSI >= 0)
					{
						specificSpeed = TurbineSpecificSpeedValuesUS[indexInSI];
					}
				}
			}

			return specificSpeed;
		}

		/// <summary>
		/// Reads four-quadrant curve data for pumps and turbines from the application runtime path
		/// and builds parallel US and SI specific speed arrays, where index i in both refers to the
		/// same curve. One call fills all four arrays.
		/// </summary>
		private void LoadSpecificSpeeds()
		{
			ArrayList pumpCurves, turbineCurves;
			QuadrantCurveTextFileReader resourceReader = new QuadrantCurveTextFileReader();
			const bool LOAD_PUMP_AND_TURBINE_FOURQ_CURVES = true;
			resourceReader.LoadQuadrantCurveData(ApplicationPath, out pumpCurves, out turbineCurves, LOAD_PUMP_AND_TURBINE_FOURQ_CURVES);

			m_PumpSpecificSpeedValuesUS = new int[pumpCurves.Count];
			m_PumpSpecificSpeedValuesSI = new int[pumpCurves.Count];
			for (int i = 0; i < pumpCurves.Count; i++)
			{
				QuadrantPumpCurveData nextPump = (QuadrantPumpCurveData)pumpCurves[i];
				m_PumpSpecificSpeedValuesUS[i] = nextPump.SpecificSpeedUS;
				m_PumpSpecificSpeedValuesSI[i] = nextPump.SpecificSpeedSI;
			}

			m_TurbineSpecificSpeedValuesUS = new int[turbineCurves.Count];
			m_TurbineSpecificSpeedValuesSI = new int[turbineCurves.Count];
			for (int i = 0; i < turbineCurves.Count; i++)
			{
				QuadrantTurbineCurveData nextTubrine = (QuadrantTurbineCurveData)turbineCurves[i];
				m_TurbineSpecificSpeedValuesUS[i] = nextTubrine.SpecificSpeedUS;
				m_TurbineSpecificSpeedValuesSI[i] = nextTubrine.SpecificSpeedSI;
			}
		}


		#region member variables

		/// <summary>
		/// Read-only access to the data set passed to the constructor.
		/// </summary>
		private IDomainDataSet DomainDataSet
		{
			get { return m_DomainDataSet; }
		}

		/// <summary>
		/// Null until SetSystemData runs; the option writers, AdjustModelPerFrictionCoefficient and
		/// the profile and report point passes all dereference it.
		/// </summary>
		private HammerSystemData SystemData
		{
			get { return m_SystemData; }
		}

		/// <summary>
		/// Each of the four table properties loads on first read when its own array is null;
		/// because LoadSpecificSpeeds fills all four, the others then skip loading.
		/// </summary>
		private int[] PumpSpecificSpeedValuesUS
		{
			get
			{
				if (m_PumpSpecificSpeedValuesUS == null)
					LoadSpecificSpeeds();

				return m_PumpSpecificSpeedValuesUS;
			}
		}

		private int[] PumpSpecificSpeedValuesSI
		{
			get
			{
				if (m_PumpSpecificSpeedValuesSI == null)
					LoadSpecificSpeeds();

				return m_PumpSpecificSpeedValuesSI;
			}
		}

		private int[] TurbineSpecificSpeedValuesUS
		{
			get
			{
				if (m_TurbineSpecificSpeedValuesUS == null)
					LoadSpecificSpeeds();

				return m_TurbineSpecificSpeedValuesUS;
			}
		}

		private int[] TurbineSpecificSpeedValuesSI
		{
			get
			{
				if (m_TurbineSpecificSpeedValuesSI == null)
					LoadSpecificSpeeds();

				return m_TurbineSpecificSpeedValuesSI;
			}
		}

		/// <summary>
		/// Directory from which LoadSpecificSpeeds reads the quadrant curve data.
		/// </summary>
		private static string ApplicationPath
		{
			get { return ApplicationLibrary.ApplicationRuntimePath; }
		}

		// domain element type ids
		private const int JUNCTION_ELEMENT_TYPE = 55;
		private const int RESERVOIR_ELEMENT_TYPE = 56;
		private const int FCV_ELEMENT_TYPE = 60;
		private const int TCV_ELEMENT_TYPE = 61;
		private const int PRV_ELEMENT_TYPE = 64;
		private const int PSV_ELEMENT_TYPE = 65;
		private const int PUMP_ELEMENT_TYPE = 68;
		private const int PIPE_ELEMENT_TYPE = 69;
		private const int TURBINE_ELEMENT_TYPE = 300;
		private const int AIR_VALVE_ELEMENT_TYPE = 301;
		private const int GAS_VESSEL_ELEMENT_TYPE = 302;
		private const int SAV_SRV_ELEMENT_TYPE = 303;
		private const int RATING_CURVE_NODE_ELEMENT_TYPE = 305;
		private const int RUPTURE_DISK_ELEMENT_TYPE = 306;
		private const int ORIFICE_BETWEEN_2_PIPES_ELEMENT_TYPE = 307;
		private const int SURGE_TANK_ELEMENT_TYPE = 308;
		private const int CHECK_VALVE_ELEMENT_TYPE = 309;
		private const int VALVE_WITH_LINEAR_AREA_CHANGE_ELEMENT_TYPE = 310;
		private const int PERIODIC_HEAD_FLOW_ELEMENT_TYPE = 321;

		// support element type ids
		private const int PATTERN_ELEMENT_TYPE = 50;
		private const int PUMP_DEFINITION_ELEMENT_TYPE = 51;
		private const int GPV_CURVE_ELEMENT_TYPE = 63;
		private const int VALVE_CHARACTERISTICS_CURVE_ELEMENT_TYPE = 66;

		/// <summary>
		/// The single data set every manager, field and scenario lookup goes through.
		/// </summary>
		private IDomainDataSet m_DomainDataSet;
		/// <summary>
		/// Label to HammerNodeConnectivityData for every created node, including reservoirs made
		/// for pumps; pipes find their end nodes here, so a node must be created before any pipe
		/// names it.
		/// </summary>
		private IDictionary m_NodeLabelToNodeInfoMap = new Hashtable();
		/// <summary>
		/// Pipe label to element ID, created by the first CreatePipes call and null until then.
		/// </summary>
		private IDictionary m_PipeLabelToPipeID;
		/// <summary>
		/// Element ID of each directed node to its connectivity data; pipe creation records
		/// attached pipes here and UpdateDirectionalNodes writes the result.
		/// </summary>
		private IDictionary m_DirectedNodeIDToInfoMap = new Hashtable();
		/// <summary>
		/// Filled by CreateCheckValves for wye check valves only, then given the attached pipe
		/// during pipe creation.
		/// </summary>
		private IDictionary m_CheckAtWyeNodeIDToInfoMap = new Hashtable(); // give check valves the node/pipe connectivity data
		/// <summary>
		/// Element IDs of reservoirs that had no water level; the values are null.
		/// </summary>
		private IDictionary m_ReservoirNodeIDMap = new Hashtable();
		/// <summary>
		/// Element ID to consumption node data for nodes whose demand was NaN, waiting for attached
		/// pipe flows.
		/// </summary>
		private IDictionary m_ConsumptionNodeIdToConsumptionDataMap = new Hashtable();

		private HammerSystemData m_SystemData;
		/// <summary>
		/// Large outflow diameters below this value let an air valve be classified as a backflow
		/// preventer.
		/// </summary>
		private double NEGLIGIBLE_NON_ZERO_VALUE = 0.01;

		// keep track of things that need to happen late in the game, after pipes are created
		private ArrayList m_PipeCreationQueue = new ArrayList();
		/// <summary>
		/// Pump ID and short pipe label for each pump-at-reservoir pair, in creation order.
		/// </summary>
		private ArrayList m_PumpAtReservoirQueue = new ArrayList();

		// specific speed values
		private int[] m_PumpSpecificSpeedValuesUS, m_PumpSpecificSpeedValuesSI;
		/// <summary>
		/// Filled together by LoadSpecificSpeeds; null until a specific speed table is first read.
		/// </summary>
		private int[] m_TurbineSpecificSpeedValuesUS, m_TurbineSpecificSpeedValuesSI;

		/// <summary>
		/// Defaults to US, so the SI conversions in calculation options, weir units, head
		/// correction and specific speed mapping apply only once the caller sets SI, which has to
		/// happen before SetSystemData and node creation for those steps to see it.
		/// </summary>
		private HammerUnitSystem m_UnitSystem = HammerUnitSystem.US; // default to US
		public HammerUnitSystem UnitSystem
		{
			get { return m_UnitSystem; }
			set { m_UnitSystem = value; }
		}

		#endregion
	}
}
