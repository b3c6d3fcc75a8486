/*
 * Declares 2D distance from a point to another point or to a min-max rectangle.
 */
using Gamelogic.Internal.KDTree;
using UnityEngine;

namespace Gamelogic.Internal.KDTree
{
	public interface IDistanceFunction
	{
		float Distance(Vector2 p1, Vector2 p2);
		float DistanceToRectangle(Vector2 point, Vector2 min, Vector2 max);
	
	}
	
}
