namespace Syrofen.Idaho.HAMMER.Integration
{
	/// <summary>
	/// The node type codes of a HAMMER model file. A type goes by three names: the importer's, the
	/// node data class's and the domain builder's; the names of one type share its code.
	/// </summary>
	public enum HammerNodeType
	{
		Junction = 1,
		BRANCH = 1,

		START_NODE = 2,

		HEAD_END_NODE = 3,

		PeriodicHeadFlow = 4,
		PERIODIC_HEAD_FLOW = 4,

		Reservoir = 5,
		RESERVOIR = 5,

		Orifice = 6,
		OrificeToAtmosphere = 6,
		ORIFICE_DISCHARGING_TO_ATMOSPHERE = 6,

		InlineOrificeAtEndOfBranch = 7,
		OrificeAtBranchEnd = 7,
		ORIFICE_AT_BRANCH_END = 7,

		InlineOrifice = 8,
		OrificeBetween2Pipes = 8,
		ORIFICE_BETWEEN_2_PIPES = 8,

		Weir = 9,
		WeirBetween2Pipes = 9,

		/// <summary>Constant speed pump with no pump curve (type 10).</summary>
		ConstantSpeedPumpWithCurveFromReservoir = 10,
		ConstantSpeedPumpWithNoPumpCurve = 10,
		CONSTANT_SPEED_WITH_KNOWN_SYSTEM_RESPONSE = 10,

		/// <summary>Check valve between two pipes (type 11).</summary>
		CheckValve = 11,
		CheckValveBetweenTwoPipes = 11,
		CHECK_VALVE_BETWEEN_2_PIPES = 11,

		/// <summary>Check valve at a wye (type 12).</summary>
		CheckValvePipeWye = 12,
		CheckValveAtWye = 12,
		CHECK_VALVE_AT_WYE = 12,

		RatingCurve = 13,
		RATING_CURVE = 13,

		/// <summary>Constant speed pump with a pump curve (type 14).</summary>
		ConstantSpeedPump = 14,
		ConstantSpeedPumpWithCurve = 14,
		PUMP_IN_LINE_WITH_3GPVS = 14,

		BlindFlang = 15,
		ValveToAtmosphere = 15,
		VALVE_DISCHARGING_TO_ATMOSPHERE = 15,

		InlineValves = 16,
		VariousValveType = 16,
		VALVE_OF_VARIOUS_TYPES = 16,

		LinearValveChanger = 17,
		ValveWithLinearAreaChange = 17,
		VALVE_WITH_LINEAR_AREA_CHANGE = 17,

		/// <summary>Constant speed pump at a reservoir (type 19).</summary>
		ConstantSpeedPumpWithNoPumpCurveFromReservoir = 19,
		ConstantSpeedPumpAtReservoir = 19,
		PUMP_LINKED_TO_RESERVOIR = 19,

		SurgeTank = 20,
		SIMPLE_TANK = 20,

		/// <summary>Differential surge tank (type 21).</summary>
		DifferentialSurgeTank = 21,
		DIFFERENTIAL_TANK = 21,

		VariableAreaSurgeTank = 22,
		CONTINUOUS_TANK = 22,

		GasVessel = 23,
		GAS_VESSEL = 23,

		RuptureDisk = 24,
		RUPTURE_DISK = 24,

		VariablePumpShutAfterDelay = 25,
		PumpShutAfterDelay = 25,
		CONSTANT_POWER_WITH_3GPVS = 25,

		VariableSpeedPumpWithFullCurve = 26,
		VariableSpeedPump = 26,
		VARIABLE_SPEED_PUMP = 26,

		Turbine = 27,
		TURBINE_RIGHT_AFTER_GATE = 27,

		SAV = 28,
		SAV_SRV = 28,
		SWINGING_CONSTANT_AREA = 28,

		SRV = 29,
		SWINGING_TRIANGULAR_AREA = 29,

		Ameteur = 30,
		Manhole = 30,
		MANHOLE = 30,

		/// <summary>Consumption node (type 65).</summary>
		Consumption = 65,
		ConsumptionNode = 65,

		/// <summary>Air valve between two pipes (type 72).</summary>
		AirVacuumInlineValve = 72,
		AirValveBetweenTwoPipes = 72,
		AIR_VALVE_BETWEEN_2_PIPES = 72,

		/// <summary>Air valve (type 76).</summary>
		AirValve = 76,
		AIR_VALVE_WITH_ADVANCED_PROPERTIES = 76,

		/// <summary>Dead end (type 79).</summary>
		DeadEnd = 79,
		DeadEndNode = 79
	}
}
