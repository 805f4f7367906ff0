using System;
using System.Collections;

using Syrofen.Calculations.Hammer.ResultReader;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Support.NumericalMethods;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
	#region VariableAreaSurgeTank

	/// <summary>Represents a variable area surge tank node.</summary>
	public class VariableAreaSurgeTank : SurgeTankBaseNodeData
	{
		/// <summary>
		/// Zero or negative means not yet known, and the getters then derive the value lazily.
		/// </summary>
		float m_ElevationOfBottomOfTank;
		float m_TotalTankVolume;

		/// <summary>Area Vs Elevation table.</summary>
		int m_TankGeometryTableID;

		/// <summary>Area Vs Elevation tabledata</summary>
		HammerTableData m_TankGeometryTableData;

		/// <summary>Initializes a new instance of the VariableAreaSurgeTank class.</summary>
		public VariableAreaSurgeTank()
			: base( HammerNodeType.VariableAreaSurgeTank )
		{
		}


		/// <summary>Assigns any needed table data to use with this data.</summary>
		/// <param name="tableIDToTableDataMap">Table data.</param>
		public override void AssignAnyNeededTableData( IDictionary tableIDToTableDataMap )
		{
			// Unlike the pump, this override does not call the base implementation first.
			if ( tableIDToTableDataMap.Contains( m_TankGeometryTableID ) )
			{
				m_TankGeometryTableData = ( HammerTableData )tableIDToTableDataMap[ m_TankGeometryTableID ];
			}
		}

		/// <summary>Gets tank geometry curve.</summary>
		/// <returns>Array of HammerTableEntry structs.</returns>
		public HammerTableEntry[] GetTankGeometryCurve()
		{
			if ( m_TankGeometryTableData == null )
			{
				return new HammerTableEntry[ 0 ];
			}

			// Output X is height above the bottom over the maximum level, and Y is cumulative
			// volume over total volume, both from 0 at the first row.
			HammerTableEntry[] elevation = m_TankGeometryTableData.GetTableEntries();
			HammerTableEntry[] volume = new HammerTableEntry [ elevation.Length ];
			double maxTankLevel = MaxTankLevel;
			double totalVolume = TotalTankVolume;
			double oldElevation = ElevationOfBottomOfTank;
			// The first row is forced to (0, 0) whatever its elevation, so it needs at least one
			// entry or this throws.
			volume[0] = new HammerTableEntry ( 0.0f , 0.0f );

			for ( int i = 1; i < elevation.Length; i++ )
			{
				double height = elevation[i].X-ElevationOfBottomOfTank;
				// Example: bottom 100, top 110, row at 105 gives a ratio of 0.5.
				double ratio = height/maxTankLevel;

				double tankLevel = elevation[i].X - oldElevation;
				double deltaVolume = CalculateVolume ( tankLevel ,
					( elevation[i].Y + elevation[i-1].Y )/2.0f );
				// Each slice is normalised by the total volume; a zero total gives infinite or NaN
				// ratios.
				double deltaRatio = deltaVolume/totalVolume;
				oldElevation = elevation[i].X;
				volume[i] = new HammerTableEntry ( ( float ) ratio ,
					( float ) deltaRatio + volume[i-1].Y );
			}

			return volume;
		}


		/// <summary>Gets total tank volume.</summary>
		public float TotalTankVolume
		{
			get
			{
				// Caches the computed volume; if it comes out at zero or below, it is recomputed
				// on every read.
				if ( m_TotalTankVolume <= 0 )
				{
					m_TotalTankVolume = GetTotalTankVolume();
				}

				return m_TotalTankVolume;
			}
		}

		/// <summary>Gets elevation of top of tank.</summary>
		/// <remarks>
		/// The only reason I'm defining it as override is because
		/// it conflicts with the storage without bottom cone
		/// </remarks>
		public override float ElevationOfTopOfTank
		{
			get
			{
				// A non-positive top elevation is replaced by the last table X and cached.
				if ( m_ElevationOfTopOfTank <= 0 )
				{
					if ( m_TankGeometryTableData == null )
					{
						// With no table the top stays 0, which makes MaxTankLevel negative or
						// zero.
						return 0;
					}

					HammerTableEntry[] entries = m_TankGeometryTableData.GetTableEntries();
					int lastIndex = entries.Length - 1;

					if ( lastIndex >= 0 )
					{
						m_ElevationOfTopOfTank = entries[ lastIndex ].X;
					}
				}

				return m_ElevationOfTopOfTank;
			}
		}

		/// <summary>Gets elevation of bottom of tank.</summary>
		public float ElevationOfBottomOfTank
		{
			get
			{
				// Falls back to the node Elevation, then to the first table X when a table exists.
				if ( m_ElevationOfBottomOfTank <= 0 )
				{
					m_ElevationOfBottomOfTank = Elevation;
				
					if ( m_TankGeometryTableData != null )
					{
						HammerTableEntry[] entries =
							m_TankGeometryTableData.GetTableEntries();

						if ( entries.Length >= 1 )
						{
							m_ElevationOfBottomOfTank = entries[0].X;
						}
					}
				}

				return m_ElevationOfBottomOfTank;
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
			switch ( type )
			{
				// The value is read only to move the reader past it; Elevation is taken from
				// parameter 44 instead.
				case 77:
					//We read Elevation of surge tank from a different parameter
					//so this is not needed. However, I don't know what this value means.
					//I saw this value to be different from the value we read from another parameter.
					//(type 44) Was tested with a model that had nodes, "Variable area surge tank" and "Node"
					//Node was a high point and variable area surge tank was connected to it thru a Normal Pipe.
					//"m_ElevationOfBottomOfTank" read at bottom level of the surge tank, but "Elevation"(type 44) read have
					//top level of the tank

					reader.ReadFloat();
					break;
				case 78:
					//m_NumberOfSectionsDividedDuringComputation has to be
					//computed by ourself, so this is not needed.
					reader.ReadFloat();
					break;
				case 79:
					//the height at which space for the cone starts.
					//we won't need the information, because we won't support
					//cone. It's explained in more detail in the beginning
					//of the domain.
					reader.ReadFloat();
					break;
				case 80:
					//The curve between area and elevation.
					m_TankGeometryTableID= reader.ReadInt ();
					break;
				case 53:
					// Initial tank level. For now we don't need it.
					reader.ReadFloat ();
					break;
				default:
					return base.LoadNodeSpecificParameter ( reader , type );
			}

			return true;
		}

		/// <summary>Gets total tank volume.</summary>
		/// <returns>Total tank volume.</returns>
		float GetTotalTankVolume()
		{
			double volume = 0.0f;

			if ( m_TankGeometryTableData != null )
			{
				HammerTableEntry[] elevation = m_TankGeometryTableData.GetTableEntries();

				if ( elevation.Length != 0 )
				{
					// The segment below the first row counts from the bottom elevation. Since the
					// bottom defaults to the first X, this adds 0 unless the bottom was set
					// another way.
					volume += CalculateVolume ( elevation[0].X - ElevationOfBottomOfTank ,
						elevation[0].Y );
				}

				for ( int i = 1; i < elevation.Length; i++ )
				{
					double height = elevation[i].X - elevation[i - 1].X;
					float area = ( elevation[i].Y + elevation[i - 1].Y )/2.0f;
					volume += CalculateVolume ( height , area );
				}
			}

			return ( float ) volume;
		}

		/// <summary>Calculates volume based on level and area.</summary>
		/// <param name="level">Water level.</param>
		/// <param name="area">Area.</param>
		/// <returns>Volume.</returns>
		double CalculateVolume( double level, double area )
		{
			// Gives the volume of a prism: area times h. Example: area 2 and h 3 gives 6.
			return area*level;
		}

		/// <summary>Gets max tank level.</summary>
		float MaxTankLevel
		{
			get
			{
				return ElevationOfTopOfTank - ElevationOfBottomOfTank;
			}
		}
	}

	#endregion VariableAreaSurgeTank /////////////////////////////////////////////////////////////////////////////////
}
