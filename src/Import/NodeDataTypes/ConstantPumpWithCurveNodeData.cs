/*
 * Steady-state pump with a curve: handles the nominal flow and code 108 itself and passes every
 * other code to PumpNodeDataBase; HammerPumpType is fixed at SteadyStatePump.
 */
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
	/// <summary>
	/// Data class for load Hamer Node type 14 (Constant Speed Pump: Hdi externally "Steady State Pump with Curve").
	/// </summary>
   public class ConstantPumpWithCurveNodeData : PumpNodeDataBase
	{
      public ConstantPumpWithCurveNodeData() : base(HammerNodeType.ConstantSpeedPumpWithCurve)
      { }

      /// <summary>
      /// Returns HammerPumpTypeEnum.SteadyStatePump
      /// </summary>
      public override HammerPumpTypeEnum HammerPumpType
      {
         get
         {
            return HammerPumpTypeEnum.SteadyStatePump;
         }
      }

      protected override bool LoadNodeSpecificParameter(Syrofen.Calculations.Hammer.Support.HammerFileIOReader reader, byte type)
      {
         switch (type)
         {
            case Keywords.NOMINAL_FLOW:
               float nominalFlow = reader.ReadFloat();
               // A NaN nominal flow is consumed but ignored, leaving the inherited m_NominalFlow
               // at its previous value.
               if (!float.IsNaN(nominalFlow))
                  m_NominalFlow = nominalFlow;
               break;
            case 108:
               // Code 108 is consumed and discarded so its value is not handed to the base loader.
               reader.ReadFloat();
               break;
            default:
               return base.LoadNodeSpecificParameter(reader, type);
         }
         return true;
      }
	}
}
