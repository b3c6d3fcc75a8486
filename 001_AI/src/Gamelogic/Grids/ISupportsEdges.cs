using System.Collections.Generic;

namespace Gamelogic.Grids
{
	/// <summary>
	/// A point that can give its edges.
	/// </summary>
	public interface ISupportsEdges<TVertexPoint>
	{
		/// <summary>
		/// These are the edges of this point, given in the edge point type.
		/// </summary>
		IEnumerable<TVertexPoint> GetEdges();
	}
}
