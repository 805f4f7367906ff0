/*
 * Pulls every value through IHammerEngineResultData and writes it as invariant-culture text, so
 * the file reads the same under any regional settings. System values come first, then all pipes,
 * then all nodes, then, only when the writer was built for animation, the pipe points.
 */
using System.Globalization;
using System.IO;
using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Support.User;

namespace Syrofen.Calculations.Hammer.HOFWriter
{
	/// <summary>
	/// Writes the result viewer's file (.hof). It is text, one record a line, values separated by
	/// blanks, elements numbered as the engine numbers them (1, 2, ... in the engine's order):
	/// <code>
	/// HOF 1
	/// SYSTEM timeStep totalSimulatedTime numberOfTimeSteps
	/// PIPE   n maximumHead minimumHead maximumPressure minimumPressure maximumFlow minimumFlow
	/// NODE   n maximumHead minimumHead maximumPressure minimumPressure
	/// POINT  n percentFromStart maximumHead minimumHead      (animation data, one per pipe point)
	/// </code>
	/// </summary>
	public class HammerHOFWriter
	{
		/// <summary>
		/// Set once at construction; when false, no POINT records are written.
		/// </summary>
		private bool m_GenerateAnimationData;

		public HammerHOFWriter(bool generateAnimationData)
		{
			m_GenerateAnimationData = generateAnimationData;
		}

		public bool BuildHOFFile(string hofFilename, IHammerEngineResultData data, IProgressIndicator progressIndicator)
		{
			// One task of one step; the step is counted only after the file is written and closed,
			// and an exception from the writer leaves the task unfinished.
			progressIndicator.AddTask(Syrofen.Support.Support.TextManager.Current["hihir.BuildHOFTask"]);
			progressIndicator.IncrementTask();
			progressIndicator.BeginTask(1);
			using (StreamWriter writer = new StreamWriter(hofFilename))
			{
				writer.WriteLine("HOF 1");
				WriteRecord(writer, "SYSTEM", data.GetSystemDoubleValue(SystemDataSectionDoubleItem.TimeStep), data.GetSystemDoubleValue(SystemDataSectionDoubleItem.TotalSimulatedTime),
					data.GetSystemIntegerValue(SystemDataSectionIntegerItem.NumberOfTimeSteps));
				// PIPE and POINT records number a pipe by its position in this array plus one, not
				// by its element ID; the same i + 1 ties each POINT back to its PIPE.
				int[] pipeIDs = data.GetElementIDs(ElementType.link);
				for (int i = 0; i < pipeIDs.Length; i++)
					WriteRecord(writer, "PIPE", i + 1, Result(data, ResultType.MaximumHead, ElementType.link, pipeIDs[i]), Result(data, ResultType.MinimumHead, ElementType.link, pipeIDs[i]),
						Result(data, ResultType.MaximumPressure, ElementType.link, pipeIDs[i]), Result(data, ResultType.MinimumPressure, ElementType.link, pipeIDs[i]),
						Result(data, ResultType.MaximumFlow, ElementType.link, pipeIDs[i]), Result(data, ResultType.MinimumFlow, ElementType.link, pipeIDs[i]));
				int[] nodeIDs = data.GetElementIDs(ElementType.Node);
				for (int i = 0; i < nodeIDs.Length; i++)
					WriteRecord(writer, "NODE", i + 1, Result(data, ResultType.MaximumHead, ElementType.Node, nodeIDs[i]), Result(data, ResultType.MinimumHead, ElementType.Node, nodeIDs[i]),
						Result(data, ResultType.MaximumPressure, ElementType.Node, nodeIDs[i]), Result(data, ResultType.MinimumPressure, ElementType.Node, nodeIDs[i]));
				// The flag sits in the loop condition, so with animation off the loop runs zero
				// times.
				for (int i = 0; m_GenerateAnimationData && i < pipeIDs.Length; i++)
				{
					double[] percents = data.GetPointPercentsDownPipeForLinkID(pipeIDs[i]);
					double[] maximumHeads = data.GetPointResultForLinkID(ResultType.MaximumHead, pipeIDs[i]);
					double[] minimumHeads = data.GetPointResultForLinkID(ResultType.MinimumHead, pipeIDs[i]);
					// The head arrays are read by the index of the positions, so they must hold at
					// least as many entries as there are points.
					for (int j = 0; j < percents.Length; j++)
						WriteRecord(writer, "POINT", i + 1, percents[j], maximumHeads[j], minimumHeads[j]);
				}
			}
			progressIndicator.IncrementStep();
			progressIndicator.EndTask();
			return true;
		}

		private static object Result(IHammerEngineResultData data, ResultType resultType, ElementType elementType, int elementID)
		{
			return data.GetResultForElementID(resultType, elementType, elementID);
		}

		/// <summary>
		/// Each value is formatted with the invariant culture, so 0.5 is written as 0.5 rather than
		/// 0,5, and a NaN result as NaN.
		/// </summary>
		private static void WriteRecord(StreamWriter writer, string kind, params object[] values)
		{
			string line = kind;
			foreach (object value in values)
				line += " " + System.Convert.ToString(value, CultureInfo.InvariantCulture);
			writer.WriteLine(line);
		}
	}
}
