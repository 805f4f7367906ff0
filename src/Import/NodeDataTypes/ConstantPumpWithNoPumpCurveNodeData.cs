using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
	/// <summary>
	/// Data class for load Hamer Node type 10 (Constant Speed Pump With No Pump Curve: Hdi externally "Steady State Pump with Constant Flow").
	/// </summary>
	public class ConstantPumpWithNoPumpCurveNodeData: PumpNodeDataBase, IHammerPumpWithSpecificSpeed
	{
      private int m_SpecificSpeed;

		public ConstantPumpWithNoPumpCurveNodeData() : base(HammerNodeType.ConstantSpeedPumpWithNoPumpCurve)
		{ }

      public int SpecificSpeed
      {
         get
         {
            return m_SpecificSpeed;
         }
      }

		/// <summary>
		/// Returns HammerPumpTypeEnum.NormalPump
		/// </summary>
      public override HammerPumpTypeEnum HammerPumpType
      {
         get
         {
            return HammerPumpTypeEnum.NormalPump;
         }
      }

      protected override bool LoadNodeSpecificParameter(Syrofen.Calculations.Hammer.Support.HammerFileIOReader reader, byte type)
      {
         switch (type)
         {
            case 60:
               // The raw integer from the file goes through TranslateSpecificSpeed and is not
               // stored as it is.
               m_SpecificSpeed = TranslateSpecificSpeed(reader.ReadInt());
               break;
            // Code 108 is consumed and discarded; other codes go to the pump base handling.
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
