/*
 * Air valve node between two pipes: from the node's parameter block it reads the DIAMETER code,
 * and code 39 as the time to close, both as floats. Any other code returns false so the base
 * loader skips its value; both properties are read-only and stay 0 when their code is absent.
 */
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
	/// <summary>
	/// Data class for load Hamer Node type 72 (Air Valve Between 2 Pipes).
	/// </summary>
	public class AirValveBetween2PipesNodeData: HammerNodeData
	{
      private float m_TimeToClose;
      private float m_Diameter;
      public AirValveBetween2PipesNodeData() : base(HammerNodeType.AirValveBetweenTwoPipes)
		{ }

      public float TimeToClose
      {
         get
         {
            return m_TimeToClose;
         }
      }

      public float Diameter
      {
         get
         {
            return m_Diameter;
         }
      }

      protected override bool LoadNodeSpecificParameter(Syrofen.Calculations.Hammer.Support.HammerFileIOReader reader, byte type)
      {
         switch (type)
         {
            case Keywords.DIAMETER:
               m_Diameter = reader.ReadFloat();
               break;
            case 39:
               m_TimeToClose = reader.ReadFloat();
               break;
            default:
               return false;
         }
         return true;
      }
	}
}
