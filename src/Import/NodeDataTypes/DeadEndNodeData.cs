/*
 * Dead-end node data that reads only code 3, as the initial vapour volume. Every other code
 * returns false so HammerNodeData skips its value, and the volume stays 0 when code 3 is absent.
 */
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
   /// <summary>
   /// Data class for load Hamer Node type 79 (Dead End).
   /// </summary>
   public class DeadEndNodeData : HammerNodeData
   {
      private float m_InitialVapourVolume;

      public DeadEndNodeData()
          : base(HammerNodeType.DeadEndNode)
      {
      }

      public float InitialVapourVolume
      {
         get
         {
            return m_InitialVapourVolume;
         }
      }

      protected override bool LoadNodeSpecificParameter(Syrofen.Calculations.Hammer.Support.HammerFileIOReader reader, byte type)
      {
         switch (type)
         {
            case 3:
               m_InitialVapourVolume = reader.ReadFloat();
               break;
            default:
               return false;
         }
         return true;
      }
   }

}
