namespace Syrofen.Calculations.Hammer.Domain.Import
{
	/// <summary>Represents a valve status for this domain.</summary>
	public enum HammerValveStatus
	{
		/// <summary>Throttled.</summary>
		Throttled = 0,

		/// <summary>Wide open.</summary>
		WideOpen = 1,

		/// <summary>Closed.</summary>
		Closed = 2
	}
}
