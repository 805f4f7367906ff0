/*
 * Serves transient pipe results from a scenario's binary result file to callers that ask by field
 * name. GetValue returns a scalar, an array of point values along one pipe, or a table, while
 * GetValues and GetValuesForElementIDs return a dictionary keyed by the scenario ID that holds a
 * point-value collection. Each public lookup first checks that the scenario has results, then
 * takes the scenario's HammerBinaryResultFileReader from the connection and switches on the field
 * name; names it does not handle go to the base broker or yield NaN. Point positions, point values
 * and pipe end values pass through three instance caches shared by all calls, so a change of
 * reader (and, for point values, of result type) replaces the cached data. Wave speed and length
 * adjustments combine percentages from the reader with model data read from the domain data set.
 */
namespace Syrofen.Calculations.Hammer.Domain
{
    using System;
    using System.Collections;
    using System.Data;
    using Syrofen.Calculations.Hammer.ResultReader;
    using Syrofen.Domain;
    using Syrofen.Domain.ModelingObjects;
    using Syrofen.Support.Support;
    
    /// <summary>
    /// Result broker for the "HammerPipeResults" record. It keeps mutable cache fields between
    /// calls, so one instance answers requests one after another against whichever scenario reader
    /// was passed last.
    /// </summary>
    public class HammerStandardResultRecordDataBroker : ResultRecordDataBrokerBase
    {
        /// <summary>
        /// Start value at index 0 and stop value at index 1 from the last pipe end read. They are
        /// valid only while m_IsEndPointDataCached is true.
        /// </summary>
        private double[] m_EndPointCache = new double[2];
        /// <summary>
        /// Reader, element ID and result type that produced m_EndPointCache. All three must match a
        /// request before the cached pair is reused.
        /// </summary>
        private HammerBinaryResultFileReader m_EndPointCachedReader;
        private int m_EndPointCachedElementID;
        private ResultType m_EndPointCachedResultType;
        /// <summary>
        /// False until the first end-point read, so the default ID and result type held in the key
        /// fields can never give a false hit.
        /// </summary>
        private bool m_IsEndPointDataCached;
        /// <summary>
        /// Table of percent positions down each pipe, indexed by the reader's link index rather
        /// than by element ID.
        /// </summary>
        private double[][] m_PointDistancesCache;
        private HammerBinaryResultFileReader m_PointDistancesCachedReader;
        /// <summary>
        /// Timer behind the 30 ms expiry of the position table. It is started after each lookup.
        /// </summary>
        private HmCodeTimer m_PointDistanceCacheExpirationTimer = new HmCodeTimer();
        /// <summary>
        /// Table of one result type's point values for every pipe, indexed by link index, as loaded
        /// by GetPointValuesAlongPipe.
        /// </summary>
        private double[][] m_PointValuesAlongPipe;
        private HammerBinaryResultFileReader m_PointValuesCachedReader;
        private HmCodeTimer m_PointValueCacheExpirationTimer = new HmCodeTimer();
        /// <summary>
        /// Result type of m_PointValuesAlongPipe stored as an int. It starts at -1, and the null
        /// check on the table also forces a load on the first call.
        /// </summary>
        private int m_CachedResultType = -1;
        /// <summary>
        /// Age limit in milliseconds for both point caches. Once the timer reports more than this,
        /// the next lookup reloads the whole table from the reader.
        /// </summary>
        private const int CACHE_EXPIRATION_MS = 30;
        /// <summary>
        /// Domain element type ID used for pipes when asking for the element manager and for the
        /// wave speed alternative field.
        /// </summary>
        private const int PipeElementTypeID = 69;
        /// <summary>
        /// Alternative type ID passed with PipeElementTypeID to look up the "Hammer_WaveSpeed"
        /// alternative field.
        /// </summary>
        private const int HammerAlternativeTypeID = 50;

        #region Constructors
        /// <summary>
        /// Names the base record "HammerPipeResults". That record type is also where the collection
        /// helpers look up their field types.
        /// </summary>
        public HammerStandardResultRecordDataBroker(IResultDataConnection resultDataConnection)
            : base(resultDataConnection, "HammerPipeResults")
        {
        }

        #endregion

        #region Custom Methods

        #region TSProfiler public methods

        /// <summary> Get the list of values for the given dataset types. </summary>
        /// <param name="domainElementTypeIDs"> The HmIDCollection of domain element type ids to get values for.</param>
        /// <param name="scenarioID"> The ID of the scenario. </param>
        /// <param name="fieldTypeName"> The name of the field within the table ("column"). </param>
        /// <param name="timeStep"> Unused here since data broker is one-per-timestep </param>
        /// <returns> A list of values for the specified dataset IDs. </returns>
        public override IDictionary GetValues(HmIDCollection domainElementTypeIDs, int scenarioID, string fieldTypeName, int timeStep)
        {
            // A scenario without results yields an empty table, not null, so callers can enumerate
            // the result without a check.
            if (!ResultDataConnection.HasResults(scenarioID)) { return new HmIDToDoubleHashtable(); }

            switch (fieldTypeName)
            {
                // Every listed name is answered for all pipes in the model. Of these,
                // GetValuesForElementIDs builds tables itself only for the six point-value names;
                // the rest fall through to its base default. Names not listed here, including
                // "AirAndVaporPocketValues", reach the empty table at the end.
                case "MaxHeadValues":
                case "MinHeadValues":
                case "MaxPressureValues":
                case "MinPressureValues":
                case "MaxVaporValues":
                case "MaxAirVolumeValues":
                case "HammerPipeResults_MaxPresureAtStartNode":
                case "HammerPipeResults_MaxPresureAtStopNode":
                case "HammerPipeResults_MinPresureAtStartNode":
                case "HammerPipeResults_MinPresureAtStopNode":
                case "HammerPipeResults_MaxHeadAtStartNode":
                case "HammerPipeResults_MaxHeadAtStopNode":
                case "HammerPipeResults_MinHeadAtStartNode":
                case "HammerPipeResults_MinHeadAtStopNode":
                case "HammerPipeResults_UpsurgeRatioAtStartNode":
                case "HammerPipeResults_UpsurgeRatioAtStopNode":
                case "HammerPipeResults_InitialHeadAtStartNode":
                case "HammerPipeResults_InitialHeadAtStopNode":
                case "HammerPipeResults_MaximumHead":
                case "HammerPipeResults_MinimumHead":
                case "HammerPipeResults_MaximumFlow":
                case "HammerPipeResults_MinimumFlow":
                case "HammerPipeResults_MaximumPressure":
                case "HammerPipeResults_MinimumPressure":
                case "HammerPipeResults_MaximumVelocity":
                case "HammerPipeResults_MinimumVelocity":
                case "HammerPipeResults_WaveSpeedAdjustment":
                case "HammerPipeResults_WaveSpeedAdjustmentPercent":
                case "HammerPipeResults_LengthAdjustment":
                case "HammerPipeResults_LengthAdjustmentPercent":
                case "HammerPipeResults_TransientVelocity":
                case "HammerPipeResults_MaximumTransientAirVolume":
                case "HammerPipeResults_MaximumTransientVaporVolume":

                    // The element IDs come from the pipe element manager, so the request covers
                    // every pipe, not a caller-chosen subset.
                    IDomainElementManager domainElementMgr = DomainDataSet.DomainElementManager(PipeElementTypeID);
                    return GetValuesForElementIDs(domainElementMgr.ElementIDs(), scenarioID, fieldTypeName, timeStep);
            }
            return new HmIDToDoubleHashtable();
        }

        public override IDictionary GetValuesForElementIDs(HmIDCollection elementIDs, int scenarioID, string fieldTypeName, int timeStep)
        {
            // Same guard as GetValues. It runs before the reader is fetched, so GetOutputReader is
            // asked only for scenarios that have results.
            if (!ResultDataConnection.HasResults(scenarioID)) { return new HmIDToDoubleHashtable(); }

            HammerBinaryResultFileReader reader = HammerResultDataConnection.GetOutputReader(scenarioID);

            ICollectionFieldListManager collection = null;
            // Holds exactly one entry, keyed by scenario ID, whose value is a collection manager
            // covering all requested pipes. The default case replaces this dictionary with
            // whatever the base class returns.
            IDictionary returnCollection = new HmIDToObjectHashtable(1);

            switch (fieldTypeName)
            {
                case "MaxHeadValues":
                    // Rows for all pipes are stacked in elementIDs order with no pipe marker.
                    // Splitting them back per pipe depends on each pipe's point count.
                    collection = NewLinkCollection(reader, elementIDs, ResultType.MaximumHead, fieldTypeName,
                        "MaxHeadValues_MaxHead");
                    returnCollection.Add(scenarioID, collection);

                    break;
                case "MinHeadValues":
                    collection = NewLinkCollection(reader, elementIDs, ResultType.MinimumHead, fieldTypeName, 
                        "MinHeadValues_MinHead");
                    returnCollection.Add(scenarioID, collection);

                    break;
                case "MaxPressureValues":
                    collection = NewLinkCollection(reader, elementIDs, ResultType.MaximumPressure, fieldTypeName, 
                        "MaxPressureValues_MaxPressure");
                    returnCollection.Add(scenarioID, collection);
 
                    break;
                case "MinPressureValues":
                    collection = NewLinkCollection(reader, elementIDs, ResultType.MinimumPressure, fieldTypeName, 
                        "MinPressureValues_MinPressure");
                    returnCollection.Add(scenarioID, collection);
 
                    break;
                case "MaxVaporValues":
                    // Same stacked layout, but points whose pocket type is not Vapor are written
                    // as zero, so the row count still equals the total point count.
                    collection = NewLinkGasVolumeCollection(reader, elementIDs, fieldTypeName, 
                        "MaxVaporValues_MaxVaporValue", (int)HammerVolumeType.Vapor);
                    returnCollection.Add(scenarioID, collection);
                    
                    break;
                case "MaxAirVolumeValues":
                    // As above, but keeps only points typed UnsteadyAir and writes zero for the
                    // rest.
                    collection = NewLinkGasVolumeCollection(reader, elementIDs, fieldTypeName, 
                        "MaxAirVolumeValues_MaxAirVolume", (int)HammerVolumeType.UnsteadyAir);
                    returnCollection.Add(scenarioID, collection);
                    
                    break;
                case "AirAndVaporPocketValues":
                    // Unlike the other cases, this table carries the pipe ID and point count on
                    // the first row of each pipe's block.
                    collection = NewAirAndVaporCollection(reader, elementIDs);
                    returnCollection.Add(scenarioID, collection);
                    
                    break;
                
                default:
                    // Unhandled field names are passed to the base broker with the original
                    // arguments, and its dictionary is returned unchanged.
                    returnCollection = base.GetValuesForElementIDs(elementIDs, scenarioID, fieldTypeName, timeStep);
                    collection = null;
                    break;
            }

            return returnCollection;
        }

        public override object GetValue(int elementID, int scenarioID, string fieldTypeName, int timeStep)
        {
            // Scalar lookups report missing results as NaN instead of throwing or returning null.
            if (!ResultDataConnection.HasResults(scenarioID)) { return Double.NaN; }

            object returnValue;
            HammerBinaryResultFileReader reader = HammerResultDataConnection.GetOutputReader(scenarioID);

            switch (fieldTypeName)
            {
                case "HammerPipeResults_MaximumHead":
                    // Whole-pipe scalars are read straight from the reader with no caching. Each
                    // call costs one reader lookup.
                    return reader.GetResultForElementID(ResultType.MaximumHead, ElementType.link, elementID);
                case "HammerPipeResults_MinimumHead":
                    return reader.GetResultForElementID(ResultType.MinimumHead, ElementType.link, elementID);
                case "HammerPipeResults_MaximumFlow":
                    return reader.GetResultForElementID(ResultType.MaximumFlow, ElementType.link, elementID);
                case "HammerPipeResults_MinimumFlow":
                    return reader.GetResultForElementID(ResultType.MinimumFlow, ElementType.link, elementID);
                case "HammerPipeResults_MaximumPressure":
                    return reader.GetResultForElementID(ResultType.MaximumPressure, ElementType.link, elementID);
                case "HammerPipeResults_MinimumPressure":
                    return reader.GetResultForElementID(ResultType.MinimumPressure, ElementType.link, elementID);
                case "HammerPipeResults_MaximumVelocity":
                    return reader.GetResultForElementID(ResultType.MaximumVelocity, ElementType.link, elementID);
                case "HammerPipeResults_MinimumVelocity":
                    return reader.GetResultForElementID(ResultType.MinimumVelocity, ElementType.link, elementID);
                case "HammerPipeResults_WaveSpeedAdjustmentPercent":
                    return reader.GetResultForElementID(ResultType.WaveSpeedAdjustmentPcnt, ElementType.link, elementID);
                case "HammerPipeResults_LengthAdjustmentPercent":
                    return reader.GetResultForElementID(ResultType.LengthAdjustmentPcnt, ElementType.link, elementID);
                case "HammerPipeResults_TransientVelocity":
                    return reader.GetResultForElementID(ResultType.TransientVelocity, ElementType.link, elementID);
                case "HammerPipeResults_MaxPresureAtStartNode":
                    // Start and Stop requests for the same pipe and result type share one cached
                    // reader call. Requesting a different result type between them forces a new
                    // read.
                    return GetEndpointResultForElementID(reader, ResultType.MaximumPressure, EndPointSide.Start, elementID);    
                case "HammerPipeResults_MaxPresureAtStopNode":
                    return GetEndpointResultForElementID(reader, ResultType.MaximumPressure, EndPointSide.Stop, elementID);
                case "HammerPipeResults_MinPresureAtStartNode":
                    return GetEndpointResultForElementID(reader, ResultType.MinimumPressure, EndPointSide.Start, elementID);
                case "HammerPipeResults_MinPresureAtStopNode":
                    return GetEndpointResultForElementID(reader, ResultType.MinimumPressure, EndPointSide.Stop, elementID);
                case "HammerPipeResults_MaxHeadAtStartNode":
                    return GetEndpointResultForElementID(reader, ResultType.MaximumHead, EndPointSide.Start, elementID);
                case "HammerPipeResults_MaxHeadAtStopNode":
                    return GetEndpointResultForElementID(reader, ResultType.MaximumHead, EndPointSide.Stop, elementID);
                case "HammerPipeResults_MinHeadAtStartNode":
                    return GetEndpointResultForElementID(reader, ResultType.MinimumHead, EndPointSide.Start, elementID);
                case "HammerPipeResults_MinHeadAtStopNode":
                    return GetEndpointResultForElementID(reader, ResultType.MinimumHead, EndPointSide.Stop, elementID);
                case "HammerPipeResults_UpsurgeRatioAtStartNode":
                    return GetEndpointResultForElementID(reader, ResultType.UpsurgeRatio, EndPointSide.Start, elementID);  
                case "HammerPipeResults_UpsurgeRatioAtStopNode":
                    return GetEndpointResultForElementID(reader, ResultType.UpsurgeRatio, EndPointSide.Stop, elementID);
                case "HammerPipeResults_InitialHeadAtStartNode":
                    return GetEndpointResultForElementID(reader, ResultType.InitialHead, EndPointSide.Start, elementID);
                case "HammerPipeResults_InitialHeadAtStopNode":
                    return GetEndpointResultForElementID(reader, ResultType.InitialHead, EndPointSide.Stop, elementID);
                case "HammerPipeResults_WaveSpeedAdjustment":
                    // The adjustment percent comes from the result file, while the base wave speed
                    // comes from model data. For a wave speed of 1000 and an adjustment of 5
                    // percent, the result is 1000 * 5 / 100 = 50, in the same units as the wave
                    // speed.
                    double waveSpeedAdjPcnt = reader.GetResultForElementID(ResultType.WaveSpeedAdjustmentPcnt, ElementType.link, elementID);
                    double waveSpeed = GetPipeWaveSpeed(elementID, scenarioID);

                    return waveSpeed * waveSpeedAdjPcnt / 100d;
                case "HammerPipeResults_LengthAdjustment":
                    // Same pattern as the wave speed: for a unified length of 200 and an
                    // adjustment of 2.5 percent, the result is 200 * 2.5 / 100 = 5.
                    double lengthAdjPcnt = reader.GetResultForElementID(ResultType.LengthAdjustmentPcnt, ElementType.link, elementID);
                    double length = GetPipeLength(elementID);

                    return length * lengthAdjPcnt / 100d;
                case "HammerPipeResults_MaximumTransientAirVolume":
                    // Returns NaN when the pipe has no points or its ID is not found by the
                    // reader.
                    return GetMaxGasVolume(reader, elementID, HammerVolumeType.UnsteadyAir);
                case "HammerPipeResults_MaximumTransientVaporVolume":
                    return GetMaxGasVolume(reader, elementID, HammerVolumeType.Vapor);

                case "PointsFromPipeStart":
                    // The returned array is the cached row itself, not a copy, so a caller that
                    // writes to it changes what later calls return until the cache reloads.
                    double[] points = GetPointPositionsDownPipe(reader, elementID);
                    return points;
                case "MaxHeadValues":
                    // These four cases also return the cached row by reference. The two pocket
                    // cases below copy the row before editing it.
                    return GetPointValuesAlongPipe(reader, elementID, ResultType.MaximumHead);
                case "MinHeadValues":
                    return GetPointValuesAlongPipe(reader, elementID, ResultType.MinimumHead);
                case "MaxPressureValues":
                    return GetPointValuesAlongPipe(reader, elementID, ResultType.MaximumPressure);
                case "MinPressureValues":
                    return GetPointValuesAlongPipe(reader, elementID, ResultType.MinimumPressure);
                case "MaxVaporValues":
                    // Loading the pocket values on the next line replaces the single-slot point
                    // cache. pointTypes stays valid only because it still holds the row reference
                    // it got here.
                    var pointTypes = GetPointValuesAlongPipe(reader, elementID, ResultType.Point_HmAirPocketType);
                    var vapor = (double[])GetPointValuesAlongPipe(reader, elementID, ResultType.Point_HmAirPocketVal).Clone();
                    
                    // Only the points typed UnsteadyAir are zeroed, in a copy so that the cached
                    // table stays whole; the pocket type and value arrays must have the same length.
                    for (int i = 0; i < vapor.Length; i++)
                    {
                        // If this is an air pocket, set value to zero
                        if ((HammerVolumeType)pointTypes[i] == HammerVolumeType.UnsteadyAir)
                        {
                            vapor[i] = 0.0;
                        }
                    }

                    return vapor;
                case "MaxAirVolumeValues":
                    var pointTypesAir = GetPointValuesAlongPipe(reader, elementID, ResultType.Point_HmAirPocketType);
                    // Copied for the same reason as the vapor array above. Only the points typed
                    // Vapor are zeroed, and this loop indexes pointTypesAir by air's length.
                    var air = (double[])GetPointValuesAlongPipe(reader, elementID, ResultType.Point_HmAirPocketVal).Clone();

                    for (int i = 0; i < air.Length; i++)
                    {
                        // If this is a vapor pocket, set value to zero
                        if ((HammerVolumeType)pointTypesAir[i] == HammerVolumeType.Vapor)
                        {
                            air[i] = 0.0;
                        }
                    }

                    return air;
                case "AirAndVaporPocketValues":
                    // Builds a one-pipe pocket table straight from the reader, bypassing the point
                    // caches.
                    returnValue = NewAirAndVaporCollection(reader, elementID);
                    return returnValue;
                
                default:
                    // Unknown field names yield NaN rather than delegating to the base class,
                    // unlike GetValuesForElementIDs.
                    return Double.NaN;
            }
        }

        /// <summary>
        /// No time series is offered by this broker; every call returns null whatever the
        /// arguments.
        /// </summary>
        public override Array GetValuesOverTime(int elementID, int scenarioID, string fieldTypeName)
        {
            return null;
        }

        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// Casts the base connection on every access, so it relies on the broker having been built
        /// with a HammerResultDataConnection; any other connection type fails here.
        /// </summary>
        protected HammerResultDataConnection HammerResultDataConnection
        {
            get { return (HammerResultDataConnection)base.ResultDataConnection; }
        }

        /// <summary>
        /// Model data set reached through the result connection. It is used for element managers,
        /// fields and the result record type.
        /// </summary>
        protected IDomainDataSet DomainDataSet
        {
            get { return ResultDataConnection.DomainDataSet; }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Resolves the pipe's final wave speed for a scenario. It reads the pipe's value from the
        /// "Hammer_WaveSpeed" field of the scenario's Hammer alternative, then passes that value
        /// and the scenario's global wave speed to HammerLibrary.GetFinalPipeWaveSpeed.
        /// </summary>
        private double GetPipeWaveSpeed(int elementID, int scenarioID)
        {
            IScenarioManager scenMgr = ResultDataConnection.DomainDataSet.ScenarioManager;
            IScenario scenario = (IScenario)scenMgr.Element(scenarioID);
            int alternativeID = scenario.AlternativeID("Hammer");

            IField waveSpeedAdjPcntField = DomainDataSet.FieldManager.AlternativeField(
                "Hammer_WaveSpeed", HammerAlternativeTypeID, PipeElementTypeID, alternativeID);

            // The unboxing cast assumes the field holds a double. A value of any other type throws
            // InvalidCastException.
            double pipeWaveSpeedAdjPcnt = (double)waveSpeedAdjPcntField.GetValue(elementID);
            double waveSpeed = Syrofen.Idaho.HAMMER.Integration.Support.HammerLibrary.GetFinalPipeWaveSpeed(
                pipeWaveSpeedAdjPcnt, GetGlobalWaveSpeed(scenarioID));

            return waveSpeed;
        }

        /// <summary>
        /// Reads the pipe length from the "IdahoPipeLengthResults" result record rather than from
        /// an input field.
        /// </summary>
        private double GetPipeLength(int elementID)
        {
            IDomainElementManager domainElementMgr = DomainDataSet.DomainElementManager(PipeElementTypeID);
            IField field = domainElementMgr.ResultField("IdahoPipeLengthResults_PipeUnifiedLength", "IdahoPipeLengthResults");

            double length = (double)field.GetValue(elementID);

            return length;
        }

        /// <summary>
        /// Reads the pressure wave speed from the calculation options that the scenario uses for
        /// "HammerNumericalEngine". This is the global value that GetFinalPipeWaveSpeed combines
        /// with the per-pipe value.
        /// </summary>
        private double GetGlobalWaveSpeed(int scenarioID)
        {
            IScenarioManager scenMgr = ResultDataConnection.DomainDataSet.ScenarioManager;
            IScenario scenario = (IScenario)scenMgr.Element(scenarioID);
            int calcOptionsID = scenario.CalculationOptionsID("HammerNumericalEngine");
            ICalculationOptionsManager calcMgr = scenMgr.CalculationOptionsManager("HammerNumericalEngine");
            IField field = calcMgr.CalculationOptionsField("HammerNumericalEngine_PressureWaveSpeed");
            double globalWaveSpeed = (double)field.GetValue(calcOptionsID);

            return globalWaveSpeed;
        }

        /// <summary>
        /// Largest pocket volume of one gas type along a pipe. For types [Vapor, Air, Vapor] with
        /// values [0.2, 0.5, 0.1], asking for Vapor gives 0.2, because the Air point counts as 0.
        /// </summary>
        private double GetMaxGasVolume(HammerBinaryResultFileReader reader, int elementID, HammerVolumeType volumeType)
        {
            double[] pointTypes = GetPointValuesAlongPipe(reader, elementID, ResultType.Point_HmAirPocketType);
            double[] points = GetPointValuesAlongPipe(reader, elementID, ResultType.Point_HmAirPocketVal);

            // Starting at double.MinValue lets a pipe whose matching points are all negative still
            // report its largest value. Any non-matching point lifts the maximum to at least 0.
            double max = double.MinValue;
            
            for (int i = 0; i < points.Length; i++)
            {
                double valueToUse = 0d;
                // pointTypes and points come from separate cache loads and are indexed together,
                // so both rows must have the same length for each pipe.
                if ((int)pointTypes[i] == (int)volumeType)
                {
                    valueToUse = points[i];
                }

                if (valueToUse > max)
                {
                    max = valueToUse;
                }
            }

            // An empty point row means the pipe has no points or the reader did not find it. Both
            // cases give NaN instead of double.MinValue.
            if (points.Length == 0)
            {
                max = Double.NaN;
            }

            return max;
        }

        /// <summary>
        /// Builds a one-pipe collection from a single result type's point values, reusing the
        /// cached point table.
        /// </summary>
        private ICollectionFieldListManager NewLinkPointValueCollection(HammerBinaryResultFileReader reader, int elementID,
            ResultType resultType, string collectionFieldName, string collectionColumnName)
        {
            double[] values = GetPointValuesAlongPipe(reader, elementID, resultType);

            return NewLinkCollection(values, collectionFieldName, collectionColumnName);
        }

        /// <summary>
        /// Builds an empty collection manager for the named HammerPipeResults field, then adds one
        /// row per value, filling only the named column. Other columns keep whatever defaults the
        /// generated table has.
        /// </summary>
        private ICollectionFieldListManager NewLinkCollection(double[] values, string collectionFieldName,
            string collectionColumnName)
        {
            DataTable newCollTable;
            IResultFieldType fieldType =
                (IResultFieldType)HammerResultDataConnection.DomainDataSet.DomainDataSetType()
                    .ResultRecordType("HammerPipeResults").FieldType(collectionFieldName);

            ICollectionFieldListManager newCollMgr = NewEmptyCollectionFieldListManager(fieldType,
                CollectionFieldListManagerBase.NullFilterID, out newCollTable);
            DataColumn column = newCollTable.Columns[collectionColumnName];

            // BeginLoadData suspends notifications, index upkeep and constraint checks while rows
            // are added, and EndLoadData turns them back on. Any constraint violation therefore
            // surfaces only at EndLoadData.
            newCollTable.BeginLoadData();
            for (int i = 0; i < values.Length; i++)
            {
                DataRow newRow = newCollTable.NewRow();
                newRow[column] = values[i];
                newCollTable.Rows.Add(newRow);
            }
            newCollTable.EndLoadData();

            return newCollMgr;
        }

        /// <summary>
        /// Multi-pipe form: calls GetPointValuesAlongPipe per pipe with the same result type. The
        /// table is loaded at most once per reader, type and expiry window, while the link index is
        /// looked up for every pipe.
        /// </summary>
        private ICollectionFieldListManager NewLinkCollection(HammerBinaryResultFileReader reader, HmIDCollection pipeIds,
            ResultType resultType, string collectionFieldName, string collectionColumnName)
        {
            DataTable newCollTable;
            IResultFieldType fieldType =
                (IResultFieldType)HammerResultDataConnection.DomainDataSet.DomainDataSetType()
                .ResultRecordType("HammerPipeResults").FieldType(collectionFieldName);

            ICollectionFieldListManager newCollMgr = NewEmptyCollectionFieldListManager(fieldType, 
                CollectionFieldListManagerBase.NullFilterID, out newCollTable);
            DataColumn column = newCollTable.Columns[collectionColumnName];

            newCollTable.BeginLoadData();
            for (int j = 0; j < pipeIds.Count; j++)
            {
                // A pipe the reader cannot find adds no rows, because the cache returns an empty
                // array for it.
                double[] values = GetPointValuesAlongPipe(reader, pipeIds[j], resultType);
                for (int i = 0; i < values.Length; i++)
                {
                    DataRow newRow = newCollTable.NewRow();
                    newRow[column] = values[i];
                    newCollTable.Rows.Add(newRow);
                }
            }
            newCollTable.EndLoadData();

            return newCollMgr;
        }

        /// <summary>
        /// Each pipe needs both the pocket values and the pocket types, which live in the
        /// single-slot cache under different result types. The two calls below therefore reload the
        /// whole table each time.
        /// </summary>
        private ICollectionFieldListManager NewLinkGasVolumeCollection(HammerBinaryResultFileReader reader, 
            HmIDCollection pipeIds, string collectionFieldName, string collectionColumnName, int gasVolumeType)
        {
            DataTable newCollTable;
            IResultFieldType fieldType =
                (IResultFieldType)HammerResultDataConnection.DomainDataSet.DomainDataSetType()
                .ResultRecordType("HammerPipeResults").FieldType(collectionFieldName);

            ICollectionFieldListManager newCollMgr = NewEmptyCollectionFieldListManager(fieldType,
                CollectionFieldListManagerBase.NullFilterID, out newCollTable);
            DataColumn column = newCollTable.Columns[collectionColumnName];

            newCollTable.BeginLoadData();
            for (int j = 0; j < pipeIds.Count; j++)
            {
                var points = GetPointValuesAlongPipe(reader, pipeIds[j], ResultType.Point_HmAirPocketVal);
                var pointTypes = GetPointValuesAlongPipe(reader, pipeIds[j], ResultType.Point_HmAirPocketType);
                
                for (int i = 0; i < points.Length; i++)
                {
                    DataRow newRow = newCollTable.NewRow();
                    // The type is stored as a double and truncated to int before it is compared
                    // with the requested HammerVolumeType value.
                    if ((int)pointTypes[i] == gasVolumeType)
                    {
                        newRow[column] = points[i];
                    }
                    else
                    {
                        newRow[column] = 0d;
                    }
                    newCollTable.Rows.Add(newRow);
                }
            }
            newCollTable.EndLoadData();

            return newCollMgr;
        }
        
        /// <summary>
        /// Builds the pocket table for a set of pipes, one row per point, with values read directly
        /// from the reader and not from the point caches. Each pipe's rows form a block whose first
        /// row carries the pipe ID and point count.
        /// </summary>
        private ICollectionFieldListManager NewAirAndVaporCollection(HammerBinaryResultFileReader reader,
            HmIDCollection elementIds)
        {
            DataTable newCollTable;
            IResultFieldType fieldType =
                (IResultFieldType)HammerResultDataConnection.DomainDataSet.DomainDataSetType()
                .ResultRecordType("HammerPipeResults").FieldType("AirAndVaporPocketValues");

            ICollectionFieldListManager newCollMgr = NewEmptyCollectionFieldListManager(fieldType,
                CollectionFieldListManagerBase.NullFilterID, out newCollTable);
            DataColumn PipeIDColumn = newCollTable.Columns["AirAndVaporPocketValues_PipeID"];
            DataColumn PointCountColumn = newCollTable.Columns["AirAndVaporPocketValues_PointCount"];
            DataColumn PercentFromStartColumn = newCollTable.Columns["AirAndVaporPocketValues_PercentFromStart"];
            DataColumn MaximumVolumeColumn = newCollTable.Columns["AirAndVaporPocketValues_MaximumVolume"];
            DataColumn GasVolumeColumn = newCollTable.Columns["AirAndVaporPocketValues_GasVolume"];
            DataColumn CollapseCountColumn = newCollTable.Columns["AirAndVaporPocketValues_NumberOfCollapses"];
            DataColumn TypeColumn = newCollTable.Columns["TypeOfVolume"];

            newCollTable.BeginLoadData();
            for (int k = 0; k < elementIds.Count; k++)
            {
                var linkId = elementIds[k];
                
                // All five arrays are indexed by the same i, bounded by maxVolumes.Length, so the
                // other four must be at least that long or the indexing throws.
                double[] pipePercentages = reader.GetPointPercentsDownPipeForLinkID(linkId);
                double[] maxVolumes = reader.GetPointResultForLinkID(ResultType.Point_HmAirPocketVal, linkId);
                double[] pipeEndMeasures = reader.GetPointResultForLinkID(ResultType.Point_HmAirPocketSeverity, linkId);
                double[] pipeDurations = reader.GetPointResultForLinkID(ResultType.Point_HmAirPocketDuration, linkId);
                double[] pipeTypeOfVolumes = reader.GetPointResultForLinkID(ResultType.Point_HmAirPocketType, linkId);

                for (int i = 0; i < maxVolumes.Length; i++)
                {
                    var row = newCollTable.NewRow();

                    // Only the first row of a block names the pipe and its point count. Later rows
                    // leave those columns at their defaults, so a reader of the table groups rows
                    // by those block headers.
                    if (i == 0)
                    {
                        row[PipeIDColumn] = linkId;
                        row[PointCountColumn] = pipePercentages.Length;
                    } 
                    row[PercentFromStartColumn] = pipePercentages[i];
                    row[MaximumVolumeColumn] = maxVolumes[i];
                    // The gas volume column receives the severity result, and the collapse count
                    // column receives the duration result.
                    row[GasVolumeColumn] = pipeEndMeasures[i];
                    row[CollapseCountColumn] = pipeDurations[i];

                    HammerVolumeType type = (HammerVolumeType) ((int)pipeTypeOfVolumes[i]);
                    // Only Vapor maps to TypeOfVolumeEnum.Vapor; every other stored type,
                    // including unknown codes, is labelled Air.
                    row[TypeColumn] = type == HammerVolumeType.Vapor ? TypeOfVolumeEnum.Vapor : TypeOfVolumeEnum.Air;

                    newCollTable.Rows.Add(row);
                }
            }
            newCollTable.EndLoadData();

            return newCollMgr;
        }
        
        /// <summary>
        /// Single-pipe version of the pocket table, with the same column mapping, block header on
        /// row 0, and Vapor-or-Air typing as the multi-pipe overload.
        /// </summary>
        private ICollectionFieldListManager NewAirAndVaporCollection(HammerBinaryResultFileReader reader, int elementID)
        {
            DataTable newCollTable;
            IResultFieldType fieldType =
                (IResultFieldType)HammerResultDataConnection.DomainDataSet.DomainDataSetType()
                .ResultRecordType("HammerPipeResults").FieldType("AirAndVaporPocketValues");

            ICollectionFieldListManager newCollMgr = NewEmptyCollectionFieldListManager(fieldType,
                CollectionFieldListManagerBase.NullFilterID, out newCollTable);
            DataColumn PipeIDColumn = newCollTable.Columns["AirAndVaporPocketValues_PipeID"];
            DataColumn PointCountColumn = newCollTable.Columns["AirAndVaporPocketValues_PointCount"];
            DataColumn PercentFromStartColumn = newCollTable.Columns["AirAndVaporPocketValues_PercentFromStart"];
            DataColumn MaximumVolumeColumn = newCollTable.Columns["AirAndVaporPocketValues_MaximumVolume"];
            DataColumn GasVolumeColumn = newCollTable.Columns["AirAndVaporPocketValues_GasVolume"];
            DataColumn CollapseCountColumn = newCollTable.Columns["AirAndVaporPocketValues_NumberOfCollapses"];
            DataColumn TypeColumn = newCollTable.Columns["TypeOfVolume"];

            // All arrays are read before loading starts. A pipe with no points yields an empty
            // table with no header row.
            double[] pipePercentages = reader.GetPointPercentsDownPipeForLinkID(elementID);
            double[] maxVolumes = reader.GetPointResultForLinkID(ResultType.Point_HmAirPocketVal, elementID);
            double[] pipeEndMeasures = reader.GetPointResultForLinkID(ResultType.Point_HmAirPocketSeverity, elementID);
            double[] pipeDurations = reader.GetPointResultForLinkID(ResultType.Point_HmAirPocketDuration, elementID);
            double[] pipeTypeOfVolumes = reader.GetPointResultForLinkID(ResultType.Point_HmAirPocketType, elementID);

            newCollTable.BeginLoadData();
            for (int i = 0; i < maxVolumes.Length; i++)
            {
                DataRow newRow = newCollTable.NewRow();
                    
                if (i == 0)
                {
                    newRow[PipeIDColumn] = elementID;
                    newRow[PointCountColumn] = pipePercentages.Length;
                } 
                newRow[PercentFromStartColumn] = pipePercentages[i];
                newRow[MaximumVolumeColumn] = maxVolumes[i];
                newRow[GasVolumeColumn] = pipeEndMeasures[i];
                newRow[CollapseCountColumn] = pipeDurations[i];
                HammerVolumeType type = (HammerVolumeType) ((int)pipeTypeOfVolumes[i]);
                newRow[TypeColumn] = type == HammerVolumeType.Vapor ? TypeOfVolumeEnum.Vapor : TypeOfVolumeEnum.Air;

                newCollTable.Rows.Add(newRow);
            }
            newCollTable.EndLoadData();

            return newCollMgr;
        }

        /// <summary>
        /// Same timed cache scheme as the point values, but keyed only by the scenario's reader and
        /// time, because the positions down a pipe do not depend on a result type.
        /// </summary>
        private double[] GetPointPositionsDownPipe(HammerBinaryResultFileReader reader, int elementID)
        {
            // Reload when nothing is cached, when a different scenario reader is passed, or when
            // the timer passes the 30 ms limit. A reload replaces the table for every pipe at
            // once.
            if (m_PointDistancesCache == null || m_PointDistancesCachedReader != reader || m_PointDistanceCacheExpirationTimer.ElapsedMilliseconds > CACHE_EXPIRATION_MS)
            {
                m_PointDistancesCache = reader.GetPointPercentsDownPipeForAllPipes();
                m_PointDistancesCachedReader = reader;
            }
            // Called on hits as well as reloads, after the table is in place. How this affects the
            // next elapsed reading follows HmCodeTimer's Start behaviour.
            m_PointDistanceCacheExpirationTimer.Start();
            int pipeIndex = reader.GetElementIndexForElementID(ElementType.link, elementID);
            // A negative index means the reader does not know the element. The method then returns
            // a fresh empty array rather than throwing, and callers treat that as zero points.
            if (pipeIndex < 0)
            {
                return new double[0];
            }

            // Returns the cached row itself, so callers share the array with the cache.
            return m_PointDistancesCache[pipeIndex];
        }

        /// <summary>
        /// Single-slot cache of one result type's point values for every pipe of one scenario's
        /// reader. A request for another result type or scenario reloads the whole table, so
        /// callers that alternate two types, such as the pocket type and the pocket value, reload
        /// on each call.
        /// </summary>
        private double[] GetPointValuesAlongPipe(HammerBinaryResultFileReader reader, int elementID,ResultType resultType)
        {
            // Any mismatch in reader, result type or age reloads the table for all pipes, even
            // when only one pipe is wanted.
            if (m_PointValuesAlongPipe == null || m_PointValuesCachedReader != reader || m_CachedResultType != (int)resultType || m_PointValueCacheExpirationTimer.ElapsedMilliseconds > CACHE_EXPIRATION_MS)
            {
                m_PointValuesAlongPipe = reader.GetPointResultsAlongLinkForAllPipes(resultType);
                m_PointValuesCachedReader = reader;
                m_CachedResultType = (int) resultType;
            }
            // Started after the table is ready, so a reload's own cost does not count toward the
            // expiry window.
            m_PointValueCacheExpirationTimer.Start();
            int pipeIndex = reader.GetElementIndexForElementID(ElementType.link, elementID);
            if (pipeIndex < 0)
            {
                return new double[0];
            }
            // The row is shared with the cache, which is why GetValue clones it before zeroing
            // pocket values.
            return m_PointValuesAlongPipe[pipeIndex];
        }

        /// <summary>
        /// Reads both end values of one pipe in a single reader call and keeps them, so the usual
        /// Start-then-Stop request pair for the same pipe and result type costs one read. The entry
        /// is replaced only when the scenario's reader, the result type or the element ID changes;
        /// it has no time expiry, unlike the point caches.
        /// </summary>
        private double GetEndpointResultForElementID(
            HammerBinaryResultFileReader reader, 
            ResultType resultType, 
            EndPointSide side,
            int elementID)
        {
            double startValue, stopValue;
            // Hits only when the reader, the result type and the element ID match the last read;
            // any other request overwrites the single entry.
            if (m_IsEndPointDataCached && m_EndPointCachedReader == reader && m_EndPointCachedResultType == resultType && m_EndPointCachedElementID == elementID)
            {
                startValue = m_EndPointCache[0];
                stopValue = m_EndPointCache[1];
            }
            else
            {
                // One reader call returns both ends. The whole key is then overwritten, so an
                // interleaved request for another pipe or result type evicts the previous pair.
                reader.GetPipeEndPointResultsForElementID(resultType, elementID, out startValue, out stopValue);
                m_IsEndPointDataCached = true;
                m_EndPointCachedReader = reader;
                m_EndPointCachedResultType = resultType;
                m_EndPointCachedElementID = elementID;
                m_EndPointCache[0] = startValue;
                m_EndPointCache[1] = stopValue;
            }
            // Any side other than Start, including an undefined enum value, returns the stop
            // value.
            switch (side)
            {
                case EndPointSide.Start:
                    return startValue;
                default:
                    return stopValue;
            }
        }
        #endregion
        /// <summary>
        /// Selects which end of a pipe GetEndpointResultForElementID returns. The cache always
        /// holds both ends, so changing side never triggers a read.
        /// </summary>
        public enum EndPointSide
        {
            Start,
            Stop
        }
    }
}
