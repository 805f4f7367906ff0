using Syrofen.Framework;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
	/// <summary>
	/// Represents directed hammer node data.
	/// </summary>
	public interface IHammerDirectedNodeData
	{
		/// <summary>
		/// Gets upstream pipe label.
		/// </summary>
		string UpstreamPipeLabel
		{
			get;
		}
	}
}
