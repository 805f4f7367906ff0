/*
 * Answers queries for transient node results by reading them from the binary result reader that
 * the Hammer result connection keeps for each scenario. GetValue maps a field name to a result
 * type and reads it for one node. GetValuesForElementIDs loops over the IDs through GetValue. A
 * scenario without results gives NaN, or an empty table for bulk requests, and unhandled field
 * names give NaN. Time-series requests always get an empty array.
 */
using System;
using System.Collections;

using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Support.Library;

using Syrofen.Support;
using Syrofen.Support.Support;
using Syrofen.Support.User;

namespace Syrofen.Calculations.Hammer.Domain
{
	/// <summary>
	/// Registered with the base under the record type name "HammerNodeResults", which is also the
	/// prefix of every field name GetValue matches.
	/// </summary>
	public class HammerNodeResultRecordDataBroker
        : ResultRecordDataBrokerBase
    {
        #region Constructors

        /// Class constructor
		public HammerNodeResultRecordDataBroker(IResultDataConnection resultDataConnection) : base(resultDataConnection, "HammerNodeResults") { }

        #endregion

        #region Public methods

        public override object GetValue(int elementID, int scenarioID, string fieldTypeName, int timeStep)
        {
            // Without results, GetValue returns NaN before GetOutputReader runs, so no reader
            // entry is created for the scenario.
            if(!ResultDataConnection.HasResults(scenarioID))
                return double.NaN;

            // Fetches the scenario's cached reader; GetOutputReader creates an unopened one on
            // first request.
            HammerBinaryResultFileReader outputReader = HammerResultDataConnection.GetOutputReader(scenarioID);

            switch (fieldTypeName)
			{
                case "HammerNodeResults_MaximumTransientHead":
                    return outputReader.GetResultForElementID(ResultType.MaximumHead, ElementType.Node, elementID);

                case "HammerNodeResults_MaximumTransientPressure":
                    return outputReader.GetResultForElementID(ResultType.MaximumPressure, ElementType.Node, elementID);

                case "HammerNodeResults_MinimumTransientHead":
                    return outputReader.GetResultForElementID(ResultType.MinimumHead, ElementType.Node, elementID);

                case "HammerNodeResults_MinimumTransientPressure":
                    return outputReader.GetResultForElementID(ResultType.MinimumPressure, ElementType.Node, elementID);

                case "HammerNodeResults_MaximumTransientAirVolume":
                    // Both the domain element type and the valve type reported by the reader
                    // decide this field: only a node that is not a HammerAirValve element and
                    // whose reported valve type is Air gets a value; every other node falls
                    // through to NaN.
                    DomainElementType type = (DomainElementType)this.ResultDataConnection.DomainDataSet.DomainElementTypeID(elementID);
                    if(type != DomainElementType.HammerAirValve &&
                        (AirValveTypeResult)(outputReader.GetResultForElementID(ResultType.NodeValveType, ElementType.Node, elementID)) == AirValveTypeResult.Air)
                    {
                        return outputReader.GetResultForElementID(ResultType.MaximumSurgeAirVolume, ElementType.Node, elementID);
                    }
		            break;
                // Reads the same MaximumSurgeAirVolume result as the air case, but only when the
                // reported valve type is Vacuum, so for a given node at most one of the two volume
                // fields is a number.
                case "HammerNodeResults_MaximumTransientVaporVolume":
                    DomainElementType type2 = (DomainElementType)this.ResultDataConnection.DomainDataSet.DomainElementTypeID(elementID);
                    if(type2 != DomainElementType.HammerAirValve &&
                        (AirValveTypeResult)(outputReader.GetResultForElementID(ResultType.NodeValveType, ElementType.Node, elementID)) == AirValveTypeResult.Vacuum)
                    {
                        return outputReader.GetResultForElementID(ResultType.MaximumSurgeAirVolume, ElementType.Node, elementID);
                    }
		            break;
            }
			// Reached by unknown field names and by the two volume cases whose conditions fail.
			return double.NaN;
		}

        /// <summary>
        /// With no results the table is empty rather than filled with NaN; otherwise it has one
        /// entry per ID, and an unhandled field name gives NaN entries.
        /// </summary>
        public override IDictionary GetValuesForElementIDs(HmIDCollection elementIDs, int scenarioID, string fieldTypeName, int timeStep)
        {
            if(!ResultDataConnection.HasResults(scenarioID))
                return new HmIDToDoubleHashtable();

            HammerBinaryResultFileReader outputReader = HammerResultDataConnection.GetOutputReader(scenarioID);

            IHmIDToDoubleDictionary results = new HmIDToDoubleHashtable(elementIDs.Count);
            for(int index = 0; index < elementIDs.Count; index++)
            {
                int elementID = elementIDs[index];

                // The unboxing cast requires GetValue to return a boxed double, which holds on its
                // NaN paths; each call repeats the HasResults check.
                results[elementID] = (double)GetValue(elementID, scenarioID, fieldTypeName, timeStep);
            }

            return results;
		}

        /// <summary>
        /// GetValue ignores timeStep, and this method returns an empty series for every element and
        /// field.
        /// </summary>
        public override Array GetValuesOverTime(int elementID, int scenarioID, string fieldTypeName)
        {
            return new double[0];
        }

		#endregion
		#region Protected methods

        /// <summary>
        /// Casts the base connection, so it throws InvalidCastException if the broker was built
        /// with any other connection type.
        /// </summary>
        protected HammerResultDataConnection HammerResultDataConnection
        {
            get {return (HammerResultDataConnection)ResultDataConnection; }
        }
        protected IDomainDataSet DomainDataSet
        {
            get {return ResultDataConnection.DomainDataSet; }
        }

		#endregion
		#region Private methods

        private int GetActiveAlternativeID(string standardAlternativeName)
        {
			int activeScenarioID = DomainDataSet.ScenarioManager.ActiveScenarioID;
            IScenario activeScenario = (IScenario) DomainDataSet.ScenarioManager.Element(activeScenarioID);
			return activeScenario.AlternativeID(standardAlternativeName);
        }

        private Syrofen.Support.Support.IField GetAlternativeField(string standardAlternativeName, string standardFieldName, DomainElementType domainElementType)
        {
            IAlternativeManager alternativeManager = DomainDataSet.AlternativeManager(standardAlternativeName);
            int activeAlternativeID = GetActiveAlternativeID(standardAlternativeName);

            return alternativeManager.AlternativeField(standardFieldName, (int)domainElementType, activeAlternativeID);
        }

		#endregion

    }
}
