/*
 * Differential surge tank node data: reads the tank diameter, the inner and outer riser diameters,
 * the junction elevation, a single-orifice elevation, the two double-orifice elevations and the
 * top-of-tank elevation, each as a float from its own code. Codes it does not handle go to
 * SurgeTankBaseNodeData.LoadNodeSpecificParameter rather than returning false, so the base class
 * gets its chance at them.
 */
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
	/// <summary>
	/// Data class for load Hamer Node type 21 (Differential Surge Tank).
	/// </summary>
	public class DifferentialSurgeTankNodeData: SurgeTankBaseNodeData
	{
      private float m_Diameter;
      private float m_InternalRiserDiameter;
      private float m_ExternalRiserDiameter;
      private float m_JunctionElevation;
      private float m_OrificeElevation;
      private float m_ElevationOfRiserTop;
      private float m_ElevationOfBaseTop;
		public DifferentialSurgeTankNodeData() : base(HammerNodeType.DifferentialSurgeTank)
		{ }

      public float Diameter
      {
         get
         {
            return m_Diameter;
         }
      }

      public float InternalRiserDiameter
      {
         get
         {
            return m_InternalRiserDiameter;
         }
      }

      public float ExternalRiserDiameter
      {
         get
         {
            return m_ExternalRiserDiameter;
         }
      }

      public float JunctionElevation
      {
         get
         {
            return m_JunctionElevation;
         }
      }

      /// <summary>
      /// When there is a single orifice.
      /// </summary>
      public float OrificeElevation
      {
         get
         {
            return m_OrificeElevation;
         }
      }

      /// <summary>
      /// When there is a double orifice, top of riser elevation.
      /// </summary>
      public float ElevationOfRiserTop
      {
         get
         {
            return m_ElevationOfRiserTop;
         }
      }

      /// <summary>
      /// When there is a double orifice, top of base elevation.
      /// </summary>
      public float ElevationOfBaseTop
      {
         get
         {
            return m_ElevationOfBaseTop;
         }
      }

      protected override bool LoadNodeSpecificParameter(Syrofen.Calculations.Hammer.Support.HammerFileIOReader reader, byte type)
      {
         switch (type)
         {
            // SURGE_TANK_DIAMETER goes to this class's own m_Diameter, which is exposed here as
            // Diameter.
            case Keywords.SURGE_TANK_DIAMETER:
               m_Diameter = reader.ReadFloat();
               break;
            case 72:
               m_ExternalRiserDiameter = reader.ReadFloat();
               break;
            case 73:
               m_InternalRiserDiameter = reader.ReadFloat();
               break;
            case 74:
               m_JunctionElevation = reader.ReadFloat();
               break;
            // The single-orifice and double-orifice elevations are stored independently; nothing
            // here checks that only one set is present, so the code that reads these values must
            // decide which applies.
            case 23:
               m_OrificeElevation = reader.ReadFloat();
               break;
            case 75:
               m_ElevationOfBaseTop = reader.ReadFloat();
               break;
            case 76:
               m_ElevationOfRiserTop = reader.ReadFloat();
               break;
            // Stored in the inherited m_ElevationOfTopOfTank, so this code is handled here even
            // though the field belongs to the base class.
            case Keywords.SRG_ELEV_TOP_TANK:
               m_ElevationOfTopOfTank = reader.ReadFloat();
               break;
            default:
               return base.LoadNodeSpecificParameter(reader, type);
         }
         return true;
      }
   }
}
