namespace Syrofen.Idaho.HAMMER.Integration
{
	/// <summary>
	/// Maps the engine's indices of nodes, pipes and paths (pumps), which count from 1, back to
	/// the elements' IDs. An unknown index gives -1, which no element has.
	/// </summary>
	public class HammerIndexToIDManager
	{
		private int[] m_NodeIDs;
		private int[] m_PipeIDs;
		private int[] m_PathIDs;

		public HammerIndexToIDManager(int[] nodeIDs, int[] pipeIDs, int[] pathIDs)
		{
			m_NodeIDs = nodeIDs;
			m_PipeIDs = pipeIDs;
			m_PathIDs = pathIDs;
		}

		public int LookupNodeElementId(int fortranNodeIndex)
		{
			return Lookup(m_NodeIDs, fortranNodeIndex);
		}

		public int LookupPipeElementId(int fortranPipeIndex)
		{
			return Lookup(m_PipeIDs, fortranPipeIndex);
		}

		public int LookupPathElementId(int fortranPathIndex)
		{
			return Lookup(m_PathIDs, fortranPathIndex);
		}

		private static int Lookup(int[] ids, int index)
		{
			return index >= 1 && index <= ids.Length ? ids[index - 1] : -1;
		}
	}
}
