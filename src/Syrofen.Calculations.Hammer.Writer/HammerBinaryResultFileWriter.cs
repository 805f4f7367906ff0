using System;
using System.IO;
using System.Text;
using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Support.User;

namespace Syrofen.Calculations.Hammer.Writer
{
	/// <summary>
	/// Writes a scenario's binary result file (.hmr), little-endian: the key "HMR1"; the system
	/// section (its double items as float64, then its integer items as int32); then for each kind of
	/// element, in the order of <see cref="ElementType"/>, the int32 number of elements and for each
	/// element its int32 ID and its row of float64 values (see <see cref="HammerResultData"/>), and
	/// for a pipe the int32 number of its points and each point's row of float64 values.
	/// </summary>
	public class HammerBinaryResultFileWriter
	{
		public bool WriteHammerResultInformationToFile(string filename, IHammerEngineResultData data, IProgressIndicator progressIndicator)
		{
			progressIndicator.AddTask(Syrofen.Support.Support.TextManager.Current["hihir.WriteHammerResultsTask"]);
			progressIndicator.IncrementTask();
			progressIndicator.BeginTask(1);
			using (BinaryWriter writer = new BinaryWriter(File.Create(filename)))
			{
				writer.Write(Encoding.ASCII.GetBytes(HammerBinaryResultFileReader.FILE_KEY));
				foreach (SystemDataSectionDoubleItem item in Enum.GetValues(typeof(SystemDataSectionDoubleItem)))
					writer.Write(data.GetSystemDoubleValue(item));
				foreach (SystemDataSectionIntegerItem item in Enum.GetValues(typeof(SystemDataSectionIntegerItem)))
					writer.Write(data.GetSystemIntegerValue(item));
				foreach (ElementType elementType in Enum.GetValues(typeof(ElementType)))
				{
					int[] elementIDs = data.GetElementIDs(elementType);
					writer.Write(elementIDs.Length);
					foreach (int elementID in elementIDs)
					{
						writer.Write(elementID);
						foreach (ResultType resultType in HammerResultData.ResultsOf(elementType))
							writer.Write(data.GetResultForElementID(resultType, elementType, elementID));
						if (elementType == ElementType.link)
							WritePipeEndsAndPoints(writer, data, elementID);
					}
				}
			}
			progressIndicator.IncrementStep();
			progressIndicator.EndTask();
			return true;
		}

		private static void WritePipeEndsAndPoints(BinaryWriter writer, IHammerEngineResultData data, int linkID)
		{
			foreach (ResultType resultType in HammerResultData.EndPointResults)
			{
				double startValue, stopValue;
				data.GetPipeEndPointResultsForElementID(resultType, linkID, out startValue, out stopValue);
				writer.Write(startValue);
				writer.Write(stopValue);
			}
			double[] percents = data.GetPointPercentsDownPipeForLinkID(linkID);
			double[][] pointValues = new double[HammerResultData.PointResults.Length][];
			for (int i = 0; i < pointValues.Length; i++)
				pointValues[i] = data.GetPointResultForLinkID(HammerResultData.PointResults[i], linkID);
			writer.Write(percents.Length);
			for (int j = 0; j < percents.Length; j++)
			{
				writer.Write(percents[j]);
				foreach (double[] values in pointValues)
					writer.Write(values[j]);
			}
		}
	}
}
