/*
 * Steady-state pump at a reservoir: reads the water level, and code 1 as the pressure head. It
 * consumes and discards the nominal flow and code 108 floats, and passes every other code to
 * PumpNodeDataBase. HammerPumpType always reports SteadyStatePump.
 */
using System;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
	/// <summary>
	/// Data class for load Hamer Node type 19 (Constant Speed Pump At Reservoir: Hdi externally "Steady State Pump with Node").
	/// </summary>

   public class ConstantPumpAtReservoir : PumpNodeDataBase
	{
      private float m_PressureHead;
      /// <summary>
      /// NaN marks a water level that never appeared in the file; PressureHead has no such marker
      /// and stays 0.
      /// </summary>
      private float m_WaterLevel = Single.NaN;
      public ConstantPumpAtReservoir() : base(HammerNodeType.ConstantSpeedPumpAtReservoir)
      {
      }

      public float WaterLevel
      {
         get
         {
            return m_WaterLevel;
         }
      }

      public float PressureHead
      {
         get
         {
            return m_PressureHead;
         }
      }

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
            case Keywords.WATER_LEVEL:
               m_WaterLevel = reader.ReadFloat();
               break;
            case 1:
               m_PressureHead = reader.ReadFloat();
               break;
            case Keywords.NOMINAL_FLOW:
               // Read and dropped here rather than left to the base class, so the base loader
               // never sees this code for this node type.
               reader.ReadFloat(); //nominal flow
               break;
            case 108:
               reader.ReadFloat();
               break;
            default:
               return base.LoadNodeSpecificParameter(reader, type);
         }
         return true;
      }
	}
}
