using System.Collections.Generic;

namespace Gamelogic.Grids
{
	/// <summary>
	/// A point that can give its vertices.
	/// </summary>
	public interface ISupportsVertices<TVertexPoint>
	{
		/// <summary>
		/// These are the vertices of this point, given in the vertex point type.
		/// </summary>
		IEnumerable<TVertexPoint> GetVertices();
	}
}
