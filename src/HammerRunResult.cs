namespace Syrofen.Calculations.Hammer.Domain
{
	#region HammerRunResult

	/// <summary>Represents the results of a hammer analysis run.</summary>
	public enum HammerRunResult
	{
		/// <summary>Success.</summary>
		Success,

		/// <summary>Error.</summary>
		Error,

		/// <summary>Analysis aborted.</summary>
		Abort
	}

	#endregion HammerRunResult ///////////////////////////////////////////////////////////////////////////////////////
}
