namespace Syrofen.Idaho.HAMMER.Integration.Support
{
	/// <summary>Rules of the transient model shared by the exporter and the result readers.</summary>
	public static class HammerLibrary
	{
		/// <summary>
		/// The wave speed that a pipe is analysed with: its own wave speed when it has one (a
		/// positive number), else the scenario's global wave speed.
		/// </summary>
		public static double GetFinalPipeWaveSpeed(double pipeWaveSpeed, double globalWaveSpeed)
		{
			return pipeWaveSpeed > 0 ? pipeWaveSpeed : globalWaveSpeed;
		}
	}
}
