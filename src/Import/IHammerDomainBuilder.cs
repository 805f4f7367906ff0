using System.Collections;

using Syrofen.Support.User;
using Syrofen.Idaho.HAMMER.Integration;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
	#region IHammerDomainBuilder

	/// <summary>Creates hammer objects from data nodes.</summary>
	public interface IHammerDomainBuilder
	{
		/// <summary>Sets system data.</summary>
		/// <param name="systemData">System data.</param>
		void SetSystemData( HammerSystemData systemData );

		/// <summary>Creates node objects.</summary>
		/// <param name="nodeType">Node type.</param>
		/// <param name="nodeDataList">List of node data.</param>
		/// <param name="progressIndicator">Progress indicator.</param>
		/// <param name="resultingUserNotifications">List of user notifications created by this method.</param>
		void CreateNodes( HammerNodeType nodeType, ArrayList nodeDataList, IProgressIndicator progressIndicator,
			ArrayList resultingUserNotifications );

		/// <summary>Creates pipe objects.</summary>
		/// <param name="pipeDataList">List of PipeData.</param>
		/// <param name="progressIndicator">Progress indicator.</param>
		void CreatePipes( ArrayList pipeDataList, IProgressIndicator progressIndicator );

		/// <summary>Does post processing on import.</summary>
		/// <remarks>
		/// Creates junctions and submerged tank junctions. Fills in downstream node for TdmDataNode
		/// based on the upstream node.
		/// </remarks>
		void DoPostProcessing();

		/// <summary>Adjust the model per friction coefficient changes</summary>
		/// <param name="unit">The new unit to adjust per</param>
		void AdjustModelPerFrictionCoefficient( HammerFrictionCoeffUnit unit );

		/// <summary>Enters bulk insert mode and should exit with ExitBulkInsertMode().</summary>
		void EnterBulkInsertMode();

		/// <summary>Exits bulk insert mode.</summary>
		void ExitBulkInsertMode();

		/// <summary>Sets or gets unit system.</summary>
		HammerUnitSystem UnitSystem { get; set; }  
	}

	#endregion IHammerDomainBuilder ///////////////////////////////////////////////////////////////////////////////
}
