/*
 * Reads one scenario-wide result value from a hammer scenario's binary output file. GetValue first
 * checks that the connection has results for the scenario, then gets that scenario's reader
 * through the connection cast to its hammer type. It then switches on the field name to pick a
 * system-section double or integer item. Missing results and unmatched names come back as NaN.
 */
using System;
using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;

namespace Syrofen.Calculations.Hammer.Domain
{
   
   public class HammerScenarioResultRecordDataBroker : ResultRecordDataBrokerBase
   {
      #region Constructors 

      /// <summary>
      /// The record type name given to the base is the prefix shared by most field names matched in
      /// GetValue.
      /// </summary>
      public HammerScenarioResultRecordDataBroker(IResultDataConnection resultDataConnection)
         : base(resultDataConnection, "HmiScenarioResultRecord")
      { }

      #endregion 

      #region Public Methods 

      public override object GetValue(int elementID, int scenarioID, string fieldTypeName, int timeStep)
      {
         // A scenario without results yields NaN before any reader is requested.
         if (!ResultDataConnection.HasResults(scenarioID))
            return Double.NaN;

         HammerBinaryResultFileReader resultReader = HammerResultDataConnection.GetOutputReader(scenarioID);

         switch(fieldTypeName)
         {
            // double valued items
            case "HmiScenarioResultRecord_TimeStep":
               // Double items are returned boxed as double, while the integer items below come
               // back boxed as int, so callers get mixed value types.
               return resultReader.GetSystemDoubleValue(SystemDataSectionDoubleItem.TimeStep);
            case "HmiScenarioResultRecord_TotalSimulatedTime":
               return resultReader.GetSystemDoubleValue(SystemDataSectionDoubleItem.TotalSimulatedTime);
            case "HmiScenarioResultRecord_SpecificGravity":
               return resultReader.GetSystemDoubleValue(SystemDataSectionDoubleItem.SpecificGravity);
            case "HmiScenarioResultRecord_WaveSpeed":
               double waveSpeed = resultReader.GetSystemDoubleValue(SystemDataSectionDoubleItem.WaveSpeed);
               // A stored wave speed of exactly zero is reported as NaN. For example, 0 gives NaN
               // and 1200 gives 1200.
               if (waveSpeed == 0) { return Double.NaN; }
               return waveSpeed;
            case "HmiScenarioResultRecord_VaporPressure":
               return resultReader.GetSystemDoubleValue(SystemDataSectionDoubleItem.VaporPressure);

            // int valued items
            case "HmiScenarioResultRecord_NumberOfTimeSteps":
               return resultReader.GetSystemIntegerValue(SystemDataSectionIntegerItem.NumberOfTimeSteps);
            case "HmiScenarioResultRecord_NumberOfNodes":
               return resultReader.GetSystemIntegerValue(SystemDataSectionIntegerItem.NumberOfNodes);
            case "HmiScenarioResultRecord_NumberOfPipes":
               return resultReader.GetSystemIntegerValue(SystemDataSectionIntegerItem.NumberOfPipes);
            case "HmiScenarioResultRecord_NumberOfReportPaths":
               return resultReader.GetSystemIntegerValue(SystemDataSectionIntegerItem.NumberOfReportPaths);
            case "HammerSummaryStatus":
               return 0;

            // An unrecognised field name returns NaN rather than throwing.
            default:
               return Double.NaN;
         }
         
      }

      public override Array GetValuesOverTime(int elementID, int scenarioID, string fieldTypeName)
      {
         return null;
      }

      #endregion
       
      #region Properties 
       
      protected HammerResultDataConnection HammerResultDataConnection
      {
         // The connection passed to the constructor must be a HammerResultDataConnection, or this
         // cast throws InvalidCastException when first used.
         get { return (HammerResultDataConnection) ResultDataConnection; }
      }

      #endregion 
   }
}
