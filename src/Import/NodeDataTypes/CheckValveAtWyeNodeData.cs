/*
 * Check valve at a wye node: reads the initial flow; code 14 as the threshold pressure; code 31 as
 * the label of the pipe holding the check, read as a string; and code 32 as a flow direction, read
 * as an integer. Other codes return false so the base loader skips their values.
 */
using System;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
	/// <summary>
	/// Data class for load Hamer Node type 12 (Check Valve At Wye).
	/// </summary>
	public class CheckValveAtWyeNodeData: HammerNodeData
	{
      private float m_InitialFlow;
      private string m_PipeWithCheck;
      private CheckValveFlowDirectionEnum m_FlowDirection;
      private float m_ThresholdPressure;

		public CheckValveAtWyeNodeData() : base(HammerNodeType.CheckValveAtWye)
		{}

      public float InitialFlow
      {
         get
         {
            return m_InitialFlow;
         }
      }

      public string PipeWithCheck
      {
         get
         {
            return m_PipeWithCheck;
         }
      }

      public CheckValveFlowDirectionEnum FlowDirection
      {
         get
         {
            return m_FlowDirection;
         }
      }

      public float ThresholdPressure
      {
         get
         {
            return m_ThresholdPressure;
         }
      }

      protected override bool LoadNodeSpecificParameter(Syrofen.Calculations.Hammer.Support.HammerFileIOReader reader, byte type)
      {
         switch (type)
         {
            case Keywords.INITIAL_FLOW:
               m_InitialFlow = reader.ReadFloat();
               break;
            case 14:
               m_ThresholdPressure = reader.ReadFloat();
               break;
            case 31:
               m_PipeWithCheck = reader.ReadString();
               break;
            case 32:
               // The integer is always consumed so the reader stays aligned. A value outside
               // CheckValveFlowDirectionEnum is dropped, and FlowDirection keeps its previous
               // value, initially the enum's zero value.
               int flow = reader.ReadInt();
               if(Enum.IsDefined(typeof(CheckValveFlowDirectionEnum), flow))
                  m_FlowDirection  = (CheckValveFlowDirectionEnum)flow;
               break;
            default:
               return false;
         }
         return true;
      }
	}
}
