/*
 * Collects the (x, y) pairs of one table from a Hammer data file under an integer ID, keeping them
 * in the order they were added; the parameterless constructor uses ID 0. GetTableEntries returns a
 * new array of copied entries, so changing that array does not alter the table.
 */
using Syrofen.Support.Support;
using System.Collections;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
	/// <summary>
	/// Data object for a Hammer Table Element from a Hammer data file.
	/// </summary>
	public class HammerTableData
	{
		#region Fields (2) 

		private int m_TableID;
			private ArrayList m_TableEntries = new ArrayList();
		#endregion Fields 

		#region Constructors (2) 

		public HammerTableData() : this (0) 
		{
		}

		public HammerTableData(int tableID)
		{
			m_TableID = tableID;
		}

		#endregion Constructors 

		#region Properties (2) 
	
		public int HammerID
		{
			get
			{
					return m_TableID;
				}
			}
	
			public int NumberOfEntries
			{
				get
				{
					return m_TableEntries.Count;
				}
			}
	
	
			#endregion Properties 
	
			#region Methods (2) 
	
			// Public Methods (2) 
	
			public void AddTableEntry(float x, float y)
			{
				m_TableEntries.Add(new HammerTableEntry(x, y));
			}
	
			public HammerTableEntry[] GetTableEntries()
			{
				return (HammerTableEntry[])m_TableEntries.ToArray(typeof(HammerTableEntry));
			}
	
			#endregion Methods 
		}
	}
