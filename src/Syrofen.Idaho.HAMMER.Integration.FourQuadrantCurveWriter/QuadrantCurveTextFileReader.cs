using System;
using System.Collections;
using System.Globalization;
using System.IO;

namespace Syrofen.Idaho.HAMMER.Integration.FourQuadrantCurveWriter
{
	/// <summary>
	/// Reads the four-quadrant curve data file (FourQuadrantCurves.txt) in the application folder.
	/// The file is text: lines starting with '#' are comments; every other line is one curve: PUMP
	/// or TURBINE, the specific speed in US and in SI units, then the curve's values, separated by
	/// blanks.
	/// </summary>
	public class QuadrantCurveTextFileReader
	{
		public const string CURVE_DATA_FILENAME = "FourQuadrantCurves.txt";

		/// <summary>
		/// Reads the pump curves, and the turbine curves too when <paramref name="loadPumpAndTurbine"/>
		/// is true, each list in file order.
		/// </summary>
		public void LoadQuadrantCurveData(string applicationPath, out ArrayList pumpCurves, out ArrayList turbineCurves, bool loadPumpAndTurbine)
		{
			pumpCurves = new ArrayList();
			turbineCurves = new ArrayList();
			foreach (string line in File.ReadAllLines(Path.Combine(applicationPath, CURVE_DATA_FILENAME)))
			{
				string[] tokens = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (tokens.Length < 3 || tokens[0].StartsWith("#"))
					continue;
				int specificSpeedUS = int.Parse(tokens[1], CultureInfo.InvariantCulture);
				int specificSpeedSI = int.Parse(tokens[2], CultureInfo.InvariantCulture);
				double[] values = new double[tokens.Length - 3];
				for (int i = 0; i < values.Length; i++)
					values[i] = double.Parse(tokens[i + 3], CultureInfo.InvariantCulture);
				if (tokens[0] == "PUMP")
					pumpCurves.Add(new QuadrantPumpCurveData(specificSpeedUS, specificSpeedSI, values));
				else if (tokens[0] == "TURBINE" && loadPumpAndTurbine)
					turbineCurves.Add(new QuadrantTurbineCurveData(specificSpeedUS, specificSpeedSI, values));
			}
		}
	}

	/// <summary>A four-quadrant curve of one specific speed.</summary>
	public abstract class QuadrantCurveData
	{
		protected QuadrantCurveData(int specificSpeedUS, int specificSpeedSI, double[] values)
		{
			SpecificSpeedUS = specificSpeedUS;
			SpecificSpeedSI = specificSpeedSI;
			Values = values;
		}

		public int SpecificSpeedUS { get; private set; }
		public int SpecificSpeedSI { get; private set; }

		/// <summary>The head values, then the torque values, at the file's angles.</summary>
		public double[] Values { get; private set; }
	}

	/// <summary>The four-quadrant curve of a pump of one specific speed.</summary>
	public class QuadrantPumpCurveData : QuadrantCurveData
	{
		public QuadrantPumpCurveData(int specificSpeedUS, int specificSpeedSI, double[] values) : base(specificSpeedUS, specificSpeedSI, values)
		{
		}
	}

	/// <summary>The four-quadrant curve of a turbine of one specific speed.</summary>
	public class QuadrantTurbineCurveData : QuadrantCurveData
	{
		public QuadrantTurbineCurveData(int specificSpeedUS, int specificSpeedSI, double[] values) : base(specificSpeedUS, specificSpeedSI, values)
		{
		}
	}
}
