namespace Gamelogic.Grids
{
	/// <summary>
	/// Describes the type of neighbors on a RectGrid.
	/// </summary>
	public enum RectNeighborType
	{
		/// <summary>
		/// Main neighbors are horizontal and vertical neighbors.
		/// </summary>
		Main,

		/// <summary>
		/// Diagonal neighbors are diagonal neighbors. Diagonal neighbors of hexagonal grid
		/// are the "long" neighbors (i.e. the neighbors of a square grid spliced 45 degrees).
		/// </summary>
		/// <remarks>
		/// Several other properties differ for a diagonal grid: <see cref="RectGridProperties.NeighborhoodRadius"/>, <see cref="RectGridProperties.DistanceBetweenNeighbors"/>, <see cref="RectGridProperties.Width"/>.
		/// </remarks>
		Diagonals,
		
		/// <summary>
		/// All neighbors.
		/// </summary>
		MainAndDiagonals
	}
}
