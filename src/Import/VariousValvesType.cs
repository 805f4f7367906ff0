using Syrofen.Framework;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
	/// <summary>
	/// Tyes of Valve(s).
	/// </summary>
	public enum VariousValvesType
	{
		/// <summary>Pressure Reducing Valve</summary>
		PRV,

		/// <summary>Pressure Sustaining Valve</summary>
		PSV,

		/// <summary>Flow Control Valve</summary>
		FCV,

		/// <summary>General purpose Valve</summary>
		GPV
	}
}
