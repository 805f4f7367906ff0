// Stand-in for the host application's model enumerations (Syrofen.Domain.ModelingObjects.Water and
// Syrofen.Domain.LibraryObjects): the members the library stores into the host's fields.
namespace Syrofen.Domain.ModelingObjects.Water
{
	public enum EpaNetEngine_FrictionMethodEnum
	{
		Hazen_Williams,
		Darcy_Weisbach
	}

	public enum TankSectionEnum
	{
		Constant_Area_Section,
		Variable_Area_Section
	}

	public enum OperatingRangeTypeEnum
	{
		Unlimited
	}

	public enum PressureValveSettingEnum
	{
		HGL
	}

	public enum TCVCoefficientType
	{
		EnterDischargeCoefficient
	}

	public enum EpaNetEngine_CalculationTypeEnum
	{
		STEADY_STATE,
		EXTENDED_PERIOD,
		STATIC_TIMESERIES_SNAPSHOT
	}
}

namespace Syrofen.Domain.LibraryObjects
{
	public enum PatternCategoryEnum
	{
		Pump,
		Turbine,
		Valve
	}

	public enum PatternFormatEnum
	{
		TimeRelativeValue
	}

	public enum PumpDefinitionTypeEnum
	{
		IdaHammerHead
	}

	public enum PumpEfficiencyTypeEnum
	{
		TimeBased
	}
}
