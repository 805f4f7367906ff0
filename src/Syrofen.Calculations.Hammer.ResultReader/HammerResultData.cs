using System;
using System.Collections.Generic;

namespace Syrofen.Calculations.Hammer.ResultReader
{
	/// <summary>The results of a transient run, by element ID.</summary>
	public interface IHammerEngineResultData
	{
		double GetSystemDoubleValue(SystemDataSectionDoubleItem item);
		int GetSystemIntegerValue(SystemDataSectionIntegerItem item);

		/// <summary>The IDs of the elements of one kind, in the engine's order.</summary>
		int[] GetElementIDs(ElementType elementType);

		/// <summary>The element's result; NaN for an unknown element or result.</summary>
		double GetResultForElementID(ResultType resultType, ElementType elementType, int elementID);

		void GetPipeEndPointResultsForElementID(ResultType resultType, int elementID, out double startValue, out double stopValue);

		/// <summary>The positions of the pipe's points, in percent of its length from its start.</summary>
		double[] GetPointPercentsDownPipeForLinkID(int linkID);

		/// <summary>The pipe's result at each of its points; empty for an unknown pipe.</summary>
		double[] GetPointResultForLinkID(ResultType resultType, int linkID);
	}

	/// <summary>
	/// Results held in memory. Each element has a row of values: the results of its kind in the
	/// order of <see cref="ResultsOf"/>, and for a pipe then its end values (start and stop for each
	/// of <see cref="EndPointResults"/>). Each pipe also has points, each a row of its position (%)
	/// and the values of <see cref="PointResults"/>.
	/// </summary>
	public abstract class HammerResultData : IHammerEngineResultData
	{
		#region Layout

		public static readonly ResultType[] LinkResults = { ResultType.MaximumHead, ResultType.MinimumHead, ResultType.MaximumFlow, ResultType.MinimumFlow,
			ResultType.MaximumPressure, ResultType.MinimumPressure, ResultType.MaximumVelocity, ResultType.MinimumVelocity,
			ResultType.WaveSpeedAdjustmentPcnt, ResultType.LengthAdjustmentPcnt, ResultType.TransientVelocity };
		public static readonly ResultType[] EndPointResults = { ResultType.MaximumPressure, ResultType.MinimumPressure, ResultType.MaximumHead, ResultType.MinimumHead,
			ResultType.UpsurgeRatio, ResultType.InitialHead };
		public static readonly ResultType[] PointResults = { ResultType.MaximumHead, ResultType.MinimumHead, ResultType.MaximumPressure, ResultType.MinimumPressure,
			ResultType.Point_HmAirPocketVal, ResultType.Point_HmAirPocketType, ResultType.Point_HmAirPocketSeverity, ResultType.Point_HmAirPocketDuration };
		private static readonly ResultType[][] s_ElementResults =
		{
			LinkResults,
			new[] { ResultType.MaximumHead, ResultType.MinimumHead, ResultType.MaximumPressure, ResultType.MinimumPressure, ResultType.NodeValveType, ResultType.MaximumSurgeAirVolume },
			new[] { ResultType.MaximumPumpSpeed, ResultType.MinimumPumpSpeed },
			new[] { ResultType.MaximumOverallGatePosition, ResultType.MinimumOverallGatePosition, ResultType.MaximumOverallSpeed, ResultType.MinimumOverallSpeed },
			new[] { ResultType.PresMax, ResultType.PresMin, ResultType.GasVolMax, ResultType.GasVolMin, ResultType.HeadMax, ResultType.HeadMin }
		};

		/// <summary>The results that each element of the kind has.</summary>
		public static ResultType[] ResultsOf(ElementType elementType)
		{
			return s_ElementResults[(int)elementType];
		}

		/// <summary>The number of values in an element's row.</summary>
		public static int RowLength(ElementType elementType)
		{
			return ResultsOf(elementType).Length + (elementType == ElementType.link ? 2 * EndPointResults.Length : 0);
		}

		#endregion

		#region Data

		protected double[] m_SystemDoubles = new double[Enum.GetValues(typeof(SystemDataSectionDoubleItem)).Length];
		protected int[] m_SystemIntegers = new int[Enum.GetValues(typeof(SystemDataSectionIntegerItem)).Length];
		private List<int>[] m_IDs;
		private List<double[]>[] m_Rows;
		private Dictionary<int, int>[] m_Indices;
		private List<List<double[]>> m_Points;

		#endregion

		protected HammerResultData()
		{
			Clear();
		}

		#region Public Methods

		public double GetSystemDoubleValue(SystemDataSectionDoubleItem item)
		{
			return m_SystemDoubles[(int)item];
		}

		public int GetSystemIntegerValue(SystemDataSectionIntegerItem item)
		{
			return m_SystemIntegers[(int)item];
		}

		public int[] GetElementIDs(ElementType elementType)
		{
			return m_IDs[(int)elementType].ToArray();
		}

		/// <summary>The element's position in the order of its kind; -1 for an unknown element.</summary>
		public int GetElementIndexForElementID(ElementType elementType, int elementID)
		{
			int index;
			return m_Indices[(int)elementType].TryGetValue(elementID, out index) ? index : -1;
		}

		public double GetResultForElementID(ResultType resultType, ElementType elementType, int elementID)
		{
			int index = GetElementIndexForElementID(elementType, elementID);
			int column = Array.IndexOf(ResultsOf(elementType), resultType);
			return index < 0 || column < 0 ? double.NaN : m_Rows[(int)elementType][index][column];
		}

		public void GetPipeEndPointResultsForElementID(ResultType resultType, int elementID, out double startValue, out double stopValue)
		{
			int index = GetElementIndexForElementID(ElementType.link, elementID);
			int column = LinkResults.Length + 2 * Array.IndexOf(EndPointResults, resultType);
			startValue = stopValue = double.NaN;
			if (index >= 0 && column >= LinkResults.Length)
			{
				startValue = m_Rows[(int)ElementType.link][index][column];
				stopValue = m_Rows[(int)ElementType.link][index][column + 1];
			}
		}

		public double[] GetPointPercentsDownPipeForLinkID(int linkID)
		{
			return PointColumn(GetElementIndexForElementID(ElementType.link, linkID), 0);
		}

		public double[] GetPointResultForLinkID(ResultType resultType, int linkID)
		{
			return PointColumn(GetElementIndexForElementID(ElementType.link, linkID), 1 + Array.IndexOf(PointResults, resultType));
		}

		/// <summary>The positions of every pipe's points, by pipe index.</summary>
		public double[][] GetPointPercentsDownPipeForAllPipes()
		{
			return AllPointColumns(0);
		}

		/// <summary>Every pipe's result at each of its points, by pipe index.</summary>
		public double[][] GetPointResultsAlongLinkForAllPipes(ResultType resultType)
		{
			return AllPointColumns(1 + Array.IndexOf(PointResults, resultType));
		}

		#endregion

		#region Protected Methods

		protected void Clear()
		{
			int kinds = s_ElementResults.Length;
			m_IDs = new List<int>[kinds];
			m_Rows = new List<double[]>[kinds];
			m_Indices = new Dictionary<int, int>[kinds];
			for (int i = 0; i < kinds; i++)
			{
				m_IDs[i] = new List<int>();
				m_Rows[i] = new List<double[]>();
				m_Indices[i] = new Dictionary<int, int>();
			}
			m_Points = new List<List<double[]>>();
		}

		protected void AddElement(ElementType elementType, int elementID, double[] row)
		{
			m_Indices[(int)elementType][elementID] = m_IDs[(int)elementType].Count;
			m_IDs[(int)elementType].Add(elementID);
			m_Rows[(int)elementType].Add(row);
			if (elementType == ElementType.link)
				m_Points.Add(new List<double[]>());
		}

		/// <summary>Adds a point (its position, then its results) to a pipe that has been added.</summary>
		protected void AddPoint(int linkID, double[] row)
		{
			m_Points[GetElementIndexForElementID(ElementType.link, linkID)].Add(row);
		}

		#endregion

		#region Private Methods

		private double[] PointColumn(int linkIndex, int column)
		{
			if (linkIndex < 0)
				return new double[0];
			List<double[]> points = m_Points[linkIndex];
			double[] values = new double[points.Count];
			for (int i = 0; i < values.Length; i++)
				values[i] = points[i][column];
			return values;
		}

		private double[][] AllPointColumns(int column)
		{
			double[][] values = new double[m_Points.Count][];
			for (int i = 0; i < values.Length; i++)
				values[i] = PointColumn(i, column);
			return values;
		}

		#endregion
	}
}
