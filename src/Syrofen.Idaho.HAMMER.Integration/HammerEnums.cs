namespace Syrofen.Idaho.HAMMER.Integration
{
	/// <summary>The unit system of a HAMMER model; the names of one system share its value.</summary>
	public enum HammerUnitSystem
	{
		HammerUSUnitCustomary = 0,
		US = 0,
		UnitsOfUSCustomary = 0,
		SIUnit_cm = 1,
		SI = 1
	}

	/// <summary>The unit of the pipe friction coefficients (flex unit index of the friction coefficient).</summary>
	public enum HammerFrictionCoeffUnit
	{
		DARCY_WEISBACH_F = 0,
		HAZEN_WILLIAMS_C = 1
	}

	/// <summary>The steady-state friction method.</summary>
	public enum HammerFrictionMethod
	{
		DarcyWeisbach = 0,
		HazenWilliams = 1
	}

	/// <summary>The pipe materials; the name gives the text key of the material label.</summary>
	public enum HammerMaterial
	{
		NotApplicable = 0,
		Steel = 1,
		DuctileIron = 2,
		PVC = 3
	}

	public enum HammerPumpTypeEnum
	{
		SteadyStatePump,
		NormalPump,
		StaticSpeed,
		VariableSpeedPump
	}

	public enum PumpStatusEnum
	{
		On,
		Off
	}

	/// <summary>Codes for the standard specific speeds; any other value is a specific speed itself.</summary>
	public enum SpecificSpeedEnum
	{
		Normal_1280 = 0,
		HighSpeed_4850 = 1,
		Turbine_7500 = 2
	}

	/// <summary>What a periodic node varies; Constant and HeadPerturbation both mean the head.</summary>
	public enum PeriodicHeadFlowBehaviorEnum
	{
		Flow = 0,
		Constant = 1,
		HeadPerturbation = 1
	}

	public enum CheckValveFlowDirectionEnum
	{
		Forward = 0,
		Reverse = 1
	}

	public enum SAV_SRVTypeEnum
	{
		SAV_ONLY = 0,
		SRV_ONLY = 1,
		SAV_PLUS_SRV = 2
	}

	public enum SAVValveTypeEnum
	{
		Globe = 0,
		Butterfly = 1
	}

	public enum TurbineOperatingCaseEnum
	{
		LoadRejection = 0,
		WicketGateClosure = 1
	}

	public enum VariableSpeedType_ControlVariableEnum
	{
		Speed = 0,
		Torque = 1
	}

	public enum ValveSettingEnum
	{
		Closed = 0,
		Throttled = 1,
		Wide_open = 2,
		OpenValve = 3,
		ClosedValve = 4
	}

	/// <summary>The valve closure characteristic; LinearTable and CharacteristicCurveBased both mean a tabled curve.</summary>
	public enum HammerValveType
	{
		LinearTable = 0,
		CharacteristicCurveBased = 0,
		GearValveVikingJohnson = 1,
		HighPerformanceButterfly = 2,
		ClTDemiSphere = 3,
		GateValve = 4,
		Hyperbolic = 5
	}
}
