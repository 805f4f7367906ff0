#region Using Statements
using System;
using System.Linq;
using System.Collections;
using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Support.Support;
#endregion

namespace Syrofen.Calculations.Hammer.Domain
{
	/// <summary>
	/// Result broker for the field set named "HammerHydroTankResults"; every value it returns comes
	/// from the engine's binary result file for the requested scenario.
	/// </summary>
	public class HammerHydroTankResultRecordDataBroker : Syrofen.Domain.ModelingObjects.ResultRecordDataBrokerBase
	{
		#region Constructors
		/// <summary>
		/// This result record data broker deals with all results associated with a tank element.
		/// </summary>
		public HammerHydroTankResultRecordDataBroker(Syrofen.Domain.IResultDataConnection resultDataConnection)
			: base(resultDataConnection, "HammerHydroTankResults")
		{ }
		#endregion

		#region Methods
		/// <summary>
		/// Gets the value of the given element given the specified arguments.
		/// </summary>
		public override object GetValue(int elementID, int scenarioID, string fieldTypeName, int timeStep)
		{
			// Without results for the scenario, NaN marks the value as absent instead of failing,
			// so callers must treat NaN as "no result".
			if (!ResultDataConnection.HasResults(scenarioID))
			{
				return Double.NaN;
			}

			// The reader is fetched per scenario, so values from different scenarios never mix.
			HammerBinaryResultFileReader reader = HammerResultDataConnection.GetOutputReader(scenarioID);
			
			// Only peak and low values are read here, so the time step argument never changes the
			// result. Any field name not listed falls through to NaN.
			switch (fieldTypeName)
			{
				case "HammerHydroTankResults_MaximumTransientGasPressure": //Maximum Transient Gas Pressure
					return reader.GetResultForElementID(ResultType.PresMax, ElementType.Tank, elementID);

				case "HammerHydroTankResults_MinimumTransientGasPressure": //Minimum Transient Gas Pressure
					return reader.GetResultForElementID(ResultType.PresMin, ElementType.Tank, elementID);

				case "HammerHydroTankResults_MaximumTransientGasVolume": //Maximum Transient Gas Volume
					return reader.GetResultForElementID(ResultType.GasVolMax, ElementType.Tank, elementID);

				case "HammerHydroTankResults_MinimumTransientGasVolume": //Minimum Transient Gas Volume
					return reader.GetResultForElementID(ResultType.GasVolMin, ElementType.Tank, elementID);

				case "HammerHydroTankResults_MaximumTransientWaterLevel": //Maximum Transient Water Level
					return reader.GetResultForElementID(ResultType.HeadMax, ElementType.Tank, elementID);

				case "HammerHydroTankResults_MinimumTransientWaterLevel": //Minimum Transient Water Level
					return reader.GetResultForElementID(ResultType.HeadMin, ElementType.Tank, elementID);

				default:
					return Double.NaN;
			}


		}
		/// <summary>
		/// Gets the values for the given element IDs given the specified arguments.
		/// </summary>
		public override System.Collections.IDictionary GetValuesForElementIDs(Syrofen.Support.Support.HmIDCollection elementIDs, int scenarioID, string fieldTypeName, int timeStep)
		{
			if (!ResultDataConnection.HasResults(scenarioID))
			{
				// Returns an empty dictionary when there are no results, so callers get no entries
				// at all rather than NaN entries.
				return new HmIDToDoubleHashtable();
			}

			HammerBinaryResultFileReader reader = HammerResultDataConnection.GetOutputReader(scenarioID);

			IHmIDToDoubleDictionary resultDictionary = new HmIDToDoubleHashtable(elementIDs.Count);
			for (int i = 0; i < elementIDs.Count; i++)
			{
				int elementID = elementIDs[i];
				// The cast to double assumes GetValue returns a boxed double; both the NaN
				// branches and the reader results must keep that type or this cast throws.
				resultDictionary[elementID] = (double)GetValue(elementID, scenarioID, fieldTypeName, timeStep);
			}

			return resultDictionary;
		}
		/// <summary>
		/// Not supported for this class.
		/// </summary>
		public override Array GetValuesOverTime(int elementID, int scenarioID, string fieldTypeName)
		{
			// An empty array signals that this broker keeps no time history for tanks.
			return new double[0];
		}
		#endregion

		#region Properties
		protected HammerResultDataConnection HammerResultDataConnection
		{
			// The cast throws if the connection given to the constructor is of any other
			// connection type.
			get { return (HammerResultDataConnection)ResultDataConnection; }
		}
		protected Syrofen.Domain.IDomainDataSet DomainDataSet
		{
			get { return ResultDataConnection.DomainDataSet; }
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Get the active alternative ID for this element type and alternative name.
		/// This is the same algorithm being used in the alternative engine dialogs, etc
		/// </summary>
		private int GetActiveAlternativeID(string standardAlternativeName)
		{
			// The alternative is always taken from the active scenario, never from the scenario
			// passed to GetValue.
			int activeScenarioID = DomainDataSet.ScenarioManager.ActiveScenarioID;
			Syrofen.Domain.IScenario activeScenario = (Syrofen.Domain.IScenario)DomainDataSet.ScenarioManager.Element(activeScenarioID);
			int basedOnAlternativeID = activeScenario.AlternativeID(standardAlternativeName);

			return basedOnAlternativeID;
		}

        /// <summary>
        /// We defined custom methods because we need to pass in the old style element type
        /// </summary>
        private Syrofen.Support.Support.IField GetAlternativeField(string standardAlternativeName, string standardFieldName, Syrofen.Domain.DomainElementType domainElementType)
        {
            Syrofen.Domain.IAlternativeManager alternativeManager = DomainDataSet.AlternativeManager(standardAlternativeName);
            int activeAlternativeID = GetActiveAlternativeID(standardAlternativeName);

            // The element type is passed as its integer value because the alternative manager
            // takes the type as an int.
            return alternativeManager.AlternativeField(standardFieldName, (int)domainElementType, activeAlternativeID);
        }

		#endregion
	}
}
