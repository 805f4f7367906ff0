using Syrofen.Support.Support;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
	/// <summary>
	/// Links a created domain element to the location read for its node.
	/// </summary>
	public class HammerNodeConnectivityData
	{
		private int m_ElementID;
		Syrofen.Support.Support.GeometryPoint m_Location;

		public HammerNodeConnectivityData(int domainElementID, HammerNodeData nodeData)
		{
			m_ElementID = domainElementID;
			m_Location = nodeData.Location;
		}

		/// <summary>
		/// This is the ID given to the domain element when created, as opposed to
		/// the ID given to a node when the node data was read in.  
		/// </summary>
		public int ElementID
		{
			get { return m_ElementID; }
		}

		public Syrofen.Support.Support.GeometryPoint Location
		{
			get { return m_Location; }
		}


	}

	public class HammerDirectionalNodeConnectivityData : HammerNodeConnectivityData
	{
		private int m_DomainElementType;
		private int m_DownstreamPipeDomainID;
		private string m_UpstreamPipeLabel;

		public HammerDirectionalNodeConnectivityData(int domainElementID, int domainElementType, HammerNodeData nodeData) : base (domainElementID, nodeData)
		{
			m_DomainElementType = domainElementType;
			// nodeData must implement IHammerDirectedNodeData or this cast throws.
			m_UpstreamPipeLabel = ((IHammerDirectedNodeData)nodeData).UpstreamPipeLabel;
		}

		public void SetAttachedPipe(int pipeDomainID, string pipeLabel)
		{
			// Any pipe whose label differs from the upstream one counts as downstream; a "?"
			// upstream label means direction is unknown, so nothing is recorded. A later call
			// overwrites an earlier one.
			if (pipeLabel != m_UpstreamPipeLabel && m_UpstreamPipeLabel != "?")
			{
				//must be the downstream pipe.
				m_DownstreamPipeDomainID = pipeDomainID;
			}
		}

		public int DomainElementType
		{
			get { return m_DomainElementType; }
		}

		/// <summary>
		/// Stays 0 until SetAttachedPipe records a downstream pipe.
		/// </summary>
		public int DownstreamPipeID
		{
			get { return m_DownstreamPipeDomainID; }
		}


	}
}
