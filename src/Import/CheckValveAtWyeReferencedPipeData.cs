/*
 * Holds a check valve's domain ID and the label of its referenced pipe, and records that pipe's
 * domain ID once a pipe with a matching label is offered.
 */
namespace Syrofen.Calculations.Hammer.Domain.Import
{
	public class CheckValveAtWyeReferencedPipeData
	{
		private int m_CheckValveDomainID;
		private int m_ReferencedPipeDomainID;
		private string m_ReferencedPipeLabel;

		public CheckValveAtWyeReferencedPipeData(int checkValveDomainID, string pipeLabelWithCheckValve)
		{
			m_CheckValveDomainID = checkValveDomainID;
			m_ReferencedPipeLabel = pipeLabelWithCheckValve;
		}

		public void SetAttachedPipe(int pipeDomainID, string pipeLabel)
		{
			// Only an exact label match is kept and other pipes are ignored, so
			// PipeWithCheckDomainID stays 0 until the matching pipe arrives.
			if (pipeLabel == m_ReferencedPipeLabel)
			{
				m_ReferencedPipeDomainID = pipeDomainID;
			}
		}

		public int PipeWithCheckDomainID
		{
			get {return m_ReferencedPipeDomainID;}
		}

		public int CheckValveDomainID
		{
			get {return m_CheckValveDomainID;}
		}

	}
}
