/*
 * Serves turbine result values for a scenario from that scenario's binary output reader. GetValue
 * maps each of four field type names to a result type and asks the reader for one element's value.
 * It gives NaN when the scenario has no results or the name is unknown. GetValuesForElementIDs
 * repeats GetValue for each ID to fill a dictionary, and no time series is offered.
 */
using System;
using Syrofen.Support.Library;
using Syrofen.Support.Support;
using Syrofen.Support.User;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Framework.Support;
using Syrofen.Calculations.Hammer.ResultReader;

namespace Syrofen.Calculations.Hammer.Domain
{
    public class HammerTurbineResultRecordDataBroker : ResultRecordDataBrokerBase
    {
        #region Constructors
        public HammerTurbineResultRecordDataBroker(IResultDataConnection resultDataConnection)
            : base(resultDataConnection, "HammerTurbineResults")
        {
        }
        #endregion

        #region ResultRecordDataBrokerBase Implementation

        /// <summary>
        /// timeStep is not consulted; the field name alone picks the result, which is always looked
        /// up under the junction element type.
        /// </summary>
        public override object GetValue(int elementID, int scenarioID, string fieldTypeName, int timeStep)
        {
            if (!ResultDataConnection.HasResults(scenarioID))
            {
                return double.NaN;
            }
            
            HammerBinaryResultFileReader o_outputReader = HammerResultDataConnection.GetOutputReader(scenarioID);

            switch (fieldTypeName)
            {
                case "HammerTurbineResults_MaximumTransientGatePosition":
                    return o_outputReader.GetResultForElementID(ResultType.MaximumOverallGatePosition, ElementType.Junction, elementID);
                case "HammerTurbineResults_MinimumTransientGatePosition":
                    return o_outputReader.GetResultForElementID(ResultType.MinimumOverallGatePosition, ElementType.Junction, elementID);
                case "HammerTurbineResults_MaximumTransientSpeed":
                    return o_outputReader.GetResultForElementID(ResultType.MaximumOverallSpeed, ElementType.Junction, elementID);
                case "HammerTurbineResults_MinimumTransientSpeed":
                    return o_outputReader.GetResultForElementID(ResultType.MinimumOverallSpeed, ElementType.Junction, elementID);
                default:
                    return double.NaN;
            }
        }

        public override System.Collections.IDictionary GetValuesForElementIDs(HmIDCollection elementIDs, int scenarioID, string fieldTypeName, int timeStep)
        {
            if (!ResultDataConnection.HasResults(scenarioID))
            {
                // When the scenario has no results this returns an empty dictionary, not a
                // dictionary of NaN entries.
                return new HmIDToDoubleHashtable();
            }

            HammerBinaryResultFileReader outputReader = HammerResultDataConnection.GetOutputReader(scenarioID);
            IHmIDToDoubleDictionary returnDictionary = new HmIDToDoubleHashtable(elementIDs.Count);

            for (int index = 0; index < elementIDs.Count; index++)
            {
                int id = elementIDs[index];
                // Each ID goes through GetValue, which rechecks for results and fetches the reader
                // again, so an unknown field name yields a NaN entry for every ID.
                returnDictionary[id] = (double)GetValue(id, scenarioID, fieldTypeName, timeStep);
            }
            
            return returnDictionary;

        }

        public override Array GetValuesOverTime(int elementID, int scenarioID, string fieldTypeName)
        {
            // Always returns an empty array, whatever element, scenario or field is asked for.
            return new double[0];
        }

        #endregion

        protected HammerResultDataConnection HammerResultDataConnection
        {
            // The cast throws InvalidCastException if the broker was built with a connection of
            // another type.
            get { return (HammerResultDataConnection)ResultDataConnection; }
        }



    }

}
