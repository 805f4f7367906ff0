// Stand-in for the host application's framework managers (Syrofen.Framework.Manager).
using Syrofen.Support.Units;

namespace Syrofen.Framework.Manager
{
	/// <summary>How numbers are shown to the user: here, only the unit system the user chose.</summary>
	public class NumericPresentationManager
	{
		public NumericPresentationManager(UnitSystem unitSystem)
		{
			UnitSystem = unitSystem;
		}

		public UnitSystem UnitSystem { get; private set; }
	}
}
