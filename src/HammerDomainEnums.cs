/*
 * Option and result kinds for the transient calculation, as plain enums with no members of their
 * own.
 */
namespace Syrofen.Calculations.Hammer.Domain
{
	#region Calculation options

	/// <summary>
	/// Members given explicit numbers keep those integer values whatever their order; the enums
	/// without them, from HammerResultFileType on, number their members 0, 1, ... in declaration
	/// order, so reordering them changes their integer values.
	/// </summary>
	public enum ShowExtremeHeadsAfterEnum
	{
		Time = 0,
		TimeStep = 1
	}

	public enum TransientFrictionMethodEnum
	{
		Steady = 0,
		Unsteady = 1
	}

	public enum RunDurationTypeEnum
	{
		RunDurationTypeEnum_Time = 0,
		RunDurationTypeEnum_TimeSteps = 1
	}

	public enum HammerReportPointsEnum
	{
		Interior_UserSpecified = 0,
		Interior_EvenSpacing = 1,
		Nodes_Only = 2
	}

	public enum HammerReportTimesEnum
	{
		StepInterval = 0,
		EvenInterval = 1,
		UserSpecified = 2,
		Graphics = 3,
		LastTimeStepValues = 4
	}

	public enum ReportPointHistoryTypeEnum
	{
		All = 0,
		None = 1
	}

	public enum TimestepAdjustmentAttribute
	{
		AdjustOnlyIfNecessary = 0,
		AdjustConstantly = 1,
		Pressure = 2,
		VelocityChange = 3
	}

	public enum TimestepAdjustmentType
	{
		Percentage = 0,
		NumberOfTimeStepAdjustment = 1
	}

	#endregion

	#region Results

	/// <summary>The result files of a scenario, by extension: hof, hmr, rpt and hut.</summary>
	public enum HammerResultFileType
	{
		JavaResults,
		Hammer,
		Report,
		WaterGemsResults
	}

	/// <summary>The kind of a gas pocket along a pipe.</summary>
	public enum TypeOfVolumeEnum
	{
		/// <summary>
		/// Unlike HammerVolumeType in the result reader, where 0 means none and Vapor is 1, here
		/// Air is 0 and Vapor is 1.
		/// </summary>
		Air,
		Vapor
	}

	#endregion

	#region Elements

	public enum AirValveTypeEnum
	{
		TripleOrificeType,
		BackflowPreventer,
		SingleOrificeType,
		SlowClosingCheckZeroAirLossType
	}

	public enum HammerPumpValveTypeEnum
	{
		Check,
		Nonreturn
	}

	public enum DischargeToAtmosphereTypeEnum
	{
		Rating_Curve,
		Orifice,
		Valve
	}

	public enum ValveTypeInitialStatusEnum
	{
		Open,
		Closed
	}

	public enum SurgeTankTypeEnum
	{
		Simple,
		Differential
	}

	#endregion
}
