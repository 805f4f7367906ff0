/*
 * Runs transient calculations for a set of scenarios and reports the outcome as engine exceptions
 * that carry user notifications. For each scenario it may first run the pressure engine in
 * snapshot mode to get initial conditions. It then picks the pressure result timestep closest to a
 * configured start time and checks the license against the transient pipe count. Last, it runs the
 * transient engine wrapper with the scenario's result file name. Warnings and fatal errors from
 * all scenarios are gathered and thrown together after the loop. SetUnitReference must be called
 * before a run or a UnitSystem read, because the unit manager starts null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Syrofen.Calculations.Hammer.Support;
using Syrofen.Calculations.Pressure.Domain;
using Syrofen.Calculations.Support;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Domain.ModelingObjects.Water;
using Syrofen.Framework.Manager;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.LicensingFacade;
using Syrofen.Support.Library;
using Syrofen.Support.Support;
using Syrofen.Support.User;

using Syrofen.Support.Units;

namespace Syrofen.Calculations.Hammer.Domain
{
    /// <summary>
    /// Results are served through the HammerResultDataConnection built by NewResultDataConnection,
    /// which the casts of ResultDataConnection in this class depend on.
    /// </summary>
    public class HammerNumericalEngine : NumericalEngineBase, IHammerNumericalEngine
    {
        #region Properties

        /// <summary>
        /// Null until SetUnitReference runs, and each call replaces it with a new manager;
        /// UnitSystem, RunTimestepCalculator and RunScenario all use it.
        /// </summary>
        private HammerUnitManager m_HammerUnitManager = null;
        public void SetUnitReference(NumericPresentationManager npm)
        {
            m_HammerUnitManager = new HammerUnitManager(npm);
        }

        private IProgressIndicator m_LoaderProgressIndicator = null;
        public IProgressIndicator LoaderProgressIndicator
        {
            get
            {
                // Lazily falls back to a do-nothing indicator, so the getter never returns null;
                // assigning null brings the fallback back on the next read.
                if (m_LoaderProgressIndicator == null)
                {
                    m_LoaderProgressIndicator = new NullProgressIndicator();
                }
                return m_LoaderProgressIndicator;
            }
            set { m_LoaderProgressIndicator = value; }
        }

        private IProgressIndicator m_ResultsPersistanceProgressIndicator = null;
        public IProgressIndicator ResultsPersistanceProgressIndicator
        {
            get
            {
                if (m_ResultsPersistanceProgressIndicator == null)
                {
                    m_ResultsPersistanceProgressIndicator = new NullProgressIndicator();
                }

                return m_ResultsPersistanceProgressIndicator;
            }
            set { m_ResultsPersistanceProgressIndicator = value; }
        }

        /// <summary>
        /// Passed to the engine wrapper for full runs only; RunTimestepCalculator passes false
        /// whatever this holds.
        /// </summary>
        private bool m_UseJavaHOFCreator = false;
        public bool UseJavaHOFCreator
        {
            get { return m_UseJavaHOFCreator; }
            set { m_UseJavaHOFCreator = value; }
        }

        /// <summary>
        /// Get the HAMMER current unit system.
        /// </summary>
        public HammerUnitSystem UnitSystem
        {
            // Throws NullReferenceException if SetUnitReference has not been called.
            get { return m_HammerUnitManager.CurrentSystem; }
        }

        /// <summary>
        /// Get or set the option specifying when the transient
        /// circuit solver should run the pressure engine to compute
        /// the transient initial conditions.
        /// </summary>
        public ComputeInitialConditionSetting ComputeInitialConditionsSetting
        {
            get { return m_computeTransientInitialConditions; }
            set { m_computeTransientInitialConditions = value; }
        }
        /// <summary>
        /// RunCore reads this once per scenario to decide whether the pressure engine runs first.
        /// </summary>
        private ComputeInitialConditionSetting m_computeTransientInitialConditions;

        /// <summary>
        /// Null means no license was set, and TestLicensingInfo then fails every run made outside a
        /// running test unit.
        /// </summary>
        private LicensingFacade.License m_applicationLicense;

        #endregion

        #region Constructors

        public HammerNumericalEngine(IDomainDataSet domainDataSet, string numericalEngineTypeName) : base(domainDataSet, numericalEngineTypeName) { }

        #endregion

        #region Public methods

        public void Validate(ModelingElementCollection scenarios)
        {
            // Validation reuses the full run path with validateOnly true, so events, pressure
            // pre-runs and license checks still happen.
            RunCore(scenarios, true);
        }

        /// <summary>
        /// Runs the timestep calculator that will estimate the timestep which yields the
        /// maximum number of elements that will be included in the transient run.
        /// </summary>
        /// <param name="scenarioID">ID of the scenario of interest.</param>
        /// <param name="loaderProgressIndicator">Progress indicator to use during thie calculation.</param>
        /// <returns>TimestepInfo structure containing information about the estimated timestep and
        /// the number of included elements.</returns>
        public TimestepInfo RunTimestepCalculator(int scenarioID, IProgressIndicator loaderProgressIndicator)
        {
            INumericalEngineInput engineInput = NewEngineInput();
            // The input is disposed whether the calculation returns or throws.
            using ((IDisposable)engineInput)
            {
                // Unlike RunScenario, both flags are false here, whatever UseJavaHOFCreator or any
                // validation state holds.
                HammerEngineWrapper hammerEngineWrapper = new HammerEngineWrapper(DomainDataSet, string.Empty, m_HammerUnitManager, false, false);

                return hammerEngineWrapper.RunTimestepCalculator(engineInput, scenarioID, loaderProgressIndicator);
            }
        }

        /// <summary>
        /// Sets application licensing info.
        /// </summary>
        /// <param name="license">Licensed product info.</param>
        public void SetLicensingInfo( License license )
        {
            m_applicationLicense = license;
        }

        /// <summary>
        /// Determines if the transient circuit solver needs to run the 
        /// pressure engine to compute the transient initial conditions,
        /// based on scenario-level options and results.
        /// </summary>
        public bool RequireComputationOfInitialCondition(IScenario scenario)
        {
            int calcOptionsId = scenario.CalculationOptionsID("HammerNumericalEngine");
            IField specifyInitialConditionsField = DomainDataSet.ScenarioManager.CalculationOptionsManager("HammerNumericalEngine").CalculationOptionsField("HammerNumericalEngine_SpecifyInitialConditions");
            // Example: SpecifyInitialConditions false and no EpaNetEngine results gives true; if
            // the option is set or pressure results exist, the answer is false.
            if (!(bool)specifyInitialConditionsField.GetValue(calcOptionsId) && !scenario.ResultManager("EpaNetEngine").HasResults)
                return true;
            return false;
        }

        #endregion

        #region Protected methods

        protected override void RunImpl(ModelingElementCollection scenarios)
        {
            RunCore(scenarios, false);
        }

        protected void RunCore(Syrofen.Domain.ModelingElementCollection scenarios, bool validateOnly)
        {
            bool isBatchRun = false;

            // Captured so that a batch run can put the active scenario back afterwards.
            int initialActiveScenarioId = DomainDataSet.ScenarioManager.ActiveScenarioID;

            // An empty collection returns before any calculation event is raised; more than one
            // scenario marks a batch run.
            if(scenarios.Count == 0)
                return;
            else if(scenarios.Count > 1)
                isBatchRun = true;

            OnCalculationStarted(EventArgs.Empty);

            string projectName = (string) DomainDataSet.DomainDataSetManager.DataSource.GetConnectionProperty(ConnectionProperty.ConnectionString);

            IScenarioManager scenarioManager = DomainDataSet.ScenarioManager;
            INumericalEngineInput engineInput = null;

            ArrayList fatalErrors = new ArrayList();
            ArrayList warnings = new ArrayList();

            try
            {
                engineInput = NewEngineInput();

                for(int i = 0; i < scenarios.Count; i++)
                {
                    int scenarioID = scenarios[i].Id;

                    engineInput.SetActiveScenario(scenarioID);

                    OnScenarioCalculationStarted(new ScenarioCalculationEventArgs(scenarioID));
                    try
                    {
                        // Stays true unless the user cancels the pressure pre-run, in which case
                        // this scenario's transient run is skipped without any error.
                        bool runHammer = true;

                        // If required, run the pressure engine first to compute the
                        // transient initial condition.
                        if (this.ComputeInitialConditionsSetting == ComputeInitialConditionSetting.AlwaysCompute
                            || (this.ComputeInitialConditionsSetting == ComputeInitialConditionSetting.OnlyComputeIfRequired
                            && RequireComputationOfInitialCondition((IScenario)scenarios[i])) )
                        {
                            // Example: with OnlyComputeIfRequired, a scenario without specified
                            // initial conditions and without pressure results runs the pressure
                            // engine first; AlwaysCompute runs it whatever the scenario holds.
                            runHammer = !RunPressureEngine(scenarioID, scenarios.Count > 1);
                        }

                        if (runHammer)
                        {
                            // Must come after the pressure run, since it picks its timestep from
                            // the pressure engine's result timesteps.
                            SetActiveTimestepIfUsingWTRGResults((IScenario)scenarios[i]);
                            RunScenario(engineInput, validateOnly, isBatchRun);
                        }
                    }
                    catch (EngineWarningsException ex)
                    {
                        // This scenario's warnings are kept and the loop moves on, so one
                        // scenario's problems do not stop the rest of the batch.
                        ArrayList warningsOneRun = new ArrayList();

                        for(int toBeDisposed = 0; toBeDisposed <= ex.UserNotifications.GetUpperBound(0); toBeDisposed++)
                            warningsOneRun.Add(ex.UserNotifications[toBeDisposed]);

                        warnings.AddRange(warningsOneRun);
                    }
                    catch (EngineFatalErrorException ex)
                    {
                        // Fatal errors are collected the same way rather than rethrown, so later
                        // scenarios still run.
                        ArrayList fatalErrorsOneRun = new ArrayList();

                        for(int toBeDisposed = 0; toBeDisposed <= ex.UserNotifications.GetUpperBound(0); toBeDisposed++)
                            fatalErrorsOneRun.Add(ex.UserNotifications[toBeDisposed]);

                        fatalErrors.AddRange(fatalErrorsOneRun);
                    }
                    finally
                    {
                        // Raised for every scenario that started, whether it succeeded, warned or
                        // failed.
                        OnScenarioCalculationFinished(new ScenarioCalculationEventArgs(scenarioID));
                    }
                }
            }
            finally
            {
                ((IDisposable)engineInput).Dispose();
                engineInput = null;

                System.GC.Collect();

                // Only batch runs put back the active scenario that was current before the loop.
                if(isBatchRun)
                    DomainDataSet.ScenarioManager.ActiveScenarioID = initialActiveScenarioId;
                
                // Raised even when a scenario threw an exception other than the two collected
                // types, which then propagates after this block.
                OnCalculationFinished(EventArgs.Empty);
            }

            // Fatal errors take precedence: their notifications come first and the warnings are
            // appended, so 2 errors and 3 warnings give one fatal exception with 5 notifications;
            // warnings alone give a warnings exception.
            if(fatalErrors.Count > 0)
            {
                List<IUserNotification> fatalErrorArrayList = new List<IUserNotification>(fatalErrors.Count);
                fatalErrorArrayList.AddRange((IUserNotification[])fatalErrors.ToArray(typeof(IUserNotification)));

                if(warnings.Count > 0)
                {
                    fatalErrorArrayList.AddRange((IUserNotification[])warnings.ToArray(typeof(IUserNotification)));
                }

                throw new EngineFatalErrorException(fatalErrorArrayList.ToArray());
            }
            else if(warnings.Count > 0)
            {
                throw new EngineWarningsException((IUserNotification[])warnings.ToArray(typeof(IUserNotification)));
            }
        }

        protected override IResultDataConnection NewResultDataConnection()
        {
            // Supplies the connection type that the HammerResultDataConnection casts in this class
            // rely on.
            return new HammerResultDataConnection(DomainDataSet, this);
        }

        private void RunScenario(INumericalEngineInput engineInput, bool validateOnly, bool isBatchRun)
        {
            // The count of HammerPipe elements is the size measure checked against the license.
            IDomainElementManager transientPipeManager = engineInput.DomainDataSet.DomainElementManager((int)DomainElementType.HammerPipe);

            // A license failure throws before the wrapper is created, and RunCore files it as a
            // fatal error for this scenario.
            TestLicensingInfo(engineInput, engineInput.ActiveScenario, transientPipeManager.Count);

            HammerEngineWrapper hammerEngineWrapper = new HammerEngineWrapper(DomainDataSet, string.Empty, m_HammerUnitManager, m_UseJavaHOFCreator, validateOnly);

            // Uses the result connection's own naming rule for the hmr file, so a reader opened
            // later finds the same file.
            string hammerResultFileName = HammerResultDataConnection.GetHammerResultFileName(engineInput.ActiveScenario, HammerResultFileType.Hammer);
            try
            {
                // A false return becomes a fatal HammerValidationError notification owned by the
                // active scenario; notifications reach the result connection only after a
                // successful run.
                if(!hammerEngineWrapper.Run(engineInput, hammerResultFileName, engineInput.ActiveScenario, LoaderProgressIndicator, ResultsPersistanceProgressIndicator))
                    throw new EngineFatalErrorException(engineInput.CreateErrorUserNotification(engineInput.ActiveScenario, MessageKeys.HammerValidationError, (int)MessageKeys.HammerValidationError));

                ((HammerResultDataConnection)ResultDataConnection).SetUserNotifications(hammerEngineWrapper.UserNotificationList);
            }
            finally
            {
                // In a batch the loader indicator is not marked done after each scenario.
                if(!isBatchRun && LoaderProgressIndicator != null)
                    LoaderProgressIndicator.Done();

                System.GC.Collect();
            }
        }

        private void TestLicensingInfo( INumericalEngineInput engineInput, int validationOwnerId, int pipeCount )
        {
            // Don't end a test with a licensing pop-up.
            if ( TestUnitPermission.IsTestUnitRunning() )
            {
                return;
            }

            // Any license that fails one of these three tests skips to the permission failure at
            // the end of the method.
            if ( m_applicationLicense != null 
                && m_applicationLicense.Product.ID == 1225
                && m_applicationLicense.IsAnalysisEnabledMessage( false ) )
            {
                // Example: with 500 pipes enabled, a model of 480 pipes passes, and one of 520
                // raises the maximum pipe count error with 520 and 500 as its message values.
                if ( m_applicationLicense.SizeEnabled == ProductRelease.UnlimitedSize
                    || m_applicationLicense.SizeEnabled >= pipeCount )
                {
                    return;
                }
                else
                {
                    // reached maximum capacity.
				    ValidationError( 
                        engineInput, 
                        validationOwnerId, 
                        MessageKeys.Hammer_PermissionMaximumPipeCountReached, 
                        (int)MessageKeys.Hammer_PermissionMaximumPipeCountReached,
                        new object[]{ pipeCount, m_applicationLicense.SizeEnabled }, 
                        new Unit[]{ Unit.None, Unit.None }, 
                        new string[2] );
                }
            }
            // Reached only when no license is set, the product does not match or analysis is not
            // enabled, since the capacity branch above always throws.
            ValidationError(engineInput, validationOwnerId, MessageKeys.HammerAndWgPermissionFailure, (int)MessageKeys.HammerAndWgPermissionFailure);
        }

        private void SetActiveTimestepIfUsingWTRGResults(IScenario scenario)
        {
            ICalculationOptionsManager calcOptionsManager = DomainDataSet.ScenarioManager.CalculationOptionsManager("HammerNumericalEngine");

            IField specifyInitialConditionsField = calcOptionsManager.CalculationOptionsField("HammerNumericalEngine_SpecifyInitialConditions");
            // The start timestep is taken from the pressure results only when initial conditions
            // are not specified.
            if (!(bool)specifyInitialConditionsField.GetValue(scenario.CalculationOptionsID("HammerNumericalEngine")))
            {
                IUnitizedField initializeHammerRunAtTimeField = (IUnitizedField)calcOptionsManager.CalculationOptionsField("HammerNumericalEngine_InitializeHammerRunAtTime");
                // The option is read in seconds so it compares directly with the pressure engine's
                // timesteps in seconds.
                initializeHammerRunAtTimeField.WorkingUnitIndex = UnitConversionManager.Current.UnitIndexFor(Unit.Seconds);
                double timeInSeconds = initializeHammerRunAtTimeField.GetDoubleValue(scenario.CalculationOptionsID("HammerNumericalEngine"));

                double closestTimeInSeconds;
                // The nearest time found is not used further here; only the chosen index is set on
                // the scenario.
                SetClosestTimestepAsActive(DomainDataSet, scenario, timeInSeconds, out closestTimeInSeconds);
            }
        }

        void SetClosestTimestepAsActive(IDomainDataSet dataSet, IScenario scenario, double timeInSeconds, out double closestTimeInSeconds)
        {
            int timestep = (GetClosestTimestep(dataSet, scenario.Id, timeInSeconds, out closestTimeInSeconds));
            scenario.ActiveTimeStep = timestep;
        }

        int GetClosestTimestep(IDomainDataSet dataSet, int scenarioID, double timeInSeconds, out double closestTimeInSeconds)
        {
            INumericalEngine pressureNumericalEngine = (INumericalEngine)dataSet.NumericalEngine("EpaNetEngine");
            double[] resultTimestepsInSeconds = pressureNumericalEngine.ResultDataConnection.TimeStepsInSeconds(scenarioID);

            int timestep = 0;
            closestTimeInSeconds = 0;
            double minTimeDiff = double.MaxValue;

            // Nearest-match scan. Example: timesteps 0, 3600 and 7200 with a target of 5000 give
            // differences 5000, 1400 and 2200, so index 1 (3600 s). On a tie the strict comparison
            // keeps the earlier index; an empty array gives timestep 0 and time 0.
            for (int i = 0; i < resultTimestepsInSeconds.Length; i++)
            {
                double timeDifference = Math.Abs(resultTimestepsInSeconds[i] - timeInSeconds);
                if (timeDifference < minTimeDiff)
                {
                    timestep = i;
                    closestTimeInSeconds = resultTimestepsInSeconds[i];
                    minTimeDiff = timeDifference;
                }
            }
            return timestep;
        }

        /// <summary>
        /// Always throws, so callers never continue past a call to it.
        /// </summary>
        void ValidationError(INumericalEngineInput engineInput, int ownerElementId, MessageKeys errorMessageKey, int errorMessageKeyMapId)
        {
            throw new EngineFatalErrorException(engineInput.CreateErrorUserNotification(ownerElementId, errorMessageKey, errorMessageKeyMapId));
        }

        void ValidationError(
            INumericalEngineInput engineInput, 
            int ownerElementId, 
            MessageKeys errorMessageKey, 
            int errorMessageKeyMapId,
            object[] parameters,
            Unit[] units,
            string[] formatters )
        {
            throw new EngineFatalErrorException(engineInput.CreateErrorUserNotification(
                ownerElementId, 
                errorMessageKey, 
                errorMessageKeyMapId, 
                parameters, 
                units, 
                formatters ) );
        }

        /// <summary>
        /// Each caller gets a fresh input whose errors are tagged with the Hammer calculation error
        /// source, and each caller disposes it.
        /// </summary>
        private INumericalEngineInput NewEngineInput()
        {
            INumericalEngineInput input = new GenericNumericalEngineInput(DomainDataSet);
            input.SetErrorSource("HammerEngineCalcError");
            return input;
        }

        /// <summary>
        /// Forces the PressureEngine to run for the given scenario.
        /// </summary>
        /// <param name="scenarioId">ID of the scenario being run.</param>
        /// <param name="isBatchRun">True if this is part of a batch run.</param>
        /// <returns>True if the calculations were cancelled by the user.</returns>
        private bool RunPressureEngine(int scenarioId, bool isBatchRun)
        {
            bool wasCancelled = false;

            // Use snapshot for the pressure calculation.
            EpaNetEngine_CalculationTypeEnum savedCalcType = ChangePressureCalculationType(scenarioId, EpaNetEngine_CalculationTypeEnum.STATIC_TIMESERIES_SNAPSHOT);
            // The saved calculation type is restored in the finally block even if the pressure run
            // throws.
            try
            {
                INumericalEngine pressureNumericalEngine = (INumericalEngine)DomainDataSet.NumericalEngine("EpaNetEngine");

                // The pressure engine gets a one-scenario collection, so only this scenario's
                // pressure results are recomputed.
                ModelingElementCollection scenarios = new ModelingElementCollection();
                scenarios.Add(DomainDataSet.ScenarioManager.Element(scenarioId));
                try
                {
                    // Don't retain the results unless they are for the current run.
                    WaterResultDataConnection resultDataConnection = (WaterResultDataConnection)pressureNumericalEngine.ResultDataConnection;
                    resultDataConnection.ActiveFireFlowID = 0;
                    resultDataConnection.ActiveFlushingEventID = 0;

                    pressureNumericalEngine.Run(scenarios);
                }
                catch (EngineCancelException)
                {
                    // A user cancel becomes a true return; other exceptions pass on to RunCore's
                    // handlers after the calculation type is restored.
                    wasCancelled = true;
                }
            }
            finally
            {
                ChangePressureCalculationType(scenarioId, savedCalcType);
            }

            return wasCancelled;
        }

        /// <summary>
        /// Returns the value it replaced so the caller can restore it; the change is made on the
        /// scenario's EpaNetEngine calculation options record.
        /// </summary>
        private EpaNetEngine_CalculationTypeEnum ChangePressureCalculationType(int scenarioId, EpaNetEngine_CalculationTypeEnum newCalcType)
        {
            IScenario scenario = (IScenario)DomainDataSet.ScenarioManager.Element(scenarioId);
            int calcOptionsId = scenario.CalculationOptionsID("EpaNetEngine");

            ICalculationOptionsManager calcOptionsMgr = DomainDataSet.ScenarioManager.CalculationOptionsManager("EpaNetEngine");
            IEditField calcTypeField = (IEditField)calcOptionsMgr.CalculationOptionsField("CalculationType");

            // Save the existing setting and set to the passed-in value.
            EpaNetEngine_CalculationTypeEnum savedCalcType = (EpaNetEngine_CalculationTypeEnum)calcTypeField.GetValue(calcOptionsId);
            calcTypeField.SetValue(calcOptionsId, newCalcType);

            return savedCalcType;
        }

        private HammerResultDataConnection HammerResultDataConnection
        {
            get { return (HammerResultDataConnection)ResultDataConnection; }
        }

        #endregion

    }
}
