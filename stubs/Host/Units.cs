// Stand-in for the host framework's units (Syrofen.Support.Units): the units the library names,
// each with its dimension and its factor to the SI base unit, so that conversions are real.
using System;
using System.Collections.Generic;

namespace Syrofen.Support.Units
{
	/// <summary>The unit system of a model file.</summary>
	public enum UnitSystem
	{
		UsCustomary,
		Si
	}

	/// <summary>A unit of measure; values convert between units of the same dimension.</summary>
	public class Unit
	{
		private static readonly Dictionary<int, Unit> s_UnitsByIndex = new Dictionary<int, Unit>();

		public static readonly Unit None = new Unit(UnitConversionManager.UnitIndex.None, "", "", 1.0);
		public static readonly Unit Seconds = new Unit(UnitConversionManager.UnitIndex.Seconds, "s", "time", 1.0);
		public static readonly Unit Feet = new Unit(UnitConversionManager.UnitIndex.Feet, "ft", "length", 0.3048);
		public static readonly Unit Inches = new Unit(UnitConversionManager.UnitIndex.Inches, "in", "length", 0.0254);
		public static readonly Unit Meters = new Unit(UnitConversionManager.UnitIndex.Meters, "m", "length", 1.0);
		public static readonly Unit Millimeters = new Unit(UnitConversionManager.UnitIndex.Millimeters, "mm", "length", 0.001);
		public static readonly Unit PSI = new Unit(UnitConversionManager.UnitIndex.PSI, "psi", "pressure", 6894.757293168);
		public static readonly Unit Kilopascals = new Unit(UnitConversionManager.UnitIndex.Kilopascals, "kPa", "pressure", 1000.0);
		public static readonly Unit FeetOfH2O = new Unit(UnitConversionManager.UnitIndex.FeetOfH2O, "ft H2O", "pressure", 2989.0669);
		public static readonly Unit VelocityFeetPerSecond = new Unit(UnitConversionManager.UnitIndex.VelocityFeetPerSecond, "ft/s", "velocity", 0.3048);
		public static readonly Unit VelocityMetersPerSecond = new Unit(UnitConversionManager.UnitIndex.VelocityMetersPerSecond, "m/s", "velocity", 1.0);
		public static readonly Unit PoundFeet = new Unit(UnitConversionManager.UnitIndex.PoundFeet, "lb-ft", "torque", 1.3558179483);
		public static readonly Unit CubicFeet = new Unit(UnitConversionManager.UnitIndex.CubicFeet, "ft^3", "volume", 0.028316846592);
		public static readonly Unit CubicMeters = new Unit(UnitConversionManager.UnitIndex.CubicMeters, "m^3", "volume", 1.0);
		public static readonly Unit CFS = new Unit(UnitConversionManager.UnitIndex.CubicFeetPerSecond, "ft^3/s", "flow", 0.028316846592);
		public static readonly Unit CubicMetersPerSecond = new Unit(UnitConversionManager.UnitIndex.CubicMetersPerSecond, "m^3/s", "flow", 1.0);
		public static readonly Unit UnitlessPercent = new Unit(UnitConversionManager.UnitIndex.UnitlessPercent, "%", "ratio", 0.01);

		private Unit(int index, string symbol, string dimension, double factorToBase)
		{
			Index = index;
			Symbol = symbol;
			Dimension = dimension;
			FactorToBase = factorToBase;
			s_UnitsByIndex[index] = this;
		}

		public int Index { get; private set; }
		public string Symbol { get; private set; }
		public string Dimension { get; private set; }
		public double FactorToBase { get; private set; }

		/// <summary>Converts a value given in <paramref name="fromUnit"/> into this unit.</summary>
		public double ConvertFrom(double value, Unit fromUnit)
		{
			if (fromUnit.Dimension != Dimension)
				throw new ArgumentException("Cannot convert " + fromUnit.Symbol + " to " + Symbol);
			return value * fromUnit.FactorToBase / FactorToBase;
		}

		/// <summary>The unit with the given unit index.</summary>
		public static Unit FromIndex(int index)
		{
			return s_UnitsByIndex[index];
		}

		public override string ToString()
		{
			return Symbol;
		}
	}

	/// <summary>Hands out the unit index of a unit; fields take unit indices as their working unit.</summary>
	public class UnitConversionManager
	{
		private static readonly UnitConversionManager s_Current = new UnitConversionManager();

		public static UnitConversionManager Current
		{
			get { return s_Current; }
		}

		public int UnitIndexFor(Unit unit)
		{
			return unit.Index;
		}

		/// <summary>The unit indices.</summary>
		public static class UnitIndex
		{
			public const int None = 0;
			public const int Seconds = 1;
			public const int Feet = 2;
			public const int Inches = 3;
			public const int Meters = 4;
			public const int Millimeters = 5;
			public const int PSI = 6;
			public const int Kilopascals = 7;
			public const int FeetOfH2O = 8;
			public const int VelocityFeetPerSecond = 9;
			public const int VelocityMetersPerSecond = 10;
			public const int PoundFeet = 11;
			public const int CubicFeet = 12;
			public const int CubicMeters = 13;
			public const int CubicFeetPerSecond = 14;
			public const int CubicMetersPerSecond = 15;
			public const int UnitlessPercent = 16;
		}
	}
}
