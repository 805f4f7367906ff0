using Syrofen.Support.Units;

namespace Syrofen.Idaho.HAMMER.Integration.Support
{
	/// <summary>The unit system that the engine works in.</summary>
	public enum UnitType
	{
		USCustomaryUnits,
		SIUnits
	}

	/// <summary>The units of the values that the engine writes, in its unit system.</summary>
	public class UnitOptions
	{
		private UnitType m_UnitType;

		/// <param name="factor">The scale of the engine's values; 1.0 is none.</param>
		public UnitOptions(UnitType unitType, double factor)
		{
			m_UnitType = unitType;
		}

		public Unit LengthUnit
		{
			get { return m_UnitType == UnitType.SIUnits ? Unit.Meters : Unit.Feet; }
		}

		public Unit PressureUnit
		{
			get { return m_UnitType == UnitType.SIUnits ? Unit.Kilopascals : Unit.PSI; }
		}

		public Unit VolumeUnit
		{
			get { return m_UnitType == UnitType.SIUnits ? Unit.CubicMeters : Unit.CubicFeet; }
		}
	}
}
