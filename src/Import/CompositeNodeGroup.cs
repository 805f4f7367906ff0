/*
 * Collects node names under a group name and a hub node name; Add only appends, so duplicates and
 * insertion order are kept.
 */
using System.Collections;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
	public class CompositeNodeGroup
	{
		private string m_HubNodeName;
		private ArrayList m_List = new ArrayList();
		private string m_Name = string.Empty;

		public CompositeNodeGroup()
		{
		}

		public void Add(string name)
		{
			m_List.Add(name);
		}

		#region Properties
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public string HubNodeName
		{
			get { return m_HubNodeName; }
			set { m_HubNodeName = value; }
		}


		#endregion
	}
}
