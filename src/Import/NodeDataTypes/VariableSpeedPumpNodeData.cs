using System;
using System.Collections;

using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Support.NumericalMethods;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
	#region VariableSpeedPumpNodeData

	/// <summary>Represents variable speed pump node data.</summary>
	public class VariableSpeedPumpNodeData : PumpNodeDataBase, IHammerAdvancedPumpNodeData, IHammerPumpWithSpecificSpeed
	{
		/// <summary>
		/// Defaults to the enum's zero value until a type 67 parameter holds a defined value;
		/// undefined codes leave it unchanged.
		/// </summary>
		VariableSpeedType_ControlVariableEnum m_ControlVariable;
		int m_SpecificSpeed;
		float m_TimeOfOperation;
		float m_Diameter;
		float m_InertiaOfPump;
		float m_FullRotationalSpeed;
		float m_PercentEfficiency;
		HammerTableData m_OperatingRuleTableData;
		int m_OperatingRuleID;
		/// <summary>
		/// Starts at 1 so dividing by it in GetOperatingRuleCurve is never by zero before a torque
		/// table is assigned.
		/// </summary>
		float m_NominalTorque = 1.0f;

		/// <summary>Initializes a new instance of the VariableSpeedPumpNodeData class.</summary>
		public VariableSpeedPumpNodeData()
			: base(  HammerNodeType.VariableSpeedPump  )
		{}

		/// <summary>Assigns table data to use with this model node.</summary>
		/// <param name="tableIDToTableDataMap">Table data.</param>
		public override void AssignAnyNeededTableData( IDictionary tableIDToTableDataMap )
		{
			base.AssignAnyNeededTableData( tableIDToTableDataMap );

			// A missing operating rule ID leaves the table null, and GetOperatingRuleCurve then
			// returns an empty array.
			if ( tableIDToTableDataMap.Contains( m_OperatingRuleID ) )
			{
				m_OperatingRuleTableData = ( HammerTableData )tableIDToTableDataMap[ m_OperatingRuleID ];
			
				// Under torque control the largest Y in the rule table becomes the nominal torque,
				// so the scaled curve tops out at 1. Example: Y values 20, 50, 40 give 50.
				if ( this.ControlVariable == VariableSpeedType_ControlVariableEnum.Torque )
				{
					HammerTableEntry[] tableEntries = m_OperatingRuleTableData.GetTableEntries();
					// Starting at zero means a table with only non-positive Y values sets nominal
					// torque to 0.
					float maxTorque = 0;
					for ( int i = 0; i< tableEntries.Length; i++ )
					{
						if ( tableEntries[i].Y > maxTorque )
						{
							maxTorque = tableEntries[i].Y;
						}
					}
					m_NominalTorque = maxTorque;
				}
			}
		}

		/// <summary>Gets operating rule curve converted to multipliers.</summary>
		/// <returns>Operating rule curve with Y values converted to multipliers.</returns>
		public HammerTableEntry[] GetOperatingRuleCurve()
		{
			if ( m_OperatingRuleTableData == null )
			{
				return new HammerTableEntry[0]; 
			}

			// Y values are divided by full rotational speed, or by nominal torque under torque
			// control. Example: 1450 over 1800 gives about 0.806.
			float existingRotationalSpeed = m_FullRotationalSpeed;
			if ( this.ControlVariable == VariableSpeedType_ControlVariableEnum.Torque )
			{
				existingRotationalSpeed = m_NominalTorque;
			}

			HammerTableEntry[] tableEntries = m_OperatingRuleTableData.GetTableEntries();
			for ( int i = 0; i < tableEntries.Length; i++ )
			{
				// This writes into the array returned by GetTableEntries, so the scaling reaches
				// the stored table only if that array is shared.
				tableEntries[i].Y = ( tableEntries[i].Y / existingRotationalSpeed );
			}

			return tableEntries;
		}

		/// <summary>
		/// Gets time of operation.
		/// </summary>
		public float TimeOfOperation
		{
			get
			{
				return m_TimeOfOperation;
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
		/// Gets Specific Speed.
		/// </summary>
		public int SpecificSpeed
		{
			get
			{
				return m_SpecificSpeed;
			}
		}

		/// <summary>
		/// Gets inertia of pump.
		/// </summary>
		public float InertiaOfPump
		{
			get
			{
				return m_InertiaOfPump;
			}
		}

		/// <summary>
		/// Gets full rotational speed.
		/// </summary>
		public float FullRotationalSpeed
		{
			get
			{
				return m_FullRotationalSpeed;
			}
		}

		/// <summary>
		/// Gets percent efficiency.
		/// </summary>
		public float PercentEfficiency
		{
			get
			{
				return m_PercentEfficiency;
			}
		}

		/// <summary>
		/// Gets Control Variable.
		/// </summary>
		public VariableSpeedType_ControlVariableEnum ControlVariable
		{
			get
			{
				return m_ControlVariable;
			}
		}

		/// <summary>Gets hammer pump type.</summary>
		public override HammerPumpTypeEnum HammerPumpType
		{
			get
			{
				return HammerPumpTypeEnum.VariableSpeedPump;
			}
		}

		/// <summary>Gets nominal torque.</summary>
		public float NominalTorque
		{
			get
			{
				return m_NominalTorque;
			}
		}

		/// <summary>
		/// Load Node Specific Parameter.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		protected override bool LoadNodeSpecificParameter( HammerFileIOReader reader, byte type )
		{
			switch (type )
			{
				case Keywords.NOMINAL_FLOW:
					// If Nominal Value is < 0, getting NaN.
					float flowValue = reader.ReadFloat();
					if ( !float.IsNaN ( flowValue ) )
					{
						m_NominalFlow = flowValue;
					}
					break;
				// Parameters 9, 103 and 108 are read only to move the reader past their values.
				case 9:
					reader.ReadFloat();
					break;
				case 103:
					reader.ReadFloat();
					break;
				case 38:
					m_TimeOfOperation = reader.ReadFloat();
					break;
				case Keywords.DIAMETER:
					m_Diameter = reader.ReadFloat();
					break;
				case 60:
					// The raw integer is not stored; only its translated value is kept.
					m_SpecificSpeed = TranslateSpecificSpeed ( reader.ReadInt() );
					break;
				case 67:
					int controlVariable = reader.ReadInt();
					if ( Enum.IsDefined( typeof ( VariableSpeedType_ControlVariableEnum ) , controlVariable ) )
					{
						m_ControlVariable = ( VariableSpeedType_ControlVariableEnum )controlVariable;
					}
					break;
				case Keywords.INERTIA:
					m_InertiaOfPump = reader.ReadFloat();
					break;
				case 68:
					m_PercentEfficiency = reader.ReadFloat();
					//Only used for generator, not supported in the Domain.
					break;
				case 69:
					m_FullRotationalSpeed = reader.ReadFloat();
					break;
				case 26:
					m_OperatingRuleID = reader.ReadInt();
					break;
				case 108:
					reader.ReadFloat();
					//Allow reverse flow. Currently not supported.
				break;
			default:
					// Unknown parameter codes fall through to the pump base class.
					return base.LoadNodeSpecificParameter ( reader, type );
			}
			return true;
		}
	}

	#endregion VariableSpeedPumpNodeData /////////////////////////////////////////////////////////////////////////////
}
