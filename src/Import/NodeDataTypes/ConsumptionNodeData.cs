/*
 * Consumption node: code 1 is read as the initial pressure and code 2 as the demand, and other
 * codes return false and are skipped. AdjustDemandForPipeFlow adds a flow onto the demand after
 * loading.
 */
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
	/// <summary>
   /// Data class for load Hamer Node type 65 (Consumption Node).
	/// </summary>
	public class ConsumptionNodeData: HammerNodeData
	{
      private float m_Demand;
      private float m_InitialPressure;
		public ConsumptionNodeData() : base(HammerNodeType.ConsumptionNode)
		{ }

      public void AdjustDemandForPipeFlow(float flow)
      {
         // A NaN demand counts as 0 before adding, so NaN plus 2.5 gives 2.5, while 1.0 plus -0.4
         // gives 0.6; a negative flow lowers the demand.
         if(float.IsNaN(m_Demand))
            m_Demand = 0.0f;

         m_Demand += flow;
      }

      public float Demand
      {
         get
         {
            return m_Demand;
         }
      }


      public float InitialPressure
      {
         get
         {
            return m_InitialPressure;
         }
      }

      protected override bool LoadNodeSpecificParameter(Syrofen.Calculations.Hammer.Support.HammerFileIOReader reader, byte type)
      {
         switch (type)
         {
            case 1:
               m_InitialPressure = reader.ReadFloat();
               break;
            case 2:
               m_Demand = reader.ReadFloat();
               break;
            default:
               return false;
         }
         return true;
      }
	}
}
