using System.Collections;
using System.Globalization;
using System.IO;
using Syrofen.Support.User;

namespace Syrofen.Idaho.HAMMER.Integration.FourQuadrantCurveWriter
{
	/// <summary>
	/// Writes the engine's four-quadrant curve library (FORAUX.LIB). It is text: a line with the
	/// number of pump curves and of turbine curves, then one line a curve: PUMP or TURBINE, the
	/// specific speed in US units and the curve's 16 values (8 head values, then 8 torque values).
	/// A curve without 16 values is left out, with a warning.
	/// </summary>
	public class QuadrantCurveWriter
	{
		public const int CURVE_VALUE_COUNT = 16;

		private ArrayList m_UserNotificationList = new ArrayList();

		public ICollection UserNotificationList
		{
			get { return m_UserNotificationList; }
		}

		public void Generate4QuadrantCurveFile(string filename, ArrayList pumpCurves, ArrayList turbineCurves)
		{
			ArrayList lines = new ArrayList();
			int pumpCount = AddCurves(lines, "PUMP", pumpCurves);
			int turbineCount = AddCurves(lines, "TURBINE", turbineCurves);
			lines.Insert(0, pumpCount.ToString(CultureInfo.InvariantCulture) + " " + turbineCount.ToString(CultureInfo.InvariantCulture));
			File.WriteAllLines(filename, (string[])lines.ToArray(typeof(string)));
		}

		/// <returns>The number of curves written.</returns>
		private int AddCurves(ArrayList lines, string kind, ArrayList curves)
		{
			int count = 0;
			foreach (QuadrantCurveData curve in curves)
			{
				if (curve.Values.Length != CURVE_VALUE_COUNT)
				{
					StandardUserNotification notification = new StandardUserNotification(-1, NotificationLevel.Warning, "hqcw.IncompleteQuadrantCurve", "FourQuadrantCurveWriter", -1, string.Empty, -1);
					notification.Parameters = new object[] { kind, curve.SpecificSpeedUS };
					m_UserNotificationList.Add(notification);
					continue;
				}
				string line = kind + " " + curve.SpecificSpeedUS.ToString(CultureInfo.InvariantCulture);
				foreach (double value in curve.Values)
					line += " " + value.ToString(CultureInfo.InvariantCulture);
				lines.Add(line);
				count++;
			}
			return count;
		}
	}
}
