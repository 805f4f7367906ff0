/*
 * Pairs a pump's ID with the label of a short pipe; both are fixed at construction and exposed
 * read-only.
 */
using Syrofen.Support.Support;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
	public class PumpAtReservoirData
	{
		private int m_PumpID;
		private string m_ShortPipeLabel;

		public PumpAtReservoirData(int pumpId, string shortPipeLabel)
		{
			m_PumpID = pumpId;
			m_ShortPipeLabel = shortPipeLabel;
		}

		public int PumpID
		{
			get {return m_PumpID;}
		}

		public string ShortPipeLabel
		{
			get {return m_ShortPipeLabel;}
		}


	}
}
