/*
 * Check valve node between two pipes: reads the initial flow, code 30 as the upstream pipe label
 * and code 14 as the threshold pressure, returning false for other codes so their values are
 * skipped. Because it implements IHammerDirectedNodeData, HammerNodeData.IsDirectedNodeType
 * reports true for it.
 */
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
	/// <summary>
	/// Data class for load Hamer Node type 11 (Check Valve Between 2 Pipes).
	/// </summary>
	public class CheckValveBetween2PipesNodeData: HammerNodeData, IHammerDirectedNodeData
	{
      private float m_InitialFlow;
      private string m_UpstreamPipe;
      private float m_ThresholdPressure;
		public CheckValveBetween2PipesNodeData() : base(HammerNodeType.CheckValveBetweenTwoPipes) 
		{ }


      public float InitialFlow
      {
         get
         {
            return m_InitialFlow;
         }
      }

      public string UpstreamPipeLabel
      {
         get
         {
            return m_UpstreamPipe;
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
            case 30:
               // Read as a string, unlike the float codes; UpstreamPipeLabel is null when the code
               // is absent.
               m_UpstreamPipe = reader.ReadString();
               break;
            case 14:
               m_ThresholdPressure = reader.ReadFloat();
               break;
            default:
               return false;
         }
         return true;
      }
	}
}
