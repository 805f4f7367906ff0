/*
 * Air valve node data: reads five floats from the node's parameter block (the initial gas volume,
 * a transition volume and three diameters) and exposes them read-only. Codes it does not know
 * return false so HammerNodeData skips their values; any value whose code is absent stays 0.
 */
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
   /// <summary>
   /// Data class for load Hamer Node type 76 (Air Valve).
   /// </summary>
   public class AirValveNodeData: HammerNodeData
   {
      private float m_InitialVolumeOfGas;
      private float m_TransitionVolume;
      private float m_SmallOutflowDiameter;
      private float m_LargeOutflowDiameter;
      private float m_InflowDiameter;

      public AirValveNodeData() : base(HammerNodeType.AirValve)
      { }

      public float InitialVolumeOfGas
      {
         get
         {
            return m_InitialVolumeOfGas;
         }
      }

      public float TransitionVolume
      {
         get
         {
            return m_TransitionVolume;
         }
      }

      public float SmallOutflowDiameter
      {
         get
         {
            return m_SmallOutflowDiameter;
         }
      }

      public float LargeOutflowDiameter
      {
         get
         {
            return m_LargeOutflowDiameter;
         }
      }

      public float InflowDiameter
      {
         get
         {
            return m_InflowDiameter;
         }
      }

      protected override bool LoadNodeSpecificParameter(Syrofen.Calculations.Hammer.Support.HammerFileIOReader reader, byte type)
      {
         switch (type)
         {
            // The generic DIAMETER code fills the small outflow diameter; the large outflow and
            // inflow diameters come from codes 41 and 42.
            case Keywords.DIAMETER:
               m_SmallOutflowDiameter = reader.ReadFloat();
               break;
            case Keywords.AIR_INITIAL_VOLUME:
               m_InitialVolumeOfGas = reader.ReadFloat();
               break;
            case 40:
               m_TransitionVolume = reader.ReadFloat();
               break;
            case 41:
               m_LargeOutflowDiameter = reader.ReadFloat();
               break;
            case 42:
               m_InflowDiameter = reader.ReadFloat();
               break;
            default:
               // Returning false here, rather than calling the base method, leaves the skipping of
               // the value to the loop in HammerNodeData.
               return false;
         }
         return true;
      }
   }
}
