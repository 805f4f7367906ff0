namespace Syrofen.Calculations.Hammer.Domain
{
	/// <summary>Hammer compute initial condition setting.</summary>
	public enum ComputeInitialConditionSetting
	{
		/// <summary>Never compute initial conditions results.</summary>
		NeverCompute = 0,

		/// <summary>
		/// Only compute initial conditions results if required for transient analysis.
		/// </summary>
		OnlyComputeIfRequired = 1,

		/// <summary>Always compute initial conditions results.</summary>
		AlwaysCompute = 2
	}
}
