using Syrofen.Support.Support;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
	/// <summary>
	/// Table entry for a Hammer Table element from a Hammer data file.
	/// </summary>
	public struct HammerTableEntry
	{
		#region Fields (2) 

		private float m_X;
		private float m_Y;

		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// One point of a table, with X as the first number and Y as the second.
		/// </summary>
		public HammerTableEntry(float x, float y)
		{
			m_X = x;
			m_Y = y;
		}

		#endregion Constructors 

		#region Properties (2) 

		/// <summary>
		/// The first number of the pair.
		/// </summary>
		public float X
		{
			get
			{
				return m_X;
			}
			set
			{
				m_X = value;
			}
		}

		/// <summary>
		/// The second number.
		/// </summary>
		public float Y
		{
			get
			{
				return m_Y;
			}
			set
			{
				m_Y = value;
			}
		}

		#endregion Properties 
	}
}
