using Syrofen.Framework.Manager;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Support.Units;

namespace Syrofen.Calculations.Hammer.Support
{
	/// <summary>The kinds of quantity whose units the result viewer is told.</summary>
	public enum HammerUnitCategory
	{
		DesignPositiveFlow,
		DistanceLarge,
		PressureDifference,
		Volume,
		Velocity,
		DesignPositivePressure,
		TimeLargeDisplay,
		MomentOfInertia,
		RotationalSpeed,
		DesignNominalFlow,
		DesignNominalPressure,
		DesignNominalPower,
		DesignTorque,
		ConstantRate
	}

	/// <summary>
	/// The HAMMER unit system and units that go with the unit system the user chose. The result
	/// viewer numbers its units: 0 ft^3/s, 1 m^3/s, 2 ft, 3 m, 4 psi, 5 kPa, 6 ft^3, 7 m^3, 8 ft/s,
	/// 9 m/s, 10 s, 11 lb-ft^2, 12 kg-m^2, 13 rpm, 14 hp, 15 kW, 16 lb-ft, 17 N-m, 18 1/s.
	/// </summary>
	public class HammerUnitManager
	{
		/// <summary>The viewer's unit index of each category, in US customary units and in SI units.</summary>
		private static readonly int[,] s_ViewerUnitIndices =
		{
			{ 0, 1 }, { 2, 3 }, { 4, 5 }, { 6, 7 }, { 8, 9 }, { 4, 5 }, { 10, 10 },
			{ 11, 12 }, { 13, 13 }, { 0, 1 }, { 2, 3 }, { 14, 15 }, { 16, 17 }, { 18, 18 }
		};

		private NumericPresentationManager m_NumericPresentationManager;

		public HammerUnitManager(NumericPresentationManager npm)
		{
			m_NumericPresentationManager = npm;
		}

		public HammerUnitSystem CurrentSystem
		{
			get { return m_NumericPresentationManager.UnitSystem == UnitSystem.Si ? HammerUnitSystem.SI : HammerUnitSystem.US; }
		}

		/// <summary>The viewer's index of the unit that the user's unit system uses for the category.</summary>
		public int GetCurrentHammerUnitIndex(HammerUnitCategory category)
		{
			return s_ViewerUnitIndices[(int)category, CurrentSystem == HammerUnitSystem.SI ? 1 : 0];
		}
	}
}
