using Syrofen.Calculations.Hammer.Support;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes
{
	#region WeirBetween2Pipes

	/// <summary>Represents a weir node between two pipes.</summary>
	public class WeirBetween2Pipes : HammerNodeData
	{
		/// <summary>Initializes a new instance of the WeirBetween2PIpes class.</summary>
		public WeirBetween2Pipes()
			: base( HammerNodeType.WeirBetween2Pipes )
		{
		}

		/// <summary>Loads node specific parameters from input stream.</summary>
		/// <param name="reader">File I/O reader.</param>
		/// <param name="type">Paramter type.</param>
		/// <returns>True if parameter defined for this class.</returns>
		protected override bool LoadNodeSpecificParameter( HammerFileIOReader reader , byte type )
		{
			// Each handled code must still consume its value, or the reader would lose its place
			// in the stream.
			switch( type )
			{
				case 24:
					// Width of the weir
					//It is ignored because we can't support it
					reader.ReadFloat();
					break;
				case 25:
					//It is ignored because we can't support it
					reader.ReadFloat();
					break;
				case 26:
					// index to EQ table
					//It is ignored because we can't support it
					reader.ReadInt();
					break;
				default:
					return false;
			}
			return true;
		}
	}

	#endregion WeirBetween2Pipes ////////////////////////////////////////////////////////////////////////////////
}
