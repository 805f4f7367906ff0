namespace Syrofen.Idaho.HAMMER.Integration
{
	/// <summary>The estimated time step of a transient run and the number of pipes it includes.</summary>
	public struct TimestepInfo
	{
		public TimestepInfo(double timestep, int includedPipeCount)
		{
			Timestep = timestep;
			IncludedPipeCount = includedPipeCount;
		}

		/// <summary>The time step, in seconds.</summary>
		public double Timestep { get; private set; }

		/// <summary>The number of pipes whose wave speed needs no larger adjustment than the scenario allows.</summary>
		public int IncludedPipeCount { get; private set; }
	}
}
