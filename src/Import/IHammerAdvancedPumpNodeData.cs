using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Support.NumericalMethods;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
	/// <summary>
	/// Represents a advanced pump node.
	/// </summary>
	public interface IHammerAdvancedPumpNodeData : IHammerPumpWithSpecificSpeed
	{
		/// <summary>
		/// Gets inertia of pump.
		/// </summary>
		float InertiaOfPump
		{
			get;
		}

		/// <summary>
		/// Gets full rotational speed.
		/// </summary>
		float FullRotationalSpeed
		{
			get;
		}

		/// <summary>
		/// Gets diameter.
		/// </summary>
		float Diameter
		{
			get;
		}

		/// <summary>
		/// Gets percent efficiency.
		/// </summary>
		float PercentEfficiency
		{
			get;
		}
	}
}
