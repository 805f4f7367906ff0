using Syrofen.LicensingFacade;

namespace Syrofen.Calculations.Hammer.Domain
{
	/// <summary>
	/// Represents a hammer numerical engine.
	/// </summary>
	public interface IHammerNumericalEngine : Syrofen.Domain.INumericalEngine
	{
		/// <summary>
		/// Sets licensing info.
		/// </summary>
		/// <param name="license">License.</param>
		void SetLicensingInfo( License license );
	}
}
