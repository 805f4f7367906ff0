namespace Syrofen.Idaho.HAMMER.Integration
{
	/// <summary>
	/// The parameter codes of a node's parameter block in a HAMMER model file, and the values of
	/// some coded parameters. A quantity that several node types share has one code (2 flow, 11
	/// diameter, 12 orifice diameter, 14 pressure drop, 22 initial air volume, 28 time delay, 33
	/// discharge coefficient, 38 time of operation, 39 time to close, 60 specific speed, 63 inertia,
	/// 68 efficiency, 69 rotational speed); the codes of one node type are distinct.
	/// </summary>
	public static class Keywords
	{
		#region Node state values

		/// <summary>The node state of a pump that is off.</summary>
		public const byte OFF = 1;

		/// <summary>The reverse-spin value that allows the pump to spin in reverse.</summary>
		public const byte REVERSE_TURBINE_ALLOW = 0;

		#endregion

		#region Shared codes

		public const byte INITIAL_FLOW = 2;
		public const byte NOMINAL_FLOW = 2;
		public const byte NOMINAL_HEAD = 4;
		public const byte PUMP_CURVE_ID = 5;
		public const byte DIAMETER = 11;
		public const byte ORIFICE_DIAMETER = 12;
		public const byte DIRECTION1 = 13;
		public const byte PRESSURE_DROP = 14;
		public const byte RDK_THRESHOLD_PRESSURE = 15;
		public const byte AIR_INITIAL_VOLUME = 22;
		public const byte OPERATING_RULE_ID = 27;
		public const byte PMP_OUTPUT_PIPE_LABEL = 29;
		public const byte ORI2P_INPUT_PIPE_LABEL = 30;
		public const byte TBN_INPUT_PIPE_LABEL = 31;
		public const byte WATER_LEVEL = 100;
		public const byte RATING_CURVE_ID = 101;

		#endregion

		#region Valves

		public const byte VLV2ATM_TIME_DELAY = 28;
		public const byte VLV_TIME_OPERATION = 38;
		public const byte VLV2ATM_OPEN_OR_CLOSED = 102;

		public const byte VALVE_TYPE = 34;
		public const byte SAV_DIAMETER = 11;
		public const byte SAV_THRESHOLD_PRESSURE = 14;
		public const byte SAV_DISCHARGE_COEFF = 33;
		public const byte SAV_TIME_TO_CLOSE = 39;
		public const byte SF_TYPE = 130;
		public const byte SRV_DIAMETER = 131;
		public const byte SRV_THRESHOLD_PRESSURE = 132;
		public const byte SRV_SPRING_CONSTANT = 133;
		public const byte SAV_TIME_HELD_OPEN = 134;
		public const byte SAV_TIME_TO_OPEN = 135;

		#endregion

		#region Tanks and vessels

		public const byte INITIAL_WATER_ELEVATION = 50;
		public const byte LOSSES_RATIO = 51;
		public const byte HEADLOSS_COEF = 52;
		public const byte SRG_ELEV_TOP_TANK = 53;
		public const byte HAS_CHECK_VALVE = 54;
		public const byte WEIR_COEFFICIENT = 55;
		public const byte SURGE_TANK_DIAMETER = 11;

		public const byte INLET_DAIMETER = 12;
		public const byte MINOR_LOSS_COEF = 56;
		public const byte GAS_LAW_EXPONENT = 57;
		public const byte HAS_BLADDER = 58;
		public const byte TANK_VOLUME = 59;
		public const byte GAS_PRESET_PRESSURE = 61;

		public const byte MAN_DIAMETER = 11;
		public const byte INITIAL_AIR_VOLUME = 22;
		public const byte NUMBER_OF_DIVISIONS = 90;
		public const byte OPTION_OF_DIVISIONS = 91;
		public const byte INITIAL_WATER_AREA = 92;
		public const byte INITIAL_WATER_VOLUME = 93;
		public const byte NUMBER_OF_AIR_COMPONENTS = 94;
		public const byte GROUND_ELEVATION = 95;
		public const byte INITIAL_WATER_LEVEL = 96;

		#endregion

		#region Periodic head or flow

		public const byte USER_DEFINED_CURVE = 110;
		public const byte PATTERN_FLOW_HEAD = 111;
		public const byte OFFSET_HEAD = 112;
		public const byte AMPLITUDE_HEAD = 113;
		public const byte MEAN_VALUE = 114;
		public const byte AMPLITUDE = 115;
		public const byte PERIOD = 116;
		public const byte PHASE = 117;
		public const byte INCREMENT = 118;
		public const byte PATTERN_TABLE_ID = 119;

		#endregion

		#region Pumps and turbines

		public const byte PSTD_DELAY = 28;
		public const byte PSTD_CLOSED_TIME = 39;
		public const byte PSTD_SEPCIFIC_SPEED = 60;
		public const byte INERTIA = 63;
		public const byte PSTD_REVERSE_ALLOW = 64;
		public const byte GEAR_RATIO = 65;
		public const byte PSTD_POWER_EFFICIENCY = 68;
		public const byte PSTD_SPEED = 69;

		public const byte TBN_TIME_DELAY = 28;
		public const byte TBN_CLOSED_OPEN_TIME = 39;
		public const byte TBN_SPECIFIC_SPEED = 60;
		public const byte TBN_MOMENT_OF_INERTIA = 63;
		public const byte TBN_GEAR_RATIO = 65;
		public const byte TBN_POWER_EFFICIENCY = 68;
		public const byte TBN_ROTATIONAL_SPEED = 69;
		public const byte TBN_TYPE_OF_CURVE = 120;
		public const byte RATED_HEAD = 121;
		public const byte RATED_FLOW = 122;
		public const byte TORQUE_CURVE_ID = 123;
		public const byte TBN_CURVE_ID = 124;
		public const byte TBN_OPERATING_CASE = 125;

		#endregion
	}
}
