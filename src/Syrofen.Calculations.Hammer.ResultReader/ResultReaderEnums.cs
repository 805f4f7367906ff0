namespace Syrofen.Calculations.Hammer.ResultReader
{
	/// <summary>The results kept in a HAMMER result file; none has the value -1.</summary>
	public enum ResultType
	{
		MaximumHead,
		MinimumHead,
		MaximumPressure,
		MinimumPressure,
		MaximumFlow,
		MinimumFlow,
		MaximumVelocity,
		MinimumVelocity,
		WaveSpeedAdjustmentPcnt,
		LengthAdjustmentPcnt,
		TransientVelocity,
		UpsurgeRatio,
		InitialHead,
		Point_HmAirPocketVal,
		Point_HmAirPocketType,
		Point_HmAirPocketSeverity,
		Point_HmAirPocketDuration,
		NodeValveType,
		MaximumSurgeAirVolume,
		MaximumPumpSpeed,
		MinimumPumpSpeed,
		MaximumOverallGatePosition,
		MinimumOverallGatePosition,
		MaximumOverallSpeed,
		MinimumOverallSpeed,
		PresMax,
		PresMin,
		GasVolMax,
		GasVolMin,
		HeadMax,
		HeadMin
	}

	/// <summary>The kinds of element in a HAMMER result file.</summary>
	public enum ElementType
	{
		link,
		Node,
		Pump,
		Junction,
		Tank
	}

	/// <summary>The kind of gas pocket at a point along a pipe.</summary>
	public enum HammerVolumeType
	{
		None = 0,
		Vapor = 1,
		UnsteadyAir = 2
	}

	/// <summary>The kind of air valve at a node.</summary>
	public enum AirValveTypeResult
	{
		None = 0,
		Air = 1,
		Vacuum = 2
	}

	/// <summary>The real-valued items of a result file's system section.</summary>
	public enum SystemDataSectionDoubleItem
	{
		TimeStep,
		TotalSimulatedTime,
		SpecificGravity,
		WaveSpeed,
		VaporPressure
	}

	/// <summary>The integer items of a result file's system section.</summary>
	public enum SystemDataSectionIntegerItem
	{
		NumberOfTimeSteps,
		NumberOfNodes,
		NumberOfPipes,
		NumberOfReportPaths
	}
}
