using System;
using System.Collections;

using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Support.NumericalMethods;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
	/// <summary>Represents a general valve type data node.</summary>
	/// <remarks>Use this data to get the following types of Valves - FCV, PRV, PSV and GPV.</remarks>
	public class VariousValveTypeNodeData : HammerNodeData, IHammerDirectedNodeData
	{
		float						m_TimeDelay;
		float						m_TimeOfOperation;
		float						m_Diameter;
		float						m_ControlSettingHead;
		float						m_ControlSettingFlow;
		float						m_DischargeCoefficient;
		double						  m_MinorLossCoefficient;
		string						m_UpstreamPipe;
		int							m_OperatingRuleCurveID;
		int							m_ValveCharacteristicsCurveID;
		/// <summary>
		/// With no defined type 82 value the valve is treated as a GPV, which skips the minor loss
		/// calculation.
		/// </summary>
		VariousValvesType			m_ControlType = VariousValvesType.GPV;
		ValveSettingEnum	        m_ValveStatus;
		/// <summary>
		/// The characteristics table is only fetched when parameter 34 selects LinearTable.
		/// </summary>
		HammerValveType			m_HammerValveType = HammerValveType.ClTDemiSphere;

		HammerTableData				m_OperatingRuleTableData;
		HammerTableData				m_ValveCharactericsTableData;
		HammerTableData				m_GPVHeadlossCurve = new HammerTableData ();
		HammerSystemData			m_SystemData;

		/// <summary>Creates a general valve instance.</summary>
		public VariousValveTypeNodeData( HammerSystemData systemData)
			: base( HammerNodeType.VariousValveType )
		{
			m_SystemData = systemData;
		}

		/// <summary>Assigns any needed table data to use with this data.</summary>
		/// <param name="tableIDToTableDataMap">Table data.</param>
		public override void AssignAnyNeededTableData( IDictionary tableIDToTableDataMap )
		{
			// Parameter 34 must have been loaded before this runs, because the valve type it sets
			// decides whether the table is looked up.
			if ( HammerValveType == HammerValveType.LinearTable )
			{
				SetValveCharacteristicsCurve(tableIDToTableDataMap);
			}

			SetOperatingRuleCurve(tableIDToTableDataMap);

			// A GPV gets a headloss curve and a status taken from its rule table. Every other type
			// instead gets a minor loss coefficient.
			if ( VariousValvesType == VariousValvesType.GPV )
			{
				if ( m_OperatingRuleTableData != null && m_OperatingRuleTableData.NumberOfEntries > 0 )
				{
					//Get the first point in the list. If the first point in the list is
					//1, then the valve is wide open else it is  closed.

					float firstValue = m_OperatingRuleTableData.GetTableEntries()[0].Y;
					// Only an exact 1.0 counts as wide open. Any other first value, such as 0.99,
					// sets the valve to closed.
					if ( firstValue == 1.0f )
					{
						m_ValveStatus = ValveSettingEnum.Wide_open;
					}
					else
					{
						m_ValveStatus = ValveSettingEnum.Closed;
					}
				}
				// The curve is appended to the field-initialised table, so calling this twice
				// duplicates its points.
				CreateGPVHeadlossCurve();
				return;
			}

		    // A zero discharge coefficient makes this coefficient infinite.
		    UpdateMinorLossCoefficientBasedOnDischargeCoefficient();
		}


		/// <summary>Gets operating rule curve.</summary>
		/// <returns>Operating rule curve.</returns>
		public HammerTableEntry[] GetOperatingRuleCurve()
		{
			if ( m_OperatingRuleTableData == null )
			{
				return new HammerTableEntry[0];
			}

			HammerTableEntry[] table = m_OperatingRuleTableData.GetTableEntries();
			return table;
		}

		/// <summary>Gets headloss curve.</summary>
		/// <returns>Headloss curve</returns>
		public HammerTableEntry[] GetHeadlossCurve()
		{
			if ( m_GPVHeadlossCurve == null )
			{
				return new HammerTableEntry[0];
			}

			HammerTableEntry[] table = m_GPVHeadlossCurve.GetTableEntries();
			return table;
		}

		/// <summary>Gets valve charachteristics curve.</summary>
		/// <returns>Valve charachteristics curve.</returns>
		public HammerTableEntry[] GetValveCharacteristicsCurve()
		{
			if ( m_ValveCharactericsTableData == null )
			{
				return new HammerTableEntry[0];
			}
			HammerTableEntry[] table = m_ValveCharactericsTableData.GetTableEntries();
			return table;
		}

		/// <summary>Does this node have minor losses specified?</summary>
		public bool HasMinorLosses
		{
			get
			{
				// GPV is the one type without minor losses, to match the coefficient being skipped
				// for it.
				return (VariousValvesType != VariousValvesType.GPV);
			}
		}

		/// <summary>Gets time delay to control the valve.</summary>
		public float TimeDelay
		{
			get
			{
				return m_TimeDelay;
			}
		}

		/// <summary>Gets time of full valve operation.</summary>
		public float TimeOfOperation
		{
			get
			{
				return m_TimeOfOperation;
			}
		}

		/// <summary>Gets diameter.</summary>
		public float Diameter
		{
			get
			{
				return m_Diameter;
			}
		}

		/// <summary>Gets upstream Pipe Label.</summary>
		public string UpstreamPipeLabel
		{
			get
			{
				return m_UpstreamPipe;
			}
		}

		/// <summary>Gets control setting head.</summary>
		public float ControlSettingHead
		{
			get
			{
				return m_ControlSettingHead;
			}
		}

		/// <summary>Gets control setting flow.</summary>
		public float ControlSettingFlow
		{
			get
			{
				return m_ControlSettingFlow;
			}
		}

		/// <summary>Gets control type of this node.</summary>
		public VariousValvesType VariousValvesType
		{
			get
			{
				return m_ControlType;
			}
		}

		/// <summary>Gets valve setting.</summary>
		public ValveSettingEnum ValveSetting
		{
			get
			{
				return m_ValveStatus;
			}
		}

		/// <summary>Gets discharge coefficient.</summary>
		public float DischargeCoefficient
		{
			get
			{
				return m_DischargeCoefficient;
			}
		}

        /// <summary>
        /// Gets the minor loss coefficient. This is computed for all 
        /// valve types except GPV.
        /// </summary>
        public double MinorLossCoefficient
        {
            get
            {
               return m_MinorLossCoefficient;
            }
        }

		/// <summary>Gets hammer valve type.</summary>
		public HammerValveType HammerValveType
		{
			get
			{
				return m_HammerValveType;
			}
		}

		/// <summary>Loads node specific parameters from input stream.</summary>
		/// <param name="reader">File I/O reader.</param>
		/// <param name="type">Paramter type.</param>
		/// <returns>True if parameter defined for this class.</returns>
		protected override bool LoadNodeSpecificParameter(
			HammerFileIOReader reader,
			byte type )
		{
			switch( type )
			{
				case 28:
					m_TimeDelay = reader.ReadFloat();
					break;
				case Keywords.VLV_TIME_OPERATION:
					m_TimeOfOperation = reader.ReadFloat();
					break;
				case Keywords.DIAMETER:
					m_Diameter = reader.ReadFloat();
					break;
				case 33:
					m_DischargeCoefficient = reader.ReadFloat();
					break;
				case Keywords.VALVE_TYPE:
					switch( reader.ReadInt () )
					{
						case 0:
							m_HammerValveType = HammerValveType.LinearTable;
							break;
						case 1:
							m_HammerValveType = HammerValveType.GearValveVikingJohnson;
							break;
						case 2:
							m_HammerValveType = HammerValveType.HighPerformanceButterfly;
							break;
						case 3:
							m_HammerValveType = HammerValveType.ClTDemiSphere;
							break;
						case 4:
							m_HammerValveType = HammerValveType.GateValve;
							break;
						default:
							m_HammerValveType = HammerValveType.Hyperbolic;
							break;
					}
					break;
				case 35:
					//Used for Needle Valve. Not used.
					reader.ReadInt();	
					break;
				case 36:
					//Needle diameter.  Used only for Needle valve.
					reader.ReadFloat();	
					break;
				case 37:
					//Pipe valve diameter.Used only for Needle valve.
					reader.ReadFloat();	
					break;
				case Keywords.OPERATING_RULE_ID:
					m_OperatingRuleCurveID = reader.ReadInt ();
					break;
				case 81:
					m_ValveCharacteristicsCurveID = reader.ReadInt ();
					break;
				case 82:
					//Control type
					int control = reader.ReadInt ();
					if ( Enum.IsDefined( typeof ( VariousValvesType ) , control ) )
					{
						m_ControlType = ( VariousValvesType ) control;
					}
					break;
				case 84:
					//State for HGL tied to valve. Used by PRV and PSV only .
					m_ControlSettingHead = reader.ReadFloat();
					break;
				case 85:
					//State for flow downstream valve. Used by PRV and PSV only.
					m_ControlSettingFlow = reader.ReadFloat();
					break;
				case 83:
					// Codes other than 0, 1 or 2 leave the status unchanged.
					int valveStatus = reader.ReadInt();
					if ( valveStatus == 2 )
					{
						m_ValveStatus = ValveSettingEnum.Wide_open;
					}
					else if ( valveStatus == 1 )
					{
						m_ValveStatus = ValveSettingEnum.Throttled;
					}
					else if ( valveStatus == 0 )
					{
						m_ValveStatus = ValveSettingEnum.Closed;
					}
					break;
				case 31:
					//Upstream Pipe
					m_UpstreamPipe = reader.ReadString();
					break;
				default:
					// Unknown codes return false; this class does not defer to a base loader.
					return false;
			}

			return true;
		}

		/// <summary>Sets operating rule curve.</summary>
		/// <param name="tableIDToTableDataMap">Table data.</param>
		void SetOperatingRuleCurve( IDictionary tableIDToTableDataMap )
		{
			if ( tableIDToTableDataMap.Contains( m_OperatingRuleCurveID ) )
			{
				m_OperatingRuleTableData = ( HammerTableData )tableIDToTableDataMap[ m_OperatingRuleCurveID ];
			}
		}

		/// <summary>Sets valve charachteristics curve.</summary>
		/// <param name="tableIDToTableDataMap">Table data.</param>
		void SetValveCharacteristicsCurve( IDictionary tableIDToTableDataMap )
		{
			if ( tableIDToTableDataMap.Contains ( m_ValveCharacteristicsCurveID ) )
			{
				m_ValveCharactericsTableData = ( HammerTableData ) tableIDToTableDataMap[m_ValveCharacteristicsCurveID];
			}
		}

		void CreateGPVHeadlossCurve()
		{
			// The curve always starts at the origin, ahead of the flows taken from the table.
			m_GPVHeadlossCurve.AddTableEntry( 0f , 0f );

			const double CUBIC_FEET_PER_SECOND_FROM_GPM = 0.002228;
			double[] flows = GetFlowArrayInGPM();
			double specificGravity = SystemData.SpecificGravity;

			for ( int i = 0; i < flows.Length; i++ )
			{
				// Example: 1000 gpm times 0.002228 gives 2.228 cfs.
				double flow = flows[i] * CUBIC_FEET_PER_SECOND_FROM_GPM;
				double headloss = CalculatePressureHead( DischargeCoefficient , flow , specificGravity );
				m_GPVHeadlossCurve.AddTableEntry( ( float )flow , ( float )headloss );
			}
		}

		/// <summary>
		/// Returns 1, 10 and 500, then 1000 to 50000 in steps of 1000, then 55000 to 100000 in
		/// steps of 5000, and finally 500000 and 1000000. That makes 66 values.
		/// </summary>
		double[] GetFlowArrayInGPM()
		{
			// HammerZ value table for main valve.
			ArrayList flow = new ArrayList(65);

			flow.Add( 1.0 );
			flow.Add( 10.0 );
			flow.Add( 500.0 );

			for ( int i = 1; i <= 50; i++ )
			{
				flow.Add( i * 1000.0 );
			}

			double increment = 5000;
			const double START_FLOW = 50000;

			double currentFlow = START_FLOW;

			// The loop ends on exact equality. That is reached because 50000 plus whole steps of
			// 5000 is exact in double.
			while ( ( double )flow[ flow.Count - 1 ] != 100000 )
			{
				currentFlow += increment;
				flow.Add ( currentFlow );
			}

			flow.Add( 500000.0 );
			flow.Add( 1000000.0 );
			return ( double[] ) flow.ToArray ( typeof ( double ) );
		}


		/// <summary>Calculates pressure head for GPV using discharge coefficient.</summary>
		/// <param name="dischargeCoefficient">Discharge coefficient.</param>
		/// <param name="flow">Flow rate.</param>
		/// <param name="specificGravity">Specific gravity.</param>
		/// <returns>Pressure head.</returns>
		double CalculatePressureHead( double dischargeCoefficient , double flow , double specificGravity )
		{
			// This works out to SG times (Q over Cd) squared. Example: SG 1, Q 2, Cd 4 gives 0.25;
			// a zero flow gives 0.
			return specificGravity/Math.Pow ( dischargeCoefficient/flow , 2 );
		}

        private void UpdateMinorLossCoefficientBasedOnDischargeCoefficient()
        {
            double diameter = Diameter;
            double dischargeCoefficient = DischargeCoefficient;

            // Example: a diameter of 1 and a Cd of 2 give 39.693 over 4, about 9.92.
            m_MinorLossCoefficient = C_F_CONSTANT * Math.Pow( diameter , FOURTH_EXPONENT ) / Math.Pow( dischargeCoefficient , 2 );
        }

		#region Properties

		/// <summary>Gets system data.</summary>
		HammerSystemData SystemData
		{
			get
			{
				return m_SystemData;
			}
		}

		#endregion

        #region Constants

        static readonly double C_F_CONSTANT = 39.693;
        const double FOURTH_EXPONENT = 4.0;

        #endregion
    }
}
