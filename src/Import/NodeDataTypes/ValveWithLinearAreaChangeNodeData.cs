using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Support.NumericalMethods;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
	#region ValveWithLinearAreaChangeNodeData

	/// <summary>
	/// Represents a valve with linear area change hammer node.
	/// </summary>
	public class ValveWithLinearAreaChangeNodeData : HammerNodeData, IHammerDirectedNodeData
	{
		float m_TimeToClose;
		float m_DischargeCoefficient;
		float m_Diameter;
		/// <summary>
		/// Stays false unless parameter 102 is read, so the valve is treated as closed unless the
		/// file says otherwise.
		/// </summary>
		bool m_InitiallyOpen;
		string m_UpstreamPipe;

		/// <summary>
		/// Initializes an instance of a valve with linear area change hammer node.
		/// </summary>
		public ValveWithLinearAreaChangeNodeData()
			: base( HammerNodeType.ValveWithLinearAreaChange )
		{
		}

		/// <summary>Gets time to close.</summary>
		public float TimeToClose
		{
			get
			{
				return m_TimeToClose;
			}
		}

		/// <summary>
		/// Gets discharge Coefficient.
		/// </summary>
		public float DischargeCoefficient
		{
			get
			{
				return m_DischargeCoefficient;
			}
		}

		/// <summary>
		/// Gets diameter.
		/// </summary>
		public float Diameter
		{
			get
			{
				return m_Diameter;
			}
		}

		/// <summary>
		/// Gets InitiallyOpen;
		/// </summary>
		public bool InitiallyOpen
		{
			get
			{
				return m_InitiallyOpen;
			}
		}

		/// <summary>
		/// Gets upstream pipe label.
		/// </summary>
		public string UpstreamPipeLabel
		{
			get
			{
				return m_UpstreamPipe;
			}
		}

		/// <summary>Loads node specific parameters from input stream.</summary>
		/// <param name="reader">File I/O reader.</param>
		/// <param name="type">Paramter type.</param>
		/// <returns>True if parameter defined for this class.</returns>
		protected override bool LoadNodeSpecificParameter( HammerFileIOReader reader , byte type )
		{
			// The type codes 11, 31 and 33 mean the same here as in VariousValveTypeNodeData.
			switch( type )
			{
				case 39:
					m_TimeToClose = reader.ReadFloat();
					break;
				case Keywords.DIAMETER:
					m_Diameter = reader.ReadFloat();
					break;
				case 33:
					m_DischargeCoefficient = reader.ReadFloat();
					break;
				case 102:
					m_InitiallyOpen = reader.ReadBoolean();
					break;
				case 31:
					m_UpstreamPipe = reader.ReadString();
					break;
				default:
					// Returning false reports the code as not handled by this class; the base
					// loader is not consulted.
					return false;
			}

			return true;
		}
	}

	#endregion ValveWithLinearAreaChangeNodeData /////////////////////////////////////////////////////////////////////
}
