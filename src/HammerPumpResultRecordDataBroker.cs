/*
 * Serves the maximum and minimum transient pump speeds of a scenario from the binary result reader
 * that the Hammer result connection keeps for each scenario. Bulk requests loop over the element
 * IDs through GetValue. Any other field name, or a scenario without results, gives NaN, and bulk
 * requests for a scenario without results get an empty table.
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
	/// Registered under the record type name "HammerPumpResults"; both handled field names carry
	/// that prefix.
	/// </summary>
	public class HammerPumpResultRecordDataBroker : ResultRecordDataBrokerBase
    {

        #region Constructors

        /// Class constructor
        public HammerPumpResultRecordDataBroker(IResultDataConnection resultDataConnection) : base(resultDataConnection, "HammerPumpResults") { }

        #endregion

        #region Public methods

        public override object GetValue(int elementID, int scenarioID, string fieldTypeName, int timeStep)
        {
            // Returning NaN here avoids GetOutputReader, which would otherwise create a reader
            // entry for a scenario with no result file.
            if(!ResultDataConnection.HasResults(scenarioID))
                return double.NaN;

            HammerBinaryResultFileReader outputReader = HammerResultDataConnection.GetOutputReader(scenarioID);

            switch (fieldTypeName)
			{
                case "HammerPumpResults_MaximumTransientSpeed":
                    // Pump results are read with ElementType.Pump, so the ID is looked up among
                    // pump records, not node records.
                    return outputReader.GetResultForElementID(ResultType.MaximumPumpSpeed, ElementType.Pump, elementID);

                case "HammerPumpResults_MinimumTransientSpeed":
                    return outputReader.GetResultForElementID(ResultType.MinimumPumpSpeed, ElementType.Pump, elementID);
            }
			return double.NaN;
		}

        public override IDictionary GetValuesForElementIDs(HmIDCollection elementIDs, int scenarioID, string fieldTypeName, int timeStep)
        {
            if(!ResultDataConnection.HasResults(scenarioID))
                return new HmIDToDoubleHashtable();

            HammerBinaryResultFileReader outputReader = HammerResultDataConnection.GetOutputReader(scenarioID);

            IHmIDToDoubleDictionary results = new HmIDToDoubleHashtable(elementIDs.Count);
            for(int index = 0; index < elementIDs.Count; index++)
            {
                int elementID = elementIDs[index];

                // Each value is unboxed from GetValue's object result, so GetValue must return a
                // boxed double.
                results[elementID] = (double)GetValue(elementID, scenarioID, fieldTypeName, timeStep);
            }

            return results;
		}

        public override Array GetValuesOverTime(int elementID, int scenarioID, string fieldTypeName)
        {
            // No time series is produced, and GetValue likewise ignores timeStep.
            return new double[0];
        }

		#endregion

		#region Protected methods

        protected HammerResultDataConnection HammerResultDataConnection
        {
            get {return (HammerResultDataConnection)ResultDataConnection; }
        }

		#endregion

    }
}
